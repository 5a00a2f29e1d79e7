/*
 * Window placement helpers WindowManager calls: RestoreWindowState puts a new window where the
 * user last left one (saved in user settings by WindowManager when a window closes), and
 * AutoSizeForMinHeight, run once the window has loaded, sets the console's minimum size (the
 * per-language minimum width App picks at startup) and keeps the window within the screen's work
 * area.
 */
using System;
using System.Windows;
using Zalvodor.Utils;

namespace Zalvodor.Framework
{
    public static class WindowExtensions
    {
        public static void RestoreWindowState(this Window window)
        {
            var settings = Properties.Settings.Default;
            // Nothing saved yet (first start): the window keeps its own startup location and size.
            if (settings.StartWidth <= 0 || settings.StartHeight <= 0) return;

            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Left = settings.StartLeft;
            window.Top = settings.StartTop;
            window.Width = settings.StartWidth;
            window.Height = settings.StartHeight;
            if (settings.IsMaximized)
                window.WindowState = WindowState.Maximized;
        }

        public static void AutoSizeForMinHeight(this Window window)
        {
            // A window smaller than the console minimum (a dialog) keeps its own size as its minimum.
            window.MinWidth = Math.Min(AppConstants.WINDOW_MIN_WIDTH, window.ActualWidth);
            window.MinHeight = Math.Min(AppConstants.WINDOW_MIN_HEIGHT, window.ActualHeight);

            Rect workArea = SystemParameters.WorkArea;
            if (window.ActualHeight > workArea.Height)
            {
                window.SizeToContent = window.SizeToContent == SizeToContent.WidthAndHeight ? SizeToContent.Width : SizeToContent.Manual;
                window.Height = workArea.Height;
                window.Top = workArea.Top;
            }
        }
    }
}
