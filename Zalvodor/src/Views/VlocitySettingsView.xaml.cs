using System.Windows.Controls;

namespace Zalvodor.Views
{
    /// <summary>
    /// Interaction logic for VlocitySettingsView.xaml
    /// </summary>
    public partial class VlocitySettingsView : UserControl
    {
        public VlocitySettingsView()
        {
            InitializeComponent();
        }
    }
}
