/*
 * Redraws the resource-usage chart whenever the view model asks for it. The view follows its
 * DataContext, hooks the current ActivityMonitorViewModel's UpdateResourcesUsedStats event, and on
 * each raise pushes that model's chart title and usage figures into _resourcesUsedChart.
 */
using System.Windows;
using Zalvodor.ViewModels;

namespace Zalvodor.Views
{
    /// <summary>
    /// Interaction logic for ActivityMonitorView.xaml
    /// </summary>
    public partial class ActivityMonitorView
    {
        public ActivityMonitorView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Unhooking the old model keeps a replaced model from still redrawing this view and from
        /// holding it alive through the event.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var oldViewModel = args.OldValue as ActivityMonitorViewModel;
            if (oldViewModel != null)
                oldViewModel.UpdateResourcesUsedStats -= UpdateResourcesUsedChart;

            var viewModel = args.NewValue as ActivityMonitorViewModel;
            if (viewModel != null)
                viewModel.UpdateResourcesUsedStats += UpdateResourcesUsedChart;
        }

        // The view model raises UpdateResourcesUsedStats when the engine's resource figures change.
        private void UpdateResourcesUsedChart()
        {
            // The handler is hooked only on the current DataContext, so this cast finds the model
            // that raised the event.
            var viewModel = (ActivityMonitorViewModel)DataContext;
            _resourcesUsedChart.ProvideTitleData(viewModel.AvailableResourcesUsedChartTitleText);
            _resourcesUsedChart.ProvideChartData(viewModel.ResourceUsageStats);
        }
    }
}
