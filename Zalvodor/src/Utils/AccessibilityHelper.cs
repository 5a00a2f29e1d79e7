/*
 * Follows the system's high-contrast setting. When Windows runs in high contrast, the WPF Classic
 * theme (which draws with the system colours) is merged into the application resources; when the
 * user switches high contrast on or off while the console runs, the theme follows.
 */
using System;
using System.Windows;
using Microsoft.Win32;

namespace Zalvodor.Utils
{
    public static class AccessibilityHelper
    {
        private static readonly Uri HighContrastThemeUri = new Uri("/PresentationFramework.Classic;v4.0.0.0;31bf3856ad364e35;component/themes/classic.xaml", UriKind.Relative);

        private static ResourceDictionary _highContrastTheme;

        public static bool HighContrast
        {
            get { return SystemParameters.HighContrast; }
        }

        public static void SetHighContrastTheme()
        {
            if (_highContrastTheme != null) return;

            _highContrastTheme = new ResourceDictionary { Source = HighContrastThemeUri };
            Application.Current.Resources.MergedDictionaries.Add(_highContrastTheme);
        }

        public static void SetNormalTheme()
        {
            if (_highContrastTheme == null) return;

            Application.Current.Resources.MergedDictionaries.Remove(_highContrastTheme);
            _highContrastTheme = null;
        }

        public static void SubscribeSystemEvents()
        {
            SystemEvents.UserPreferenceChanged += OnUserPreferenceChanged;
        }

        public static void UnsubscribeSystemEvents()
        {
            SystemEvents.UserPreferenceChanged -= OnUserPreferenceChanged;
        }

        private static void OnUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            if (e.Category != UserPreferenceCategory.Accessibility) return;

            // SystemEvents raises this on its own thread; the resources belong to the UI thread.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (HighContrast)
                    SetHighContrastTheme();
                else
                    SetNormalTheme();
            }));
        }
    }
}
