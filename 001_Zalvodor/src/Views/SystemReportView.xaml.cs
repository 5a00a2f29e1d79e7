using System.Windows.Controls;

namespace Zalvodor.Views
{
    /// <summary>
    /// Interaction logic for SystemReportView.xaml
    /// </summary>
    public partial class SystemReportView : UserControl
    {
        public SystemReportView()
        {
            InitializeComponent();
        }
    }
}
