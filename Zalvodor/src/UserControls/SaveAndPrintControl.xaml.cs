/*
 * Saves the current report as a PDF and opens it for printing. The view model is taken from the
 * DataContext once the control loads. Save asks for a file name and renders the report to that
 * file through a report viewer window, which is always closed afterwards. Print loads the same
 * report into a new viewer window and shows it. The Enabled property switches both buttons
 * together.
 */
using System;
using Zalvodor.Contracts;
using Zalvodor.Core;
using Zalvodor.Properties;
using Zalvodor.Reports;
using Zalvodor.Utils;
using Zalvodor.Views;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace Zalvodor.UserControls
{
	/// <summary>
	/// Interaction logic for SaveAndPrintControl.xaml
	/// </summary>
	public partial class SaveAndPrintControl
	{
        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.Register("Enabled",
                typeof(bool),
                typeof(SaveAndPrintControl),
                new PropertyMetadata(true, PropertyChangedCallback));

        /// <summary>
        /// Routes every change of the dependency property, including changes from bindings, through
        /// the Enabled setter so the buttons follow. The setter's SetValue passes the same value
        /// again, so WPF raises no second callback.
        /// </summary>
        private static void PropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((SaveAndPrintControl)sender).Enabled = (bool)(args.NewValue);
        }

        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set
            {
                SetEnabled(value);
                SetValue(EnabledProperty, value);
            }
        }

		IPrintInfo _viewModel;

	    private void SetEnabled(bool enabled)
	    {
            SaveButton.IsEnabled = enabled;
            PrintButton.IsEnabled = enabled;
	    }

	    public SaveAndPrintControl()
		{
			InitializeComponent();
			Loaded += OnLoaded;
		}

		private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			// The DataContext must implement IPrintInfo; both click handlers read the report name,
			// data sources and parameters from it.
			_viewModel = (IPrintInfo)DataContext;
		    // Changes to Enabled made before the template parts were ready are applied to the
		    // buttons here.
		    SetEnabled(Enabled);
		}

		private void SaveClick(object sender, RoutedEventArgs e)
		{
			LogHelper.Log(LogLevel.Debug, ">>> Executing command: Save Report: " + _viewModel.ReportName);

			var sfd = new SaveFileDialog
			{
				FileName = _viewModel.ReportSaveName,
				DefaultExt = "pdf",
				Filter = Properties.Resources.Common_FileFilter_TextDocuments + " (.pdf)|*.pdf"
			};
			var result = sfd.ShowDialog();
			// ShowDialog returns false when the dialog is cancelled, and the method then returns
			// without creating a viewer.
			if(!result.Value)
				return;

			var fileName = sfd.FileName;

			var savereport = new ReportViewerWindow();
			try
			{
				savereport.SaveReport(_viewModel.ReportName, _viewModel.ReportDataSources, _viewModel.ReportParameters, fileName);
			}
			catch (IOException ex)
			{
				// File errors, such as a locked or read-only target, are shown to the user; any
				// other failure is logged and then shown as well.
				ErrorHandler.ShowError(string.Format(Properties.Resources.Common_UnableToSaveReport, ex.Message), null);
			}
			catch (Exception ex)
			{
				LogHelper.Log(ex, string.Format("Failed to save the report \"{0}\" to file \"{1}\"", _viewModel.ReportName, fileName));
				ErrorHandler.ShowError(string.Format(Properties.Resources.Common_UnableToSaveReport, ex.Message), null);
			}
			finally
			{
				// The viewer window is used only to render the file, so it is closed whether or
				// not saving succeeded.
				savereport.Close();
			}
		}

		private void PrintClick(object sender, RoutedEventArgs e)
		{
			LogHelper.Log(LogLevel.Debug, ">>> Executing command: Print Report: " + _viewModel.ReportName);

			var report = new ReportViewerWindow();

			report.LoadReport(_viewModel.ReportName, _viewModel.ReportDataSources, _viewModel.ReportParameters, _viewModel.ReportSaveName);
			report.Show();
		}
	}
}
