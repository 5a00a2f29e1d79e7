using System.Windows.Controls;

namespace Zalvodor.Views
{
    /// <summary>
    /// Interaction logic for DiskHealthSummaryView.xaml
    /// </summary>
    public partial class DiskHealthSummaryView : UserControl
    {
        public DiskHealthSummaryView()
        {
            InitializeComponent();
        }
    }
}
