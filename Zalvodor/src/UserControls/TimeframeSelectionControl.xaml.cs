/*
 * Hosts the timeframe selection layout defined in its markup; the code behind only loads that
 * markup.
 */
using System.Windows.Controls;

namespace Zalvodor.UserControls
{
	/// <summary>
	/// Interaction logic for TimeframeSelectionControl.xaml
	/// </summary>
	public partial class TimeframeSelectionControl : UserControl
	{
		public TimeframeSelectionControl()
		{
			InitializeComponent();
		}
	}
}
