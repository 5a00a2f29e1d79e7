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

        // The view model raises TelemetryUpdate when it has loaded the engine's CPU and I/O figures.
        private void UpdateCharts()
        {
            var viewModel = (TelemetryReportViewModel)DataContext;
            _cpuUsageChart.ProvideChartData(viewModel.CPUStats);
            _ioActivityChart.ProvideChartData(viewModel.IoStats);
        }
    }
}
