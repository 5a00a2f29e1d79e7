namespace DkUserCtrl
{
    /// <summary>
    /// Period a statistic covers.
    /// </summary>
    public enum StatTimeFrame
    {
        Today,
        ThisWeek,
    }
}
