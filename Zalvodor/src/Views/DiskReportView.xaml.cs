using System.Windows.Controls;

namespace Zalvodor.Views
{
    /// <summary>
    /// Interaction logic for DiskReportView.xaml
    /// </summary>
    public partial class DiskReportView : UserControl
    {
        public DiskReportView()
        {
            InitializeComponent();
        }
    }
}
