/*
 * Redraws the read activity and workload charts from the SystemReportViewModel in DataContext
 * whenever it raises any of its three change events. Each DataContext change moves the handlers
 * from the old view model to the new one, so a replaced view model no longer redraws this view.
 */
using System.Windows;
using System.Windows.Controls;
using Zalvodor.ViewModels;

namespace Zalvodor.Views
{
    /// <summary>
    /// Interaction logic for SystemReportView.xaml
    /// </summary>
    public partial class SystemReportView : UserControl
    {
        public SystemReportView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var oldViewModel = args.OldValue as SystemReportViewModel;
            if (oldViewModel != null)
            {
                // Detaching keeps a replaced view model from calling UpdateCharts, which would
                // read whatever DataContext holds by then.
                oldViewModel.TimeFrameUpdated -= UpdateCharts;
                oldViewModel.Updated -= UpdateCharts;
                oldViewModel.UpdateIntelliMemoryStats -= UpdateCharts;
            }

            // The as cast gives null for any other DataContext type, and then no handler is
            // attached.
            var viewModel = args.NewValue as SystemReportViewModel;
            if (viewModel != null)
            {
                viewModel.TimeFrameUpdated += UpdateCharts;
                viewModel.Updated += UpdateCharts;
                viewModel.UpdateIntelliMemoryStats += UpdateCharts;
            }
        }

        // The view model raises these events when the time frame or the engine's read activity and workload figures change.
        private void UpdateCharts()
        {
            // This is reached only from events of the current view model, so the cast matches the
            // one that raised the event.
            var viewModel = (SystemReportViewModel)DataContext;
            _readActivityChart.ProvideChartData(viewModel.ReadActivityChartData);
            _workloadCapacityChart.ProvideChartData(viewModel.WorkloadChartData);
        }
    }
}
