/*
 * Code-behind for a WPF dashboard view that takes its HomeSystemOverviewViewModel from DataContext
 * when the control loads. OnLoaded wires the day-range combo box, the date pickers, the expand-all
 * control and the view model's HourlyDataUpdate event. Each hourly update recolors the memory
 * texts by status, toggles the warning icons, moves the date picker bounds and reloads every chart
 * from the view model. Range changes from the combo box or the Apply button go back to the view
 * model through DayHourSelectionChanged. The online-help buttons try a web page first and fall
 * back to a local help file.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Net;

using Zalvodor.ViewModels;
using Zalvodor.Utils;
using Zalvodor.UserControls;
using DkUserCtrl;
using System.Diagnostics;

namespace Zalvodor.Views
{
    /// <summary>
    /// Interaction logic for HomeSystemOverviewView.xaml
    /// </summary>
    public partial class HomeSystemOverviewView : UserControl
    {
        /// <summary>
        /// Brushes for the three memory states; SetForegroundForMemoryControls applies one of them
        /// to all memory texts at once.
        /// </summary>
        SolidColorBrush _normalTextBrush;
        SolidColorBrush _warningTextBrush;
        SolidColorBrush _errorTextBrush;

        /// <summary>
        /// Starts as Normal, so an hourly update that reports Normal before any other status
        /// returns early in UpdateMemoryControls. The XAML colors then stay and the tooltips are
        /// not set until the status first changes.
        /// </summary>
        DSHBrdMemoryStatus _currentStatus = DSHBrdMemoryStatus.DSHBrdMemoryStatusNormal;
        HomeSystemOverviewViewModel _viewModel;

        // constructor
        public HomeSystemOverviewView()
        {
            // White is only a default; OnLoaded replaces the normal brush with the XAML color of
            // _usedMemTitle when that foreground is a solid brush.
            _normalTextBrush = new SolidColorBrush(System.Windows.Media.Colors.White);
             System.Windows.Media.Color orange = System.Windows.Media.Color.FromRgb(255, 204,0);
            _warningTextBrush = new SolidColorBrush( orange);
            _errorTextBrush = new SolidColorBrush(System.Windows.Media.Colors.Red);

            InitializeComponent();
            // Runs after InitializeComponent because it sets font sizes on named elements that
            // only exist once the XAML is loaded.
            SetupLocale();
     
            // The view model is only read in OnLoaded, because DataContext is normally not yet set
            // while the constructor runs.
            this.Loaded += new RoutedEventHandler((object sender, RoutedEventArgs args) =>
            {
                OnLoaded();
            });
        }

        private void SetupLocale()
        {
            // Culture names such as "ja" or "ja-JP" both match the prefix test, so any Japanese UI
            // culture gets the fixed size of 15 on these titles.
            string langCode = Thread.CurrentThread.CurrentUICulture.Name;
            if (langCode.StartsWith("ja"))
            {
                _memUsedTitle.FontSize = 15;
                _memAvailTitle.FontSize = 15;
                _memAVGText.FontSize = 15;
                _memMINText.FontSize = 15;
                _memMAXText.FontSize = 15;
                _memOverviewTotal.FontSize = 15;
                _memOverViewCached.FontSize = 15;
                _RDWrtPctTitle.FontSize = 15;
            }
        }

        void OnLoaded()
        {
            // DataContext must be a HomeSystemOverviewViewModel by the time the control loads. Any
            // other type throws InvalidCastException, and null fails at the next use of
            // _viewModel.
            _viewModel = (HomeSystemOverviewViewModel)this.DataContext;
            // Each handler is removed before it is added, so it stays attached only once when
            // Loaded fires again after the control is re-added to the visual tree.
            DayFrameComboBox.SelectionChanged -= DayFrameComboBoxSelectionChanged;
            DayFrameComboBox.SelectionChanged += new SelectionChangedEventHandler(DayFrameComboBoxSelectionChanged);
            _viewModel.HourlyDataUpdate -= _viewModel_HourlyDataUpdate;
            _viewModel.HourlyDataUpdate += new Action(_viewModel_HourlyDataUpdate);
            _expandAllControl.Expanded -= _expandAllControl_Expanded;
            _expandAllControl.Expanded += new RoutedEventHandler(_expandAllControl_Expanded);
            _expandAllControl.Collapsed -= _expandAllControl_Collapsed;
            _expandAllControl.Collapsed += new RoutedEventHandler(_expandAllControl_Collapsed);

            ProductManager productManager = DkUserCtrl.ProductManager.GetInstance();
	
	        if(productManager.DisableDashboardDfrgSummary)
		        {
                _defragGrid.Visibility = Visibility.Hidden;
		        }	
	
            // The custom date panel starts hidden and the database start date shown;
            // DayHourSelectionChanged swaps them when the combo box reaches index 7.
            _daySelectionPanel.Visibility = System.Windows.Visibility.Hidden;
            _dbStartDate.Visibility = System.Windows.Visibility.Visible;
            // Needs _viewModel already set, because the default dates come from DBInitTime.
            SetupDefaultDays();

            _StartDatePicker.KeyUp -= _CustomDatePicker_KeyUp;
            _StartDatePicker.KeyUp += new KeyEventHandler(_CustomDatePicker_KeyUp);
            _EndDatePicker.KeyUp -= _CustomDatePicker_KeyUp;
            _EndDatePicker.KeyUp += new KeyEventHandler(_CustomDatePicker_KeyUp);

            // Copies the color of the XAML foreground so that going back to Normal restores the
            // designed color rather than plain white. Because _usedMemTitle is itself recolored by
            // SetForegroundForMemoryControls, this copy only equals the XAML color while the
            // status is still Normal.
            if (this._usedMemTitle.Foreground is SolidColorBrush)
            {
                _normalTextBrush = new SolidColorBrush(((SolidColorBrush)(this._usedMemTitle).Foreground).Color);
            }

            // All status icons start hidden; the hourly update makes them visible as the view
            // model reports problems.
            _memoryWarningIcon.Visibility = System.Windows.Visibility.Hidden;
            _IMStateError.Visibility = System.Windows.Visibility.Hidden;
            _IMStateWarning.Visibility = System.Windows.Visibility.Hidden;
            _memoryInfoIcon_error.Visibility = System.Windows.Visibility.Hidden;
            _memoryInfoIcon_warning.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Lets F4 open the calendar drop-down of either date picker; key events from any sender
        /// that is not a DatePicker are ignored.
        /// </summary>
        void _CustomDatePicker_KeyUp(object sender, KeyEventArgs e)
        {
            DatePicker pickerSender = sender as DatePicker;
            if (pickerSender == null)
                return;

            if (e.Key == System.Windows.Input.Key.F4)
            {
                pickerSender.IsDropDownOpen = true;
            }
        }

        /// <summary>
        /// The selectable range runs from the day the database started, with the time dropped by
        /// .Date, to today. By default the whole range is selected.
        /// </summary>
        void SetupDefaultDays()
        {
            _StartDatePicker.SelectedDate = _viewModel.DBInitTime.Date;
            _EndDatePicker.SelectedDate = DateTime.Today;

            _StartDatePicker.DisplayDateStart = _viewModel.DBInitTime.Date;
            _EndDatePicker.DisplayDateStart = _viewModel.DBInitTime.Date;

            _StartDatePicker.DisplayDateEnd = DateTime.Today;
            _EndDatePicker.DisplayDateEnd = DateTime.Today;
        }

        /// <summary>
        /// The header always names the action the next click will do, so it reads "expand all"
        /// after a collapse.
        /// </summary>
        void _expandAllControl_Collapsed(object sender, RoutedEventArgs e)
        {  
            _expandAllControl.Header = Zalvodor.Properties.Resources.SystemOverviewView_Graphs_ExpandAll;
            _viewModel.CollapseAll();
        }

        void _expandAllControl_Expanded(object sender, RoutedEventArgs e)
        {
            _expandAllControl.Header = Zalvodor.Properties.Resources.SystemOverviewView_Graphs_CollapseAll;
            _viewModel.ExpandAll();
        }

        /// <summary>
        /// Runs on each HourlyDataUpdate from the view model. It recomputes the memory state and
        /// status icons first, then the date bounds, the charts and the font fit for the total I/O
        /// text.
        /// </summary>
        void _viewModel_HourlyDataUpdate()
        {
            DSHBrdMemoryStatus currentStatus = _viewModel.GetMemoryStatus();
            UpdateMemoryControls(currentStatus);

            UpdateMemChangeIndicator(_viewModel.GetMemChangedStatus());
            UpdateIMStatusIndicator(_viewModel.GetIMHealthStatus());

            UpdateDateBounds();
            RefreshHourlyGraphs();
            AdjustControlFontsToFitinView();
        }
        
        /// <summary>
        /// Both icons receive the same tooltip, so whichever one is visible shows the view model's
        /// current message; a healthy state clears it to an empty string.
        /// </summary>
        void UpdateIMStatusIndicator(IMAlert iMAlert)
        {
            switch(iMAlert.ImHelthState)
            {
                case IMAlert.IMState.Error:
                    _IMStateError.Visibility = System.Windows.Visibility.Visible;
                    _IMStateWarning.Visibility = System.Windows.Visibility.Hidden;
                    _IMStateWarning.ToolTip = _IMStateError.ToolTip = iMAlert.Message;
                    break;
                case IMAlert.IMState.Warning:
                    _IMStateError.Visibility = System.Windows.Visibility.Hidden;
                    _IMStateWarning.Visibility = System.Windows.Visibility.Visible;
                    _IMStateWarning.ToolTip = _IMStateError.ToolTip = iMAlert.Message;
                    break;
                case IMAlert.IMState.Healthy:
                    _IMStateError.Visibility = System.Windows.Visibility.Hidden;
                    _IMStateWarning.Visibility = System.Windows.Visibility.Hidden;
                    _IMStateWarning.ToolTip = _IMStateError.ToolTip = "";
                    break;
                default:
                     _IMStateError.Visibility = System.Windows.Visibility.Visible;
                    _IMStateWarning.Visibility = System.Windows.Visibility.Visible;
                    _IMStateWarning.ToolTip = _IMStateError.ToolTip = "";
                    break;

            }
        }

        /// <summary>
        /// Drops the total I/O text to size 20 when the value string is longer than 18 characters,
        /// for example "123,456,789,012,345" with 19 characters. Only this branch sets the size, so
        /// it stays 20 on later, shorter values.
        /// </summary>
        void AdjustControlFontsToFitinView()
        {
            if(_viewModel.NumofTotalIOEliminated.Length > 18)
            {
                _totalIODisplayText.FontSize = 20;
            }
        }
        /// <summary>
        /// Called on every hourly update so that the upper bound follows DateTime.Today past
        /// midnight. The selected dates are left unchanged.
        /// </summary>
        private void UpdateDateBounds()
        {
             _StartDatePicker.DisplayDateStart = _viewModel.DBInitTime.Date;
            _EndDatePicker.DisplayDateStart = _viewModel.DBInitTime.Date;
            _StartDatePicker.DisplayDateEnd = DateTime.Today;
            _EndDatePicker.DisplayDateEnd = DateTime.Today;
        }
     

	    /// <summary>
	    /// Recolors every memory title and value together, so that the whole memory block always
	    /// shows a single state color.
	    /// </summary>
	    void SetForegroundForMemoryControls(SolidColorBrush brush )
        {
            _usedMemTitle.Foreground = brush;
            _memOverviewTotal.Foreground = brush;
            _memOverviewTotVal.Foreground = brush;
            _memOverViewCached.Foreground = brush;
            _memOverviewCachedVal.Foreground = brush;
            _memAVGText.Foreground = brush;
            _memMINText.Foreground = brush;
            _memMAXText.Foreground = brush;
            _memAvailTitle.Foreground = brush;
            _memAvailAvg.Foreground = brush;
            _memAvailMin.Foreground = brush;
            _memAvailMax.Foreground = brush;
            _memUsedTitle.Foreground = brush;
            _memUsedAvg.Foreground = brush;
            _memUsedMin.Foreground = brush;
            _memUsedMax.Foreground = brush;
        }

        /// <summary>
        /// The icon shows whether the view model reports a change in memory; it is independent of
        /// the Normal, Warn and Error coloring.
        /// </summary>
        void UpdateMemChangeIndicator(bool memChanged)
        {
            if(memChanged)
            {
                _memoryWarningIcon.Visibility = Visibility.Visible;
            }
            else
            {
                _memoryWarningIcon.Visibility = Visibility.Hidden;
            }
            
        }

        /// <summary>
        /// Starts from the warning text and switches to the error text only for the Error status.
        /// When the SQL memory usage flag is set, its note is added on a new line. Both memory
        /// icons share the result, so the visible one always carries it.
        /// </summary>
        private void UpdateToolTips(DSHBrdMemoryStatus memStatus)
        {
            string tooltipText = Zalvodor.Properties.Resources.SystemOverviewView_DRAM_Cache_Info_Warning_Tooltip;
            if (memStatus == DSHBrdMemoryStatus.DSHBrdMemoryStatusError)
            {
                tooltipText = Zalvodor.Properties.Resources.SystemOverviewView_DRAM_Cache_Info_Error_Tooltip;
            }
            if(_viewModel.IsSQLMemUsageFlagSet() == true)
            {
                tooltipText = tooltipText + Environment.NewLine + Zalvodor.Properties.Resources.SystemOverviewView_DRAM_Cache_Info_Warning_SQLMEM_USAGE;
            }

            _memoryInfoIcon_warning.ToolTip = _memoryInfoIcon_error.ToolTip = tooltipText;
        }

		/// <summary>
		/// Skips all work when the status equals the last one applied. Tooltips are therefore
		/// rebuilt only on a status change, and a change of the SQL flag alone keeps the old text.
		/// Any status outside the three cases only updates _currentStatus and the tooltips.
		/// </summary>
		void UpdateMemoryControls(DSHBrdMemoryStatus memStatus)
        {
            if (_currentStatus == memStatus)
                return;

            _currentStatus = memStatus;
            switch (memStatus)
            {
                case DSHBrdMemoryStatus.DSHBrdMemoryStatusError:
                    SetForegroundForMemoryControls(_errorTextBrush);
                    _memoryInfoIcon_error.Visibility = System.Windows.Visibility.Visible;
                    _memoryInfoIcon_warning.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case DSHBrdMemoryStatus.DSHBrdMemoryStatusWarn:
                    SetForegroundForMemoryControls(_warningTextBrush);
                    _memoryInfoIcon_error.Visibility = System.Windows.Visibility.Hidden;
                    _memoryInfoIcon_warning.Visibility = System.Windows.Visibility.Visible;
                    break;
                case DSHBrdMemoryStatus.DSHBrdMemoryStatusNormal:
                    SetForegroundForMemoryControls(_normalTextBrush);
                    _memoryInfoIcon_error.Visibility = System.Windows.Visibility.Hidden;
                    _memoryInfoIcon_warning.Visibility = System.Windows.Visibility.Hidden;
                    break;
            }
            UpdateToolTips(memStatus);
        }

        /// <summary>
        /// Maps one data type to its chart. Each chart gets its Y-axis display format from
        /// GetYFormater before its series from GetDataSeris. A type with no case here leaves every
        /// chart untouched.
        /// </summary>
        void RefreshSingleGraph( Dashboard24HrDataType dataType)
        {
            switch (dataType)
            {
                case (Dashboard24HrDataType.kids24HrTotalIOEliminated):
                    ChartTotalIOEliminated.chartControl.DisplayFormatY = _viewModel.GetYFormater(dataType);
                    ChartTotalIOEliminated.ProvideChartData(_viewModel.GetDataSeris(dataType));
                    break;
                case (Dashboard24HrDataType.kids24HrPctReadIOEliminated):
                    ChartPctReadIOEliminated.chartControl.DisplayFormatY = _viewModel.GetYFormater(dataType);
                    ChartPctReadIOEliminated.ProvideChartData(_viewModel.GetDataSeris(dataType));
                    break;
                case (Dashboard24HrDataType.kids24HrReadIOEliminated):
                    ChartReadIOEliminated.chartControl.DisplayFormatY = _viewModel.GetYFormater(dataType);
                    ChartReadIOEliminated.ProvideChartData(_viewModel.GetDataSeris(dataType));
                    break;
                case (Dashboard24HrDataType.kids24HrPctWriteIOEliminated):
                    ChartPctWriteIOEliminated.chartControl.DisplayFormatY = _viewModel.GetYFormater(dataType);
                    ChartPctWriteIOEliminated.ProvideChartData(_viewModel.GetDataSeris(dataType));
                    break;
                case (Dashboard24HrDataType.kids24HrWriteIOEliminated):
                    ChartWriteIOEliminated.chartControl.DisplayFormatY = _viewModel.GetYFormater(dataType);
                    ChartWriteIOEliminated.ProvideChartData(_viewModel.GetDataSeris(dataType));
                    break;
                case (Dashboard24HrDataType.kids24HrDataSatisfiedFromCache):
                    ChartDataSatisfiedFromCache.chartControl.DisplayFormatY = _viewModel.GetYFormater(dataType);
                    ChartDataSatisfiedFromCache.ProvideChartData(_viewModel.GetDataSeris(dataType));
                    break;
                case (Dashboard24HrDataType.kids24HrReadWritePct):
                    ChartReadWritePct.chartControl.DisplayFormatY = _viewModel.GetYFormater(dataType);
                    ChartReadWritePct.ProvideChartData(_viewModel.GetDataSeris(dataType));
                    break;
                case (Dashboard24HrDataType.kids24HrIORespTime):
                    ChartIORespTime.chartControl.DisplayFormatY = _viewModel.GetYFormater(dataType);
                    ChartIORespTime.ProvideChartData(_viewModel.GetDataSeris(dataType));
                    break;
                case (Dashboard24HrDataType.kids24HrDailyGBTotal):
                    ChartThroughPutGBTotal.chartControl.DisplayFormatY = _viewModel.GetYFormater(dataType);
                    ChartThroughPutGBTotal.ProvideChartData(_viewModel.GetDataSeris(dataType));
                    break;
                case (Dashboard24HrDataType.kids24HrThroughput):
                    ChartThroughputMBPerSec.chartControl.DisplayFormatY = _viewModel.GetYFormater(dataType);
                    ChartThroughputMBPerSec.ProvideChartData(_viewModel.GetDataSeris(dataType));
                    break;
                case (Dashboard24HrDataType.kids24HrFragPreventedByIW):
                    ChartFragsPreventedIW.chartControl.DisplayFormatY = _viewModel.GetYFormater(dataType);
                    ChartFragsPreventedIW.ProvideChartData(_viewModel.GetDataSeris(dataType));
                    break;
                case (Dashboard24HrDataType.kids24HrIOPerSecond):
                    ChartIOPS.chartControl.DisplayFormatY = _viewModel.GetYFormater(dataType);
                    ChartIOPS.ProvideChartData(_viewModel.GetDataSeris(dataType));
                    break;
                case (Dashboard24HrDataType.kids24HrIOOpDurationReduced):
                    ChartIOTimeSaved.chartControl.DisplayFormatY = _viewModel.GetYFormater(dataType);
                    ChartIOTimeSaved.ProvideChartData(_viewModel.GetDataSeris(dataType));
                    break;

            }
            return;
        }

        /// <summary>
        /// The loop relies on the enum values from kids24HrTotalIOEliminated up to
        /// kidsMaxDataTypeForGraph being contiguous; the upper bound is excluded, so
        /// kidsMaxDataTypeForGraph itself never reaches RefreshSingleGraph.
        /// </summary>
        void RefreshHourlyGraphs()
        {
            for (Dashboard24HrDataType dataType=Dashboard24HrDataType.kids24HrTotalIOEliminated;
                   dataType < Dashboard24HrDataType.kidsMaxDataTypeForGraph; 
                    dataType++)
            {
                RefreshSingleGraph(dataType);
            }
        }

        /// <summary>
        /// Marking the event handled stops the SelectionChanged from bubbling to parent selectors.
        /// </summary>
        void DayFrameComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DayHourSelectionChanged();
            e.Handled = true;
        }

        /// <summary>
        /// The combo box index is passed straight to the view model as the number of days back.
        /// When nothing is selected the index is -1 and is clamped to 0. Index 7 shows the custom
        /// date panel, and the picker dates are sent whatever the index; a cleared picker falls
        /// back to the database start date or to today.
        /// </summary>
        void DayHourSelectionChanged()
        {
            int daysBack = DayFrameComboBox.SelectedIndex;
            int hoursBack = 0;

            if (daysBack < 0)
            {
                daysBack = 0;
            }
            if (hoursBack < 0)
            {
                hoursBack = 0;
            }

            if (7 ==  daysBack)
            {
                _daySelectionPanel.Visibility = System.Windows.Visibility.Visible;
                _dbStartDate.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                _daySelectionPanel.Visibility = System.Windows.Visibility.Hidden;           
                _dbStartDate.Visibility = System.Windows.Visibility.Visible;
            }
             _viewModel.DayHourSelectionChanged(daysBack, hoursBack, _StartDatePicker.SelectedDate ?? _viewModel.DBInitTime.Date, _EndDatePicker.SelectedDate ?? DateTime.Today);

        }
        /// <summary>
        /// Rejects a range whose end lies before its start, for example end 3 Jan with start 5 Jan,
        /// and only shows a warning. If either picker is empty the lifted comparison is false, so
        /// the range is applied and DayHourSelectionChanged fills in the default date.
        /// </summary>
        void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            DateTime? endDate = _EndDatePicker.SelectedDate;
            DateTime? startDate = _StartDatePicker.SelectedDate;

            if (endDate < startDate)
            {
                MessageDialog.ShowDialog(MessageDialog.DefaultTitle, Zalvodor.Properties.Resources.SystemOverviewView_CustomDayValidate_End, null, MessageDialogImage.Warning,
                   MessageDialogButtons.Ok);
                return;
            }

            DayHourSelectionChanged();
            e.Handled = true;
        }

        /// <summary>
        /// Opens a fixed web page with the system's default handler; any failure to start it is
        /// shown in a message box instead of being thrown.
        /// </summary>
        private void _timeSavedInfoIcon_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("http://blog.example/post/2017/01/11/Overview-of-How-We-Derive-Storage-IO-time-Saved.aspx");
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Treats a URL as reachable only if its whole body downloads without any exception. The
        /// call blocks the caller until the download ends or fails.
        /// </summary>
        static private bool IsURLAvailable(string url)
        {
            try
            {
                using (var client = new WebClient())
                {
                    client.DownloadString(url);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false either when the URL is not reachable or when starting the browser throws.
        /// In the second case a message box with the error is shown first.
        /// </summary>
        static private bool ShowOnlineHelp(string strURL)
        {
            bool success = false;

            if(!IsURLAvailable(strURL))
            {
                return success;
            }

            try
            {
                System.Diagnostics.Process.Start(strURL);
                success = true;
            }
            catch (Exception ex)
            {
                success = false;
                System.Windows.MessageBox.Show(ex.Message);
            }

            return success;
        }

        /// <summary>
        /// Opens the local help page with no online attempt, unlike the _help*_Click handlers
        /// below.
        /// </summary>
        private void ShowHelpBenefits_Click(object sender, RoutedEventArgs e)
        {
            AppHelper.ShowHelp("Dashboard.htm");
        }

        private void ShowHelpIOPerf_Click(object sender, RoutedEventArgs e)
        {
            AppHelper.ShowHelp("IO_Performance.htm");
        }

        /// <summary>
        /// Tries the online dashboard help first and opens the local Dashboard.htm only when
        /// ShowOnlineHelp returns false. If the browser failed to start, the user therefore sees
        /// the error box and then the local help.
        /// </summary>
        private void _helpIOEliminated_Click(object sender, RoutedEventArgs e)
        {
            string strLink = Zalvodor.Properties.Resources.OnlineHelp_link_Dashboard;
            if (ShowOnlineHelp(strLink)) return;
            AppHelper.ShowHelp("Dashboard.htm");
        }

        private void _helpStorageTimeSaved_Click(object sender, RoutedEventArgs e)
        {
            string strLink = Zalvodor.Properties.Resources.OnlineHelp_link_Dashboard;
            if (ShowOnlineHelp(strLink)) return;
            AppHelper.ShowHelp("Dashboard.htm");
        }

        private void _helpFileSysOpt_Click(object sender, RoutedEventArgs e)
        {
            string strLink = Zalvodor.Properties.Resources.OnlineHelp_link_Dashboard;
            if (ShowOnlineHelp(strLink)) return;
            AppHelper.ShowHelp("Dashboard.htm");
        }

        /// <summary>
        /// Same online-then-local fallback, using the I/O performance link and page.
        /// </summary>
        private void _helpIOPS_Click(object sender, RoutedEventArgs e)
        {
            string strLink = Zalvodor.Properties.Resources.OnlineHelp_link_IOPERF;
            if (ShowOnlineHelp(strLink)) return;
            AppHelper.ShowHelp("IO_Performance.htm");
        }

        private void _helpTotalWorkload_Click(object sender, RoutedEventArgs e)
        {
            string strLink = Zalvodor.Properties.Resources.OnlineHelp_link_IOPERF;
            if (ShowOnlineHelp(strLink)) return;
            AppHelper.ShowHelp("IO_Performance.htm");
        }

        private void _helpMemoryUsage_Click(object sender, RoutedEventArgs e)
        {
            string strLink = Zalvodor.Properties.Resources.OnlineHelp_link_IOPERF;
            if (ShowOnlineHelp(strLink)) return;
            AppHelper.ShowHelp("IO_Performance.htm");
        }

        /// <summary>
        /// Asks the view model again instead of reusing the last alert, so the dialog shows the
        /// current message rather than the one from the last hourly update.
        /// </summary>
        private void _IMStateWarning_Click(object sender, RoutedEventArgs e)
        {
            MessageDialog.ShowDialog(MessageDialog.DefaultTitle, _viewModel.GetIMHealthStatus().Message, null, MessageDialogImage.Warning, MessageDialogButtons.Ok);
        }

        /// <summary>
        /// Same as the warning handler, but the dialog uses the error image.
        /// </summary>
        private void _IMStateError_Click(object sender, RoutedEventArgs e)
        {
            MessageDialog.ShowDialog(MessageDialog.DefaultTitle, _viewModel.GetIMHealthStatus().Message, null, MessageDialogImage.Error, MessageDialogButtons.Ok);
        }


        private void _memoryInfoIcon_error_Click(object sender, RoutedEventArgs e)
        {
        }

        private void _memoryInfoIcon_warning_Click(object sender, RoutedEventArgs e)
        {
        }

    }
}
