using System.Collections.Generic;
using System.Globalization;
using Zalvodor.Charts;

namespace Zalvodor.ViewModels
{
    /// <summary>
    /// The most recent values of a measure, at most a given number; older values drop out as new ones are pushed.
    /// </summary>
    public class LimitedDataSeries
    {
        private readonly int _maxValues;
        private readonly Queue<double> _values = new Queue<double>();

        public LimitedDataSeries(int maxValues)
        {
            _maxValues = maxValues;
        }

        public void Push(double value)
        {
            _values.Enqueue(value);
            while (_values.Count > _maxValues)
                _values.Dequeue();
        }

        /// <summary>
        /// The values, oldest first, as a new chart series.
        /// </summary>
        public DataSeries DataSeries
        {
            get
            {
                var series = new DataSeries(_maxValues);
                foreach (var value in _values)
                    series.Add(new DataPoint(series.Count.ToString(CultureInfo.InvariantCulture), value));
                return series;
            }
        }
    }
}
