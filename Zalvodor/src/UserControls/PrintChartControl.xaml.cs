/*
 * Hosts the print chart layout defined in its markup; the code behind only loads that markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Zalvodor.UserControls
{
	/// <summary>
	/// Interaction logic for PrintChartControl.xaml
	/// </summary>
	public partial class PrintChartControl : UserControl
	{
		public PrintChartControl()
		{
			InitializeComponent();
		}
	}
}
