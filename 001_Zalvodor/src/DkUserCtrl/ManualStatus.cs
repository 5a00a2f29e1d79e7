namespace DkUserCtrl
{
    /// <summary>
    /// Result of a manual activation (activation code), by the engine's status code.
    /// </summary>
    public enum ManualStatus
    {
        Success = 0,
        PartialSuccess = 1,
        InvalidInput = 2,
        Failure = 3,
    }
}
