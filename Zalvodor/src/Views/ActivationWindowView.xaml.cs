/*
 * Hosts the activation screen: the constructor binds the content host to the container's
 * IActivationWindow, and closing the window detaches that host so the view model is no longer
 * referenced through it.
 */
using System.Windows;
using Zalvodor.Contracts;
using Zalvodor.Framework;

namespace Zalvodor.Views
{
    /// <summary>
    /// Interaction logic for ActivationWindowView.xaml
    /// </summary>
    public partial class ActivationWindowView
    {
        public ActivationWindowView()
        {
            InitializeComponent();
            ActiveItem.DataContext = Container.Get<IActivationWindow>();
            Closed += OnClosed;
        }

        private void OnClosed(object sender, System.EventArgs eventArgs)
        {
            ActiveItem.Content = null;
            RemoveLogicalChild(ActiveItem);
            ActiveItem = null;
        }
    }
}
