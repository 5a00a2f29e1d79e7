/*
 * The console's modal message box: a title, a message, optional details (shown in an expander),
 * an icon and OK / OK-Cancel / OK-Copy to Clipboard buttons, whose texts the caller may replace.
 * It returns which button closed it.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Zalvodor.Utils;

namespace Zalvodor.Views
{
    public partial class MessageDialog : Window
    {
        /// <summary>
        /// Only OkButton_Click sets Ok, and the value is read after ShowDialog returns, so any
        /// close that skips that button leaves Cancel.
        /// </summary>
        private MessageDialogResult _result = MessageDialogResult.Cancel;

        public MessageDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The product name.
        /// </summary>
        public static string DefaultTitle
        {
            get { return ProductInfoHelper.Product; }
        }

        /// <summary>
        /// With no owner given, the other overload picks one.
        /// </summary>
        public static MessageDialogResult ShowDialog(string title, string message, string details, MessageDialogImage image,
            MessageDialogButtons buttons, string okText = null, string cancelText = null)
        {
            return ShowDialog(null, title, message, details, image, buttons, okText, cancelText);
        }

        /// <summary>
        /// Builds a fresh dialog, shows it modally and returns the button result. For example,
        /// buttons Ok, empty details and image None leave only the message and the OK button
        /// visible.
        /// </summary>
        public static MessageDialogResult ShowDialog(Window owner, string title, string message, string details, MessageDialogImage image,
            MessageDialogButtons buttons, string okText = null, string cancelText = null)
        {
            var dialog = new MessageDialog();
            dialog.Title = title;
            dialog.MessageText.Text = message;
            dialog.DetailsText.Text = details;
            // Null or empty details hide the expander, so a plain message shows no empty details
            // section.
            dialog.DetailsExpander.Visibility = string.IsNullOrEmpty(details) ? Visibility.Collapsed : Visibility.Visible;
            dialog.DialogImage.Source = GetImage(image);
            // GetImage returns null for None and for any unlisted value, and the image is then
            // collapsed.
            dialog.DialogImage.Visibility = dialog.DialogImage.Source == null ? Visibility.Collapsed : Visibility.Visible;
            // Copy appears only for OkCopyToClipboard and Cancel only for OkCancel, so Ok shows
            // the OK button alone.
            dialog.CopyButton.Visibility = buttons == MessageDialogButtons.OkCopyToClipboard ? Visibility.Visible : Visibility.Collapsed;
            dialog.CancelButton.Visibility = buttons == MessageDialogButtons.OkCancel ? Visibility.Visible : Visibility.Collapsed;
            // Null texts keep the captions from the XAML, and cancelText only shows when Cancel is
            // visible.
            if (okText != null)
                dialog.OkButton.Content = okText;
            if (cancelText != null)
                dialog.CancelButton.Content = cancelText;

            // Owned by the given window, else by the main window while it is shown; a dialog at
            // startup (before the main window) stands alone in the middle of the screen.
            Window mainWindow = Application.Current != null ? Application.Current.MainWindow : null;
            owner = owner ?? (mainWindow != null && mainWindow.IsVisible ? mainWindow : null);
            if (owner != null)
                dialog.Owner = owner;
            else
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // This blocks until a button handler or the window itself closes the dialog.
            dialog.ShowDialog();
            return dialog._result;
        }

        private static BitmapSource GetImage(MessageDialogImage image)
        {
            Icon icon;
            switch (image)
            {
                case MessageDialogImage.Information: icon = SystemIcons.Information; break;
                case MessageDialogImage.Warning: icon = SystemIcons.Warning; break;
                case MessageDialogImage.Error: icon = SystemIcons.Error; break;
                default: return null;
            }
            // Turns the system icon's handle into a WPF image of the whole icon at its own size.
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            _result = MessageDialogResult.Ok;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            _result = MessageDialogResult.Cancel;
            Close();
        }

        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            // Copying leaves the dialog open. Title, message and any details go on separate lines:
            // title T, message M and no details give T, a newline, then M.
            Clipboard.SetText(Title + Environment.NewLine + MessageText.Text
                              + (string.IsNullOrEmpty(DetailsText.Text) ? string.Empty : Environment.NewLine + DetailsText.Text));
        }
    }
}
