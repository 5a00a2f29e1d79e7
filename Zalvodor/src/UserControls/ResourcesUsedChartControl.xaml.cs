/*
 * Feeds a three-series area chart at a throttled pace. Callers push lists of data series into a
 * queue that holds one pending list, and a 500 ms dispatcher timer draws it while the activity
 * monitor view model reports itself active. Printing skips the queue and draws at once. The series
 * and their brushes are set up once in the constructor, and the timer starts when the control
 * loads, taking its view model from DataContext, and stops when it unloads.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Zalvodor.Charts;
using Zalvodor.Contracts;
using Zalvodor.ViewModels;

namespace Zalvodor.UserControls
{
    /// <summary>
    /// Interaction logic for ResourcesUsedChartControl.xaml
    /// </summary>
    public partial class ResourcesUsedChartControl : IChartControl
    {
        /// <summary>
        /// Default stroke and fill brushes; InitSeries reads them during construction, so the
        /// series get these defaults.
        /// </summary>
        public static readonly DependencyProperty DefragResourcesBrushProperty =
            DependencyProperty.Register("DefragResourcesBrush", typeof(Brush), typeof(ResourcesUsedChartControl), new UIPropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 51, 88, 143))));

        public static readonly DependencyProperty ExternalResourcesBrushProperty =
            DependencyProperty.Register("ExternalResourcesBrush", typeof(Brush), typeof(ResourcesUsedChartControl), new UIPropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 0, 173, 239))));

        public static readonly DependencyProperty OtherResourcesBrushProperty =
            DependencyProperty.Register("OtherResourcesBrush", typeof(Brush), typeof(ResourcesUsedChartControl), new UIPropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 200, 224, 248))));

        public Brush DefragResourcesBrush
        {
            get { return (Brush)GetValue(DefragResourcesBrushProperty); }
            set { SetValue(DefragResourcesBrushProperty, value); }
        }
        public Brush ExternalResourcesBrush
        {
            get { return (Brush)GetValue(ExternalResourcesBrushProperty); }
            set { SetValue(ExternalResourcesBrushProperty, value); }
        }
        public Brush OtherResourcesBrush
        {
            get { return (Brush)GetValue(OtherResourcesBrushProperty); }
            set { SetValue(OtherResourcesBrushProperty, value); }
        }

        private ActivityMonitorViewModel _viewModel;
        private readonly DispatcherTimer _timer = new DispatcherTimer();
        /// <summary>
        /// Holds at most one pending list, since ProvideChartData drops new data while anything is
        /// queued.
        /// </summary>
        private readonly Queue<List<DataSeries>> _processingQueue = new Queue<List<DataSeries>>();
        /// <summary>
        /// Set while a dequeued list is being drawn, so a tick arriving during drawing returns
        /// without dequeuing again.
        /// </summary>
        private bool _isRendering;

        public ResourcesUsedChartControl()
        {
            InitializeComponent();
            InitSeries();
            Loaded += OnLoaded;
            Unloaded += (sender, args) => { _timer.Stop(); _timer.Tick -= TimerOnTick; };
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // The cast throws if DataContext is some other type; TimerOnTick reads IsActive on
            // this view model on every tick that finds queued data.
            _viewModel = (ActivityMonitorViewModel)DataContext;
            _timer.Interval = System.TimeSpan.FromMilliseconds(500);
            _timer.Tick += TimerOnTick;
            _timer.Start();
        }

        void TimerOnTick(object sender, System.EventArgs eventArgs)
        {
            // Data stays queued while the view model is inactive, and because new data is dropped
            // while the queue is non-empty, that single pending frame is what gets drawn once it
            // becomes active again.
            if (_processingQueue.Count == 0 || !_viewModel.IsActive || _isRendering)
                return;

            try
            {
                // The timer is stopped while drawing and restarted in finally, so a slow or
                // failing draw neither stacks up ticks nor leaves the timer stopped.
                _timer.Stop();
                _isRendering = true;
                chartControl.ProvideChartData(_processingQueue.Dequeue());
            }
            finally
            {
                _isRendering = false;
                _timer.Start();
            }
        }

        public void ProvideTitleData(string text)
        {
            chartTitle.Text = text;
        }

        public void ProvideChartData(DataSeries data)
        {
            // Only lists of series are accepted; this single-series overload always throws.
            throw new System.NotSupportedException();
        }

        public bool UsedForPrinting { get; set; }

        public void ProvideChartData(List<DataSeries> data)
        {
            // Example: a push arriving 200 ms after the last one, before the next tick, is
            // discarded and the older list is drawn.
            if (_processingQueue.Count > 0) // Ignore new data until we are caught up with data points
                return;

            if (UsedForPrinting) // rendering as fast as we can when printing
            {
                chartControl.ProvideChartData(data);
                return;
            }

            // A new list is queued so later changes to the caller's list do not alter it; the
            // DataSeries objects themselves are shared.
            _processingQueue.Enqueue(new List<DataSeries>(data));
        }

        private void InitSeries()
        {
            AreaChartSeries2D defragSeries = new AreaChartSeries2D()
            {
                StrokeThickness = 1.0,
                Color = DefragResourcesBrush,
                FillColor = DefragResourcesBrush
            };

            AreaChartSeries2D otherSeries = new AreaChartSeries2D()
            {
                StrokeThickness = 1.0,
                Color = OtherResourcesBrush,
                FillColor = OtherResourcesBrush
            };

            AreaChartSeries2D externalSeries = new AreaChartSeries2D()
            {
                StrokeThickness = 1.0,
                Color = ExternalResourcesBrush,
                FillColor = ExternalResourcesBrush
            };

            // Clearing first leaves exactly these three configurations, followed by one DataSeries
            // for each.
            chartControl.ChartSeriesConfig.Clear();
            chartControl.ChartSeriesConfig.Add(otherSeries);
            chartControl.ChartSeriesConfig.Add(defragSeries);
            chartControl.ChartSeriesConfig.Add(externalSeries);

            // Create data series
            chartControl.ChartSeriesData.Add(new DataSeries(62));
            chartControl.ChartSeriesData.Add(new DataSeries(62));
            chartControl.ChartSeriesData.Add(new DataSeries(62));
        }
    }
}
