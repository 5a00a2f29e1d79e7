namespace Zalvodor.ViewModels
{
    /// <summary>
    /// Day of a weekly schedule trigger, numbered as System.DayOfWeek (Sunday = 0); the names are the
    /// day texts of the schedule XML (StartDay/EndDay).
    /// </summary>
    public enum WeekDayEnum
    {
        Sun = 0,
        Mon = 1,
        Tue = 2,
        Wed = 3,
        Thu = 4,
        Fri = 5,
        Sat = 6,
    }
}
