namespace DkUserCtrl
{
    /// <summary>
    /// Level of a disk health alert; None selects every level.
    /// </summary>
    public enum AlertLevel
    {
        None = 0,
        Informational = 1,
        Warning = 2,
        Critical = 3,
    }
}
