/*
 * Shows one dashboard figure hour by hour as a single series of 3D bars. The series style comes
 * from the inner chart's bar brushes and is paired with one data slot; both ProvideChartData
 * overloads pass their data straight through to the inner chart.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Zalvodor.Charts;
using Zalvodor.Contracts;

namespace Zalvodor.UserControls
{
    /// <summary>
    /// Interaction logic for DashBoard24HourChartControl.xaml
    /// </summary>
    public partial class DashBoard24HourChartControl : UserControl, IChartControl
    {
        public DashBoard24HourChartControl()
        {
            InitializeComponent();

            InitSeries();
        }

        public void ProvideChartData(DataSeries data)
        {
            chartControl.ProvideChartData(data);
        }

        public void ProvideChartData(List<DataSeries> data)
        {
            chartControl.ProvideChartData(data);
        }

        private void InitSeries()
        {
            var hourSeries = new BarChartSeries3D
            {
                FillColor = chartControl.BarBrush,
                BarSideBrush = chartControl.BarSideBrush,
                BarTopBrush = chartControl.BarTopBrush
            };

            chartControl.ChartSeriesConfig.Clear();
            chartControl.ChartSeriesConfig.Add(hourSeries);

            chartControl.ChartSeriesData.Add(new DataSeries(24));
        }
    }
}
