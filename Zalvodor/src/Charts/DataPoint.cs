namespace Zalvodor.Charts
{
    /// <summary>
    /// One value of a chart series with the label shown for it on the category axis.
    /// </summary>
    public class DataPoint
    {
        /// <summary>
        /// Text of the category axis tick for this point
        /// </summary>
        public string Label { get; private set; }
        /// <summary>
        /// Value drawn for this point
        /// </summary>
        public double Value { get; private set; }

        public DataPoint(string label, double value)
        {
            this.Label = label;
            this.Value = value;
        }
    }
}
