namespace DkUserCtrl
{
    /// <summary>
    /// Result of a manual activation (activation code) as the engine names it (element ManualStatus of its answer).
    /// </summary>
    public enum ManualStatus
    {
        Success = 0,
        PartialSuccess = 1,
        InvalidInput = 2,
        Failure = 3,
    }
}
