namespace Zalvodor.Charts
{
    /// <summary>
    /// Edge of the chart that carries the X axis ticks and labels
    /// </summary>
    public enum TickMarkLocationX
    {
        Bottom,
        Top
    }
}
