using System.Collections.Generic;

namespace Zalvodor.Charts
{
    /// <summary>
    /// The points of one chart series, in the order they are drawn along the category axis.
    /// </summary>
    public class DataSeries : List<DataPoint>
    {
        public DataSeries()
        {
        }

        public DataSeries(int capacity)
            : base(capacity)
        {
        }
    }
}
