using System.Windows.Controls;

namespace Zalvodor.Views
{
    /// <summary>
    /// Interaction logic for DiskHealthSettingsView.xaml
    /// </summary>
    public partial class DiskHealthSettingsView : UserControl
    {
        public DiskHealthSettingsView()
        {
            InitializeComponent();
        }
    }
}
