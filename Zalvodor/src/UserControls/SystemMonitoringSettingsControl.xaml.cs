/*
 * Opens the telemetry privacy page when its hyperlink is clicked. The view model is read from the
 * DataContext at load, and the URL comes from it.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Zalvodor.ViewModels;

namespace Zalvodor.UserControls
{
	/// <summary>
	/// Interaction logic for SystemMonitoringSettingsControl.xaml
	/// </summary>
	public partial class SystemMonitoringSettingsControl
	{
		private VlocitySettingsViewModel _viewModel;

		public SystemMonitoringSettingsControl()
		{
			InitializeComponent();
			Loaded += OnLoaded;
			// The URL is read from the view model at click time, not at load. Marking the event
			// handled keeps the hyperlink from trying to navigate by itself.
			hyperLinkControl.RequestNavigate += (o, args) => { Navigate(_viewModel.TelemetryPrivacyUrl); args.Handled = true; };
		}

		private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			_viewModel = (VlocitySettingsViewModel) DataContext;
		}

		private void Navigate(string uri)
		{
			// Process.Start hands the address to the shell, which opens it in the default handler,
			// normally the browser.
			Process.Start(new ProcessStartInfo(uri));
		}

	}
}
