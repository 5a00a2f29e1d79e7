namespace DkUserCtrl
{
    /// <summary>
    /// Licence status the engine gives after a licence key was sent. The default (nothing received) is LicenseNotSet.
    /// </summary>
    public enum ProductStatus
    {
        LicenseNotSet = 0,
        PlPaid = 1,
        PlTrial = 2,
        VerificationError = 3,
        UpgradeError = 4,
        UnknownError = 5,
    }
}
