namespace DkUserCtrl
{
    /// <summary>
    /// Day range of a dashboard request.
    /// </summary>
    public enum DashboardDayType
    {
        DASHBOARD_CUSTOM_RNG_DYS,
        DASHBOARD_SINCE_INSTALL,
        DASHBOARD_24_HOURS,
        DASHBOARD_30_DAYS,
        DASHBOARD_60_DAYS,
        DASHBOARD_90_DAYS,
        DASHBOARD_180_DAYS,
        DASHBOARD_7_DAYS,
    }
}
