using System.Windows.Controls;

namespace Zalvodor.Views
{
    /// <summary>
    /// Interaction logic for TelemetryReportView.xaml
    /// </summary>
    public partial class TelemetryReportView : UserControl
    {
        public TelemetryReportView()
        {
            InitializeComponent();
        }
    }
}
