namespace DkUserCtrl
{
    /// <summary>
    /// Health of a disk as the engine rates it from its S.M.A.R.T. data.
    /// </summary>
    public enum HealthStatus
    {
        Unknown = 0,
        Good = 1,
        Warning = 2,
        Critical = 3,
        NotSupported = 4,
    }
}
