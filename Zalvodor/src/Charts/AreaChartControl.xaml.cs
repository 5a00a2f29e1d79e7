/*
 * Hosts an area chart in a WPF user control. Its dependency properties hold appearance, axis
 * range, tick and scaling settings, and two public lists pair series configurations with series
 * data by index. Each redraw, from Loaded, SizeChanged, ProvideChartData or a direct DrawChart
 * call, builds a fresh AreaChart2D. It hands that chart the two canvases from the XAML, copies
 * every setting into it, adds the configurations, copies the data and asks it to draw.
 * ProvideChartData first replaces the stored values and uses a lock-guarded flag, so a call
 * arriving while another is still running is dropped rather than queued.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace Zalvodor.Charts
{
    /// <summary>
    /// Interaction logic for AreaChartControl.xaml
    /// </summary>
    public partial class AreaChartControl : UserControl
    {
        #region - - - - - - Dependency Properties - - - - - -

        /// <summary>
        /// None of the properties in this region registers a change callback, so setting one does
        /// not redraw. A new value is read only when DrawChart next runs, whether from Loaded,
        /// SizeChanged, ProvideChartData or an explicit call.
        /// </summary>
        public static readonly DependencyProperty IsStackedProperty =
            DependencyProperty.Register("IsStacked",
            typeof(bool), typeof(AreaChartControl),
            new PropertyMetadata(false));

        /// <summary>
        /// The CLR wrappers only forward to GetValue and SetValue, and bindings, styles and XAML
        /// set the value without going through them. Any logic added to a setter here would
        /// therefore not run in those cases.
        /// </summary>
        public bool IsStacked
        {
            get { return (bool)GetValue(IsStackedProperty); }
            set { SetValue(IsStackedProperty, value); }
        }

        /// <summary>
        /// Forwarded together with AutoScale and UseMinMaxForAutoScale; the control itself does no
        /// scaling and only passes the three values to the chart.
        /// </summary>
        public static readonly DependencyProperty NumScaleTicksProperty =
            DependencyProperty.Register("NumScaleTicks",
            typeof(int), typeof(AreaChartControl),
            new UIPropertyMetadata(5));

        public int NumScaleTicks
        {
            get { return (int)GetValue(NumScaleTicksProperty); }
            set { SetValue(NumScaleTicksProperty, value); }
        }

        public static readonly DependencyProperty AutoScaleProperty =
            DependencyProperty.Register("AutoScale",
            typeof(bool), typeof(AreaChartControl),
            new UIPropertyMetadata(false));

        public bool AutoScale
        {
            get { return (bool)GetValue(AutoScaleProperty); }
            set { SetValue(AutoScaleProperty, value); }
        }

        public static readonly DependencyProperty UseMinMaxForAutoScaleProperty =
            DependencyProperty.Register("UseMinMaxForAutoScale",
            typeof(bool), typeof(AreaChartControl),
            new PropertyMetadata(false));

        public bool UseMinMaxForAutoScale
        {
            get { return (bool)GetValue(UseMinMaxForAutoScaleProperty); }
            set { SetValue(UseMinMaxForAutoScaleProperty, value); }
        }

        public static readonly DependencyProperty TextStyleProperty =
            DependencyProperty.Register("TextStyle",
            typeof(Style), typeof(AreaChartControl),
            new UIPropertyMetadata(null));

        public Style TextStyle
        {
            get { return (Style)GetValue(TextStyleProperty); }
            set { SetValue(TextStyleProperty, value); }
        }

        public static readonly DependencyProperty ChartBorderProperty =
            DependencyProperty.Register("ChartBorder",
            typeof(Brush), typeof(AreaChartControl),
            new UIPropertyMetadata(Brushes.LightGray));

        public Brush ChartBorder
        {
            get { return (Brush)GetValue(ChartBorderProperty); }
            set { SetValue(ChartBorderProperty, value); }
        }

        public static readonly DependencyProperty ChartBackgroundProperty =
            DependencyProperty.Register("ChartBackground",
            typeof(Brush), typeof(AreaChartControl),
            new UIPropertyMetadata(Brushes.White));

        public Brush ChartBackground
        {
            get { return (Brush)GetValue(ChartBackgroundProperty); }
            set { SetValue(ChartBackgroundProperty, value); }
        }

        public static readonly DependencyProperty TextBackgroundProperty =
            DependencyProperty.Register("TextBackground",
            typeof(Brush), typeof(AreaChartControl),
            new UIPropertyMetadata(Brushes.WhiteSmoke));

        public Brush TextBackground
        {
            get { return (Brush)GetValue(TextBackgroundProperty); }
            set { SetValue(TextBackgroundProperty, value); }
        }

        public static readonly DependencyProperty GridlineBrushProperty =
            DependencyProperty.Register("GridlineBrush",
            typeof(Brush), typeof(AreaChartControl),
            new UIPropertyMetadata(Brushes.LightGray));

        public Brush GridlineBrush
        {
            get { return (Brush)GetValue(GridlineBrushProperty); }
            set { SetValue(GridlineBrushProperty, value); }
        }

        /// <summary>
        /// TickmarkBrush and TextBrush default to null, and DrawChart forwards the null as it is.
        /// </summary>
        public static readonly DependencyProperty TickmarkBrushProperty =
            DependencyProperty.Register("TickmarkBrush",
            typeof(Brush), typeof(AreaChartControl),
            new UIPropertyMetadata(null));

        public Brush TickmarkBrush
        {
            get { return (Brush)GetValue(TickmarkBrushProperty); }
            set { SetValue(TickmarkBrushProperty, value); }
        }

        public static readonly DependencyProperty TextBrushProperty =
            DependencyProperty.Register("TextBrush",
            typeof(Brush), typeof(AreaChartControl),
            new UIPropertyMetadata(null));

        public Brush TextBrush
        {
            get { return (Brush)GetValue(TextBrushProperty); }
            set { SetValue(TextBrushProperty, value); }
        }

        public static readonly DependencyProperty GridlinesOnTopProperty =
            DependencyProperty.Register("GridlinesOnTop",
            typeof(bool), typeof(AreaChartControl),
            new UIPropertyMetadata(false));

        public bool GridlinesOnTop
        {
            get { return (bool)GetValue(GridlinesOnTopProperty); }
            set { SetValue(GridlinesOnTopProperty, value); }
        }

        public static readonly DependencyProperty ShowGridlinesXProperty =
            DependencyProperty.Register("ShowGridlinesX",
            typeof(bool), typeof(AreaChartControl),
            new UIPropertyMetadata(true));

        public bool ShowGridlinesX
        {
            get { return (bool)GetValue(ShowGridlinesXProperty); }
            set { SetValue(ShowGridlinesXProperty, value); }
        }

        public static readonly DependencyProperty ShowGridlinesYProperty =
            DependencyProperty.Register("ShowGridlinesY",
            typeof(bool), typeof(AreaChartControl),
            new UIPropertyMetadata(true));

        public bool ShowGridlinesY
        {
            get { return (bool)GetValue(ShowGridlinesYProperty); }
            set { SetValue(ShowGridlinesYProperty, value); }
        }

        public static readonly DependencyProperty ShowTickMarksXProperty =
            DependencyProperty.Register("ShowTickMarksX",
            typeof(bool), typeof(AreaChartControl),
            new UIPropertyMetadata(true));

        public bool ShowTickMarksX
        {
            get { return (bool)GetValue(ShowTickMarksXProperty); }
            set { SetValue(ShowTickMarksXProperty, value); }
        }

        public static readonly DependencyProperty ShowTickMarksYProperty =
            DependencyProperty.Register("ShowTickMarksY",
            typeof(bool), typeof(AreaChartControl),
            new UIPropertyMetadata(true));

        public bool ShowTickMarksY
        {
            get { return (bool)GetValue(ShowTickMarksYProperty); }
            set { SetValue(ShowTickMarksYProperty, value); }
        }

        public static readonly DependencyProperty TickMarkLocationXProperty =
            DependencyProperty.Register("TickMarkLocationX",
            typeof(TickMarkLocationX), typeof(AreaChartControl),
            new UIPropertyMetadata(TickMarkLocationX.Bottom));

        public TickMarkLocationX TickMarkLocationX
        {
            get { return (TickMarkLocationX)GetValue(TickMarkLocationXProperty); }
            set { SetValue(TickMarkLocationXProperty, value); }
        }

        public static readonly DependencyProperty TickMarkLocationYProperty =
            DependencyProperty.Register("TickMarkLocationY",
            typeof(TickMarkLocationY), typeof(AreaChartControl),
            new UIPropertyMetadata(TickMarkLocationY.Left));

        public TickMarkLocationY TickMarkLocationY
        {
            get { return (TickMarkLocationY)GetValue(TickMarkLocationYProperty); }
            set { SetValue(TickMarkLocationYProperty, value); }
        }

        public static readonly DependencyProperty FirstXLabelProperty =
            DependencyProperty.Register("FirstXLabel",
            typeof(String), typeof(AreaChartControl),
            new UIPropertyMetadata(null));

        public String FirstXLabel
        {
            get { return (String)GetValue(FirstXLabelProperty); }
            set { SetValue(FirstXLabelProperty, value); }
        }

        /// <summary>
        /// The default composite format {0:n0} renders a number with group separators and no
        /// decimal places; under an en-US culture, for example, 12345.6 becomes 12,346.
        /// </summary>
        public static readonly DependencyProperty DisplayFormatXProperty =
            DependencyProperty.Register("DisplayFormatX",
            typeof(String), typeof(AreaChartControl),
            new UIPropertyMetadata("{0:n0}"));

        public String DisplayFormatX
        {
            get { return (String)GetValue(DisplayFormatXProperty); }
            set { SetValue(DisplayFormatXProperty, value); }
        }

        public static readonly DependencyProperty DisplayFormatYProperty =
            DependencyProperty.Register("DisplayFormatY",
            typeof(String), typeof(AreaChartControl),
            new UIPropertyMetadata("{0:n0}"));

        public String DisplayFormatY
        {
            get { return (String)GetValue(DisplayFormatYProperty); }
            set { SetValue(DisplayFormatYProperty, value); }
        }

        /// <summary>
        /// MinX through MaxY default to a 0 to 10 range on both axes, and DrawChart forwards them
        /// without comparing a minimum with its maximum.
        /// </summary>
        public static readonly DependencyProperty MinXProperty =
            DependencyProperty.Register("MinX",
            typeof(Double), typeof(AreaChartControl),
            new UIPropertyMetadata(0.0));

        public Double MinX
        {
            get { return (double)GetValue(MinXProperty); }
            set { SetValue(MinXProperty, value); }
        }

        public static readonly DependencyProperty MaxXProperty =
            DependencyProperty.Register("MaxX",
            typeof(Double), typeof(AreaChartControl),
            new UIPropertyMetadata(10.0));

        public Double MaxX
        {
            get { return (double)GetValue(MaxXProperty); }
            set { SetValue(MaxXProperty, value); }
        }

        public static readonly DependencyProperty MinYProperty =
            DependencyProperty.Register("MinY",
            typeof(Double), typeof(AreaChartControl),
            new UIPropertyMetadata(0.0));

        public Double MinY
        {
            get { return (double)GetValue(MinYProperty); }
            set { SetValue(MinYProperty, value); }
        }

        public static readonly DependencyProperty MaxYProperty =
            DependencyProperty.Register("MaxY",
            typeof(Double), typeof(AreaChartControl),
            new UIPropertyMetadata(10.0));

        public Double MaxY
        {
            get { return (double)GetValue(MaxYProperty); }
            set { SetValue(MaxYProperty, value); }
        }

        public static readonly DependencyProperty MinorTickXProperty =
            DependencyProperty.Register("MinorTickX",
            typeof(Double), typeof(AreaChartControl),
            new UIPropertyMetadata((double)1));

        public Double MinorTickX
        {
            get { return (double)GetValue(MinorTickXProperty); }
            set { SetValue(MinorTickXProperty, value); }
        }

        public static readonly DependencyProperty MinorTickYProperty =
            DependencyProperty.Register("MinorTickY",
            typeof(Double), typeof(AreaChartControl),
            new UIPropertyMetadata((double)1));

        public Double MinorTickY
        {
            get { return (double)GetValue(MinorTickYProperty); }
            set { SetValue(MinorTickYProperty, value); }
        }

        public static readonly DependencyProperty MajorTickXProperty =
            DependencyProperty.Register("MajorTickX",
            typeof(Double), typeof(AreaChartControl),
            new UIPropertyMetadata((double)2));

        public Double MajorTickX
        {
            get { return (double)GetValue(MajorTickXProperty); }
            set { SetValue(MajorTickXProperty, value); }
        }

        public static readonly DependencyProperty MajorTickYProperty =
            DependencyProperty.Register("MajorTickY",
            typeof(Double), typeof(AreaChartControl),
            new UIPropertyMetadata((double)2));

        public Double MajorTickY
        {
            get { return (double)GetValue(MajorTickYProperty); }
            set { SetValue(MajorTickYProperty, value); }
        }

        public static readonly DependencyProperty HideFirstTickXProperty =
            DependencyProperty.Register("HideFirstTickX",
            typeof(Boolean), typeof(AreaChartControl),
            new UIPropertyMetadata(false));

        public Boolean HideFirstTickX
        {
            get { return (Boolean)GetValue(HideFirstTickXProperty); }
            set { SetValue(HideFirstTickXProperty, value); }
        }

        public static readonly DependencyProperty HideFirstTickYProperty =
            DependencyProperty.Register("HideFirstTickY",
            typeof(Boolean), typeof(AreaChartControl),
            new UIPropertyMetadata(false));

        public Boolean HideFirstTickY
        {
            get { return (Boolean)GetValue(HideFirstTickYProperty); }
            set { SetValue(HideFirstTickYProperty, value); }
        }
        #endregion

        /// <summary>
        /// Configurations and data are paired by index. ProvideChartData refreshes only as many
        /// data series as there are configurations, while LoadData forwards every entry of
        /// ChartSeriesData. The setters are private, but callers can still add to and remove from
        /// the lists themselves.
        /// </summary>
        public List<AreaChartSeries2D> ChartSeriesConfig { get; private set; }
        /// <summary>
        /// Starts with no entries, yet ProvideChartData indexes into it, so a caller must add one
        /// DataSeries per configuration here before supplying data.
        /// </summary>
        public List<DataSeries> ChartSeriesData { get; private set; }

        /// <summary>
        /// Guards only the check-and-set of _isDrawingChart; the copying and drawing run outside
        /// the lock.
        /// </summary>
        private readonly object _drawingLockObj = new object();
        /// <summary>
        /// True while ProvideChartData is copying and drawing. Its finally block clears it, so an
        /// exception thrown by DrawChart cannot leave it set.
        /// </summary>
        private bool _isDrawingChart;

        public AreaChartControl()
        {
            // Creates chartCanvas and textCanvas from the XAML; DrawChart reads both, so this must
            // come before anything that can trigger a draw.
            InitializeComponent();
            // The 5 is only an initial capacity; both lists start empty.
            ChartSeriesConfig = new List<AreaChartSeries2D>(5);
            ChartSeriesData = new List<DataSeries>(5);

            // The first draw happens when the control loads, and every later size change draws
            // again from scratch.
            Loaded += AreaChartControl_Loaded;
            SizeChanged += AreaChartControl_SizeChanged;
        }

        /// <summary>
        /// Replaces the stored values of each paired series with the given data, then redraws. Any
        /// ChartSeriesData entries beyond the paired count keep their old values but are still
        /// drawn.
        /// </summary>
        public void ProvideChartData(List<DataSeries> data)
        {
            // Only the flag test and set happen under the lock. A second call that arrives
            // mid-draw returns at once, and its data is discarded rather than held back for later.
            lock (_drawingLockObj)
            {
                if (_isDrawingChart)
                    return;

                _isDrawingChart = true;
            }

            try
            {
                // Example: three data series and two configurations give count 2, so the third
                // data series is ignored.
                int count = (data.Count <= ChartSeriesConfig.Count)
                                ? data.Count
                                : ChartSeriesConfig.Count;

                for (int i = 0; i < count; i++)
                {
                    // Clearing first makes this a replacement rather than an append: after the
                    // copy, ChartSeriesData[i] holds exactly the elements of data[i], in order.
                    // The caller's lists are only read.
                    ChartSeriesData[i].Clear();
                    for (int d = 0; d < data[i].Count; d++)
                    {
                        ChartSeriesData[i].Add(data[i][d]);
                    }
                }

                // Draws from every entry of ChartSeriesData, including any that were not refreshed
                // above.
                DrawChart();
            }
            finally
            {
                // Reset outside the lock; any call that checks the flag after this line proceeds
                // normally.
                _isDrawingChart = false;
            }
        }

        /// <summary>
        /// Rebuilds the chart on every call instead of updating an existing one. A new AreaChart2D
        /// receives the XAML canvases, every dependency property value, the series configurations
        /// and a copy of the data, and then draws. The drawing flag does not guard this method, so
        /// Loaded and SizeChanged call it directly.
        /// </summary>
        public void DrawChart()
        {
            var chart = new AreaChart2D();
            chart.ChartCanvas = chartCanvas;
            chart.TextCanvas = textCanvas;
            // The two backgrounds are set on the canvases themselves here, not handed to the chart
            // as settings.
            chart.TextCanvas.Background = TextBackground;
            chart.ChartCanvas.Background = ChartBackground;

            chart.ChartBorder = ChartBorder;
            chart.TickmarkBrush = TickmarkBrush;
            chart.GridlineBrush = GridlineBrush;
            chart.TextBrush = TextBrush;

            chart.GridlinesOnTop = GridlinesOnTop;
            chart.ShowGridlinesX = ShowGridlinesX;
            chart.ShowGridlinesY = ShowGridlinesY;
            chart.ShowTickMarksX = ShowTickMarksX;
            chart.ShowTickMarksY = ShowTickMarksY;
            chart.TickMarkLocationX = TickMarkLocationX;
            chart.TickMarkLocationY = TickMarkLocationY;
            chart.FirstXLabel = FirstXLabel;
            chart.DisplayFormatX = DisplayFormatX;
            chart.DisplayFormatY = DisplayFormatY;
            chart.TextStyle = TextStyle;

            chart.MinX = MinX;
            chart.MaxX = MaxX;
            chart.MinY = MinY;
            chart.MaxY = MaxY;
            chart.MinorTickX = MinorTickX;
            chart.MajorTickX = MajorTickX;
            chart.MinorTickY = MinorTickY;
            chart.MajorTickY = MajorTickY;
            chart.HideFirstTickX = HideFirstTickX;
            chart.HideFirstTickY = HideFirstTickY;

            chart.AutoScale = AutoScale;
            chart.UseMinMaxForAutoScale = UseMinMaxForAutoScale;
            chart.NumScaleTicks = NumScaleTicks;

            chart.IsStacked = IsStacked;

            // The chart's data lists end up separate from ChartSeriesData, but its configurations
            // are the very objects held in ChartSeriesConfig.
            LoadSeries(chart);
            LoadData(chart);
            chart.DrawChart();
        }

        /// <summary>
        /// Copies every ChartSeriesData entry into the chart, each as a new DataSeries sized to its
        /// element count. It relies on chart.SeriesData being empty on entry, because the series
        /// just added must sit at index i for the inner loop.
        /// </summary>
        private void LoadData(AreaChart2D chart)
        {
            for (int i = 0; i < ChartSeriesData.Count; i++)
            {
                int numValues = ChartSeriesData[i].Count;
                chart.SeriesData.Add(new DataSeries(numValues));
                for (int d = 0; d < numValues; d++)
                {
                    chart.SeriesData[i].Add(ChartSeriesData[i][d]);
                }
            }
        }

        /// <summary>
        /// Adds each configuration by reference, in list order, so index i in the chart's
        /// SeriesConfig lines up with index i in ChartSeriesData.
        /// </summary>
        private void LoadSeries(AreaChart2D chart)
        {
            ChartSeriesConfig.ForEach((series) => chart.SeriesConfig.Add(series));
        }

        #region - - - - - - Event Handlers - - - - - -

        /// <summary>
        /// Draws as soon as the control has loaded, using whatever settings and data are present at
        /// that moment.
        /// </summary>
        void AreaChartControl_Loaded(object sender, RoutedEventArgs e)
        {
            DrawChart();
        }

        /// <summary>
        /// Each resize discards the previous chart object and builds and draws a new one.
        /// </summary>
        void AreaChartControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            DrawChart();
        }

        #endregion
    }
}
