/*
 * Hosts the gauge layout from its markup and meets the chart-control contract; both data overloads
 * accept a series or a list and return without acting on it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Zalvodor.Charts;
using Zalvodor.Contracts;
using Zalvodor.Core;

namespace Zalvodor.UserControls
{
	/// <summary>
	/// Interaction logic for SystemImprovementGaugeControl.xaml
	/// </summary>
	public partial class SystemImprovementGaugeControl : UserControl, IChartControl
	{
		public SystemImprovementGaugeControl()
		{
			InitializeComponent();
		}

        public void ProvideChartData(DataSeries data)
        {
        }

        public void ProvideChartData(List<DataSeries> data)
        {
        }
    }
}
