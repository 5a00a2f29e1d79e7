/*
 * Keeps the proxy password box and the settings view model in step by hand, because a PasswordBox
 * password cannot be data-bound. Once the control has loaded, edits in the box are copied to the
 * view model. The box is refilled from the view model both at load and whenever the view model
 * raises Activated.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Zalvodor.ViewModels;

namespace Zalvodor.UserControls
{
	/// <summary>
	/// Interaction logic for ProxySettingsControl.xaml
	/// </summary>
	public partial class ProxySettingsControl
	{
		private VlocitySettingsViewModel _viewModel;

		public ProxySettingsControl()
		{
			InitializeComponent();
			Loaded += OnLoaded;
		}

		private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			// The designer supplies no real view model, so the cast and the event wiring below
			// would fail there.
			if(DesignerProperties.GetIsInDesignMode(this))
				return;

			_viewModel = (VlocitySettingsViewModel)DataContext;
			_viewModel.Activated -= ViewModelOnActivated;
			_viewModel.Activated += ViewModelOnActivated;
			// The handler is attached before the box is filled, so the fill on the next line
			// writes the same value straight back to the view model.
			ProxyPasswordBox.PasswordChanged -= ProxyPasswordBoxPasswordChanged;
			ProxyPasswordBox.PasswordChanged += ProxyPasswordBoxPasswordChanged;
			ProxyPasswordBox.Password = _viewModel.ProxyPassword;
		}

		private void ViewModelOnActivated()
		{
			ProxyPasswordBox.Password = _viewModel.ProxyPassword;
		}

		private void ProxyPasswordBoxPasswordChanged(object sender, RoutedEventArgs e)
		{
			_viewModel.ProxyPassword = ProxyPasswordBox.Password;
		}
	}
}
