using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Zalvodor.Views
{
    /// <summary>
    /// Interaction logic for ActivationView.xaml
    /// </summary>
    public partial class ActivationView : UserControl
    {
        public ActivationView()
        {
            InitializeComponent();
        }

        private void ActivationUrlRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
