namespace DkUserCtrl
{
    /// <summary>
    /// Whether the engine monitors a disk's health.
    /// </summary>
    public enum MonitorStatus
    {
        Disable = 0,
        Enable = 1,
        NotSupport = 2,
    }
}
