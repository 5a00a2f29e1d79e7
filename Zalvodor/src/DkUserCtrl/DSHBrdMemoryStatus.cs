namespace DkUserCtrl
{
    /// <summary>
    /// Memory state of the dashboard (the view names it Normal/Warn/Error).
    /// </summary>
    public enum DSHBrdMemoryStatus
    {
        NORMAL,
        LOW_USAGE,
        CONSTRAINED_USAGE,
        DSHBrdMemoryStatusNormal = NORMAL,
        DSHBrdMemoryStatusWarn = LOW_USAGE,
        DSHBrdMemoryStatusError = CONSTRAINED_USAGE,
    }
}
