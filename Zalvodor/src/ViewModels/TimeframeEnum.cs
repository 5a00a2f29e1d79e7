namespace Zalvodor.ViewModels
{
    /// <summary>
    /// Days back a report covers.
    /// </summary>
    public enum TimeframeEnum
    {
        Today = 0,
        PreviousDay = 1,
        Previous2Days = 2,
        Previous3Days = 3,
        Previous4Days = 4,
        Previous5Days = 5,
        Previous6Days = 6,
        Previous7Days = 7,
    }
}
