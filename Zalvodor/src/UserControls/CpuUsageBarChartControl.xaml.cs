/*
 * Shows the CPU use of each hour (percent) as a single series of 2D bars, for the screen and for its printed report. The series style
 * comes from the inner chart's bar brush and is paired with one data slot; both ProvideChartData
 * overloads pass their data straight through to the inner chart.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Zalvodor.Charts;
using Zalvodor.Contracts;

namespace Zalvodor.UserControls
{
    /// <summary>
    /// Interaction logic for CpuUsageBarChartControl.xaml
    /// </summary>
    public partial class CpuUsageBarChartControl : UserControl, IChartControl
    {
        public CpuUsageBarChartControl()
        {
            InitializeComponent();

            InitSeries();
        }

        public void ProvideChartData(DataSeries data)
        {
            chartControl.ProvideChartData(new List<DataSeries> { data });
        }

        public void ProvideChartData(List<DataSeries> data)
        {
            chartControl.ProvideChartData(data);
        }

        private void InitSeries()
        {
            chartControl.ChartSeriesConfig.Clear();
            chartControl.ChartSeriesConfig.Add(new BarChartSeries2D { FillColor = chartControl.BarBrush });

            chartControl.ChartSeriesData.Add(new DataSeries(24));
        }
    }
}
