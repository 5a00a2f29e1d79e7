namespace Zalvodor.Charts
{
    /// <summary>
    /// Drawing configuration of one series; each chart casts it to the series type it draws.
    /// </summary>
    public interface IChartSeries
    {
    }
}
