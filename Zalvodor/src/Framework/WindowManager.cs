/*
 * Opens screens in windows, shows dialogs and closes screens, with views taken from ViewLocator.
 * CreateWindow locates the view and wraps it in a new Window unless it already is one. It then
 * binds the model, makes the main window the owner if that window is visible, and restores the
 * saved placement. It also hooks Loaded for minimum-height sizing and Closing to store the
 * placement in user settings. ShowDialog activates a DkScreen first, so its bindings are refreshed
 * before the modal window appears.
 */
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Zalvodor.ViewModels;

namespace Zalvodor.Framework
{
    public class WindowManager : IWindowManager
    {
        public void CloseWindow(object viewModel)
        {
            // The screen's window is the one CreateWindow bound to the model, whether its view is
            // that window or a control the window wraps.
            var view = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.DataContext == viewModel);
            view.Close();
        }

        public Window ShowWindow(object rootModel, bool visible = true)
        {
            var window = CreateWindow(rootModel, false);
            if (visible)
                window.Show();
            return window;
        }

        public bool ShowDialog(object viewModel)
        {
            var dkscreen = viewModel as DkScreen;
            if (dkscreen != null)
            {
                dkscreen.Activate();
            }

            var window = CreateWindow(viewModel, true);
            // A null dialog result is treated as accepted.
            return window.ShowDialog() ?? true;
        }

        protected Window CreateWindow(object rootModel, bool isDialog)
        {
            // Captured before the new window exists, so the owner is the main window only while it
            // is visible, and null otherwise.
            Window currentWindow = Application.Current.MainWindow != null && Application.Current.MainWindow.Visibility == Visibility.Visible ? Application.Current.MainWindow : null;
            var view = ViewLocator.Locate(rootModel, isDialog);
            var window = EnsureWindow(rootModel, view, isDialog);
            ViewModelBinder.Bind(rootModel, window);
            // This assignment replaces any owner that EnsureWindow inferred, including with null.
            window.Owner = currentWindow;
            window.RestoreWindowState();
            window.ResizeMode = ResizeMode.CanResizeWithGrip;
            window.Loaded += (sender, args) => OnLoaded(sender, rootModel);
            window.Closing += (sender, args) => SaveWindowState(sender as Window);
            return window;
        }

        protected Window EnsureWindow(object model, object view, bool isDialog)
        {
            var window = view as Window;
            if (window == null)
            {
                window = new Window {Content = view};
                // Only non-dialog wrappers size themselves to their content.
                if (!isDialog)
                    window.SizeToContent = SizeToContent.WidthAndHeight;

                var owner = InferOwnerOf(window);
                if (owner != null)
                {
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    window.Owner = owner;
                }
                else
                {
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
            }
            return window;
        }

        protected virtual Window InferOwnerOf(Window window)
        {
            var active = Application.Current.Windows.OfType<Window>().Where(x => x.IsActive).FirstOrDefault();
            active = active ?? Application.Current.MainWindow;
            // Returns null when the only candidate is the window itself, because a window cannot
            // own itself.
            return active == window ? null : active;
        }

        private void SaveWindowState(Window win)
        {
            // While the window is maximized, RestoreBounds holds its normal placement, so that
            // placement is saved instead of the maximized size.
            bool isMax = win.WindowState == WindowState.Maximized;
            Properties.Settings.Default.IsMaximized = isMax;
            Properties.Settings.Default.StartLeft = isMax ? win.RestoreBounds.Left : win.Left;
            Properties.Settings.Default.StartTop = isMax ? win.RestoreBounds.Top : win.Top;
            Properties.Settings.Default.StartHeight = isMax ? win.RestoreBounds.Height : win.Height;
            Properties.Settings.Default.StartWidth = isMax ? win.RestoreBounds.Width : win.Width;
        }
        
        private void OnLoaded(object sender, object viewModel)
        {
            var window = (Window)sender;
            window.AutoSizeForMinHeight();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            var window = (Window)sender;
        }
    }
}
