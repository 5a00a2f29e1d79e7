using System.Windows.Controls;

namespace Zalvodor.Views
{
    /// <summary>
    /// Interaction logic for ActivationStatusView.xaml
    /// </summary>
    public partial class ActivationStatusView : UserControl
    {
        public ActivationStatusView()
        {
            InitializeComponent();
        }
    }
}
