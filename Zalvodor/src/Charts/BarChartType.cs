namespace Zalvodor.Charts
{
    /// <summary>
    /// Direction of the bars: Vertical puts the values on Y, Horizontal puts them on X.
    /// </summary>
    public enum BarChartType
    {
        None,
        Vertical,
        Horizontal
    }
}
