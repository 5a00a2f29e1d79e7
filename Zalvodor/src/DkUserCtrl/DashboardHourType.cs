namespace DkUserCtrl
{
    /// <summary>
    /// Hours of the day a dashboard request covers.
    /// </summary>
    public enum DashboardHourType
    {
        DASHBOARD_FULL_DAY,
        DASHBOARD_PEAK_1HR,
        DASHBOARD_PEAK_2HRS,
        DASHBOARD_PEAK_4HRS,
        DASHBOARD_PEAK_8HRS,
    }
}
