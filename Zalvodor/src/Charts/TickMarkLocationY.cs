namespace Zalvodor.Charts
{
    /// <summary>
    /// Edge of the chart that carries the Y axis ticks and labels
    /// </summary>
    public enum TickMarkLocationY
    {
        Left,
        Right
    }
}
