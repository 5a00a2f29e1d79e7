/*
 * Shows read activity as two stacked area series in a chart control from its markup. The
 * constructor sets up the two series styles and two empty data slots, and the series styles and
 * data slots are paired by index. Both ProvideChartData overloads pass their data straight through
 * to the inner chart, and a single series is wrapped in a one-item list.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Zalvodor.Charts;
using Zalvodor.Contracts;

namespace Zalvodor.UserControls
{
	/// <summary>
	/// Interaction logic for SystemReadActivityChartControl.xaml
	/// </summary>
    public partial class SystemReadActivityChartControl : UserControl, IChartControl
	{
        public void ProvideChartData(DataSeries data)
        {
            chartControl.ProvideChartData(new List<DataSeries> { data });
        }

        public void ProvideChartData(List<DataSeries> data)
        {
            chartControl.ProvideChartData(data);
        }

        /// <summary>
        /// Resolved once, when the class is first used. This needs a running Application with these
        /// brush resources, or a lookup exception is thrown.
        /// </summary>
        private static readonly SolidColorBrush _ioFromCacheColor =
            (SolidColorBrush)Application.Current.FindResource("IOFromCacheColor");

        private static readonly SolidColorBrush _ioFromDiskColor =
            (SolidColorBrush)Application.Current.FindResource("IOFromDiskColor");

        public SystemReadActivityChartControl()
        {
            InitializeComponent();

            InitSeries();
        }

        private void InitSeries()
        {
            var fromDiskSeries = new AreaChartSeries2D
            {
                StrokeThickness = 1,
                Color = _ioFromDiskColor,
                FillColor = _ioFromDiskColor
            };

            var fromCacheSeries = new AreaChartSeries2D
            {
                StrokeThickness = 1,
                Color = _ioFromCacheColor,
                FillColor = _ioFromCacheColor
            };

            // Clearing first drops any series the markup defined, so there are exactly two
            // configs, in this order.
            chartControl.ChartSeriesConfig.Clear();
            chartControl.ChartSeriesConfig.Add(fromDiskSeries);
            chartControl.ChartSeriesConfig.Add(fromCacheSeries);

            // One empty data series of size 24 is added for each config, so the chart has matching
            // data before any real data arrives.
            chartControl.ChartSeriesData.Add(new DataSeries(24));
            chartControl.ChartSeriesData.Add(new DataSeries(24));
        }
	}
}
