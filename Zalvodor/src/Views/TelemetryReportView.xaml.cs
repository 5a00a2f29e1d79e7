using System.Windows;
using System.Windows.Controls;
using Zalvodor.ViewModels;

namespace Zalvodor.Views
{
    /// <summary>
    /// Interaction logic for TelemetryReportView.xaml
    /// </summary>
    public partial class TelemetryReportView : UserControl
    {
        public TelemetryReportView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var oldViewModel = args.OldValue as TelemetryReportViewModel;
            if (oldViewModel != null)
                oldViewModel.TelemetryUpdate -= UpdateCharts;

            var viewModel = args.NewValue as TelemetryReportViewModel;
            if (viewModel != null)
                viewModel.TelemetryUpdate += UpdateCharts;
        }

        // The view model raises TelemetryUpdate when it has loaded the engine's CPU and I/O figures and refilled its
        // lists in place; BindData resets each list's ItemsSource so the refilled list is drawn.
        private void UpdateCharts()
        {
            var viewModel = (TelemetryReportViewModel)DataContext;
            _cpuUsageChart.ProvideChartData(viewModel.CPUStats);
            _ioActivityChart.ProvideChartData(viewModel.IoStats);
            _highAverageCPUList.BindData(viewModel.HighAverageCPUStats);
            _highCumulativeIoList.BindData(viewModel.HighCumulativeIoProcesStats);
            _cumulativeSplitIoList.BindData(viewModel.CumululativeSplitIoStats);
            _fileTypeIoList.BindData(viewModel.FileTypeIoUtilization);
            _fileTypeSplitIoList.BindData(viewModel.FileTypeSplitIoUtilization);
        }
    }
}
