namespace DkUserCtrl
{
    /// <summary>
    /// Engine job type of a schedule.
    /// </summary>
    public enum DkJobType
    {
        DKTYPE_IDLE = 0,
    }
}
