/*
 * Code-behind for the About view that opens clicked hyperlinks outside the application.
 */
using System.Diagnostics;
using System.Windows;
using Zalvodor.Contracts;
using Zalvodor.Framework;
using Zalvodor.Utils;
using DkUserCtrl;

namespace Zalvodor.Views
{
    /// <summary>
    /// Interaction logic for AboutVlocityView.xaml
    /// </summary>
    public partial class AboutVlocityView
    {
        public AboutVlocityView()
        {
            InitializeComponent();
        }

        private void AboutZalvodorRequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // A new process is started for the link's absolute URI, and marking the event handled
            // keeps the hosting view from navigating to it itself.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
