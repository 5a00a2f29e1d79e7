namespace DkUserCtrl
{
    /// <summary>
    /// How a dashboard request picks its peak hours.
    /// </summary>
    public enum DashboardPeakType
    {
        DASHBOARD_START_DATE,
    }
}
