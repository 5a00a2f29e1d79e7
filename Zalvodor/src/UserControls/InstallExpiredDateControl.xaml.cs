/*
 * Hosts the expired-installation layout defined in its markup; the code behind only loads that
 * markup.
 */
using System.Windows.Controls;

namespace Zalvodor.UserControls
{
	/// <summary>
	/// Interaction logic for InstallExpiredDateControl.xaml
	/// </summary>
	public partial class InstallExpiredDateControl : UserControl
	{
		public InstallExpiredDateControl()
		{
			InitializeComponent();
		}
	}
}
