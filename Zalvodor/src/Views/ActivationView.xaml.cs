using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Zalvodor.ViewModels;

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
            Loaded += OnLoaded;
        }

        /// <summary>
        /// "Later" leaves the screen in the shell; the activation window (which may be closed) has no screen to go back to.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var activation = DataContext as ActivationViewModel;
            if (activation != null)
                ShowScreenAfterActivation.Visibility = activation.CanCloseWindow() ? Visibility.Collapsed : Visibility.Visible;
        }

        private void ActivationUrlRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
