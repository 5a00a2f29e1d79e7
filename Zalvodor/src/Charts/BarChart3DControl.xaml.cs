/*
 * Hosts a WPF bar chart with a 3D look: dependency properties hold the appearance and axis
 * settings, and two public lists hold the series styling and the data points. Each draw builds a
 * new BarChart3D, hands it the three canvases from the XAML part, copies the current property
 * values across, then adds the series styling and a copy of the data before telling it to draw.
 * Drawing starts on Loaded, on every SizeChanged and on each ProvideChartData call.
 * ProvideChartData replaces the contents of the stored data series in place, so ChartSeriesData
 * must already hold one entry per series it is to receive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Zalvodor.Charts
{
    /// <summary>
    /// Interaction logic for BarChart3DControl.xaml
    /// </summary>
    public partial class BarChart3DControl : UserControl
    {
        /// <summary>
        /// Locks only the check-and-set of _isDrawingChart, so that two callers of ProvideChartData
        /// cannot both see it false and both go on.
        /// </summary>
        private readonly object _drawingLockObj = new object();
        /// <summary>
        /// True while ProvideChartData is copying data and drawing. A call that arrives during that
        /// time returns at once, and its data is dropped rather than queued. DrawChart itself does
        /// not read this flag.
        /// </summary>
        private bool _isDrawingChart;


        #region public properties

        /// <summary>
        /// None of these registrations supplies a change callback, so setting any of these
        /// properties does not redraw by itself. New values take effect at the next DrawChart,
        /// which runs on Loaded, on a size change or from ProvideChartData.
        /// </summary>
        public static readonly DependencyProperty ShowVerticalLabelsXProperty =
            DependencyProperty.Register("ShowVerticalLabelsX", typeof (bool), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(false));


        /// <summary>
        /// Default of 5. It is passed to the chart together with AutoScale and
        /// UseMinMaxForAutoScale, and BarChart3D decides how they interact.
        /// </summary>
        public static readonly DependencyProperty NumScaleTicksProperty =
            DependencyProperty.Register("NumScaleTicks", typeof (int), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(5));
        public static readonly DependencyProperty AutoScaleProperty =
            DependencyProperty.Register("AutoScale", typeof (bool), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(false));
        public static readonly DependencyProperty UseMinMaxForAutoScaleProperty =
            DependencyProperty.Register("UseMinMaxForAutoScale", typeof (bool), typeof (BarChart3DControl), 
            new PropertyMetadata(false));
        public static readonly DependencyProperty TextStyleProperty =
            DependencyProperty.Register("TextStyle", typeof(Style), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(null));

        /// <summary>
        /// Default 0.6, passed to the chart as BarSizeRatio.
        /// </summary>
        public static readonly DependencyProperty BarSizeRatioProperty =
            DependencyProperty.Register("BarSizeRatio", typeof (double), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(0.6));
        /// <summary>
        /// Bars default to vertical, and DrawChart copies the type last, just before series and
        /// data are loaded.
        /// </summary>
        public static readonly DependencyProperty BarTypeProperty =
            DependencyProperty.Register("BarType", typeof (BarChartType), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(BarChartType.Vertical));
        public static readonly DependencyProperty BarBrushProperty =
            DependencyProperty.Register("BarBrush", typeof (Brush), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(Brushes.SteelBlue));
        public static readonly DependencyProperty BarSideBrushProperty =
            DependencyProperty.Register("BarSideBrush", typeof (Brush), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(new SolidColorBrush(Color.FromArgb(255,54,100,138))));
        public static readonly DependencyProperty BarTopBrushProperty =
            DependencyProperty.Register("BarTopBrush", typeof(Brush), typeof(BarChart3DControl),
                                        new UIPropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 64, 118, 164))));


        /// <summary>
        /// Border, background and text background brushes. DrawChart assigns ChartBackground and
        /// TextBackground straight onto the canvases rather than leaving them to the chart object.
        /// </summary>
        public static readonly DependencyProperty ChartBorderProperty =
            DependencyProperty.Register("ChartBorder", typeof (Brush), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(Brushes.LightGray));
        public static readonly DependencyProperty ChartBackgroundProperty =
            DependencyProperty.Register("ChartBackground", typeof (Brush), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(Brushes.White));
        public static readonly DependencyProperty TextBackgroundProperty =
            DependencyProperty.Register("TextBackground", typeof (Brush), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(Brushes.Transparent));

        /// <summary>
        /// TickmarkBrush and TextBrush default to null and are passed on to the chart unchanged.
        /// </summary>
        public static readonly DependencyProperty GridlineBrushProperty =
            DependencyProperty.Register("GridlineBrush", typeof (Brush), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(Brushes.LightGray));
        public static readonly DependencyProperty TickmarkBrushProperty =
            DependencyProperty.Register("TickmarkBrush", typeof (Brush), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(null));
        public static readonly DependencyProperty TextBrushProperty =
            DependencyProperty.Register("TextBrush", typeof (Brush), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(null));
        public static readonly DependencyProperty GridlinesOnTopProperty =
            DependencyProperty.Register("GridlinesOnTop", typeof (bool), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(false));
        /// <summary>
        /// Gridlines, tick marks and labels are on by default for both axes.
        /// </summary>
        public static readonly DependencyProperty ShowGridlinesXProperty =
            DependencyProperty.Register("ShowGridlinesX", typeof(bool), typeof(BarChart3DControl),
                                        new UIPropertyMetadata(true));
        public static readonly DependencyProperty ShowGridlinesYProperty =
            DependencyProperty.Register("ShowGridlinesY", typeof (bool), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(true));


        public static readonly DependencyProperty ShowTickMarksXProperty =
            DependencyProperty.Register("ShowTickMarksX", typeof (bool), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(true));

        public static readonly DependencyProperty ShowTickMarksYProperty =
            DependencyProperty.Register("ShowTickMarksY", typeof (bool), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(true));

        public static readonly DependencyProperty ShowLabelsXProperty =
            DependencyProperty.Register("ShowLabelsX", typeof (bool), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(true));

        public static readonly DependencyProperty ShowLabelsYProperty =
            DependencyProperty.Register("ShowLabelsY", typeof (bool), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(true));


        /// <summary>
        /// Tick marks default to the bottom edge for X and the left edge for Y.
        /// </summary>
        public static readonly DependencyProperty TickMarkLocationXProperty =
            DependencyProperty.Register("TickMarkLocationX", typeof (TickMarkLocationX), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(TickMarkLocationX.Bottom));
        public static readonly DependencyProperty TickMarkLocationYProperty =
            DependencyProperty.Register("TickMarkLocationY", typeof (TickMarkLocationY), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(TickMarkLocationY.Left));
        /// <summary>
        /// Default null, copied to the chart without any check.
        /// </summary>
        public static readonly DependencyProperty FirstXLabelProperty =
            DependencyProperty.Register("FirstXLabel", typeof(string), typeof(BarChart3DControl),
                                        new UIPropertyMetadata(null));


        /// <summary>
        /// Composite format strings. The default "{0:n0}" renders a number with group separators
        /// and no decimal places, so 1234.56 would appear as 1,235 in an invariant English culture.
        /// </summary>
        public static readonly DependencyProperty DisplayFormatXProperty =
            DependencyProperty.Register("DisplayFormatX", typeof (string), typeof (BarChart3DControl),
                                        new UIPropertyMetadata("{0:n0}"));
        public static readonly DependencyProperty DisplayFormatYProperty =
            DependencyProperty.Register("DisplayFormatY", typeof(string), typeof(BarChart3DControl),
                                        new UIPropertyMetadata("{0:n0}"));


        /// <summary>
        /// Both axes default to the range 0 to 10.
        /// </summary>
        public static readonly DependencyProperty MinXProperty =
            DependencyProperty.Register("MinX", typeof (double), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty MaxXProperty =
            DependencyProperty.Register("MaxX", typeof (double), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(10.0));
        public static readonly DependencyProperty MinYProperty =
            DependencyProperty.Register("MinY", typeof (double), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(0.00));
        public static readonly DependencyProperty MaxYProperty =
            DependencyProperty.Register("MaxY", typeof (double), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(10.0));


        /// <summary>
        /// With the default range of 0 to 10, a minor step of 1 and a major step of 2 split each
        /// axis into 10 and 5 equal intervals.
        /// </summary>
        public static readonly DependencyProperty MinorTickXProperty =
            DependencyProperty.Register("MinorTickX", typeof(double), typeof(BarChart3DControl),
                                        new UIPropertyMetadata(1.0));
        public static readonly DependencyProperty MinorTickYProperty =
            DependencyProperty.Register("MinorTickY", typeof (double), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(1.0));
        public static readonly DependencyProperty MajorTickXProperty =
            DependencyProperty.Register("MajorTickX", typeof(double), typeof(BarChart3DControl),
                                        new UIPropertyMetadata(2.0));
        public static readonly DependencyProperty MajorTickYProperty =
            DependencyProperty.Register("MajorTickY", typeof (double), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(2.0));
        /// <summary>
        /// Default false for both axes.
        /// </summary>
        public static readonly DependencyProperty HideFirstTickXProperty =
            DependencyProperty.Register("HideFirstTickX", typeof (bool), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(false));
        public static readonly DependencyProperty HideFirstTickYProperty =
            DependencyProperty.Register("HideFirstTickY", typeof (bool), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(false));


        #region 3D Stuff

        /// <summary>
        /// Angle in degrees: DrawChart multiplies it by PI/180 before taking the sine. Default 20.
        /// </summary>
        public static readonly DependencyProperty Angle3DProperty =
            DependencyProperty.Register("Angle3D", typeof (double), typeof (BarChart3DControl),
                                        new UIPropertyMetadata((double) 20));
        /// <summary>
        /// Default 20.
        /// </summary>
        public static readonly DependencyProperty FloorHeightProperty =
            DependencyProperty.Register("FloorHeight", typeof(double), typeof(BarChart3DControl),
                                        new UIPropertyMetadata((double) 20));
        /// <summary>
        /// Default 40. DrawChart combines it with Angle3D to get the floor height it gives the
        /// chart.
        /// </summary>
        public static readonly DependencyProperty FloorDepthProperty =
            DependencyProperty.Register("FloorDepth", typeof (double), typeof (BarChart3DControl),
                                        new UIPropertyMetadata((double) 40));
        /// <summary>
        /// Default 0.5, passed to the chart as BarDepthRatio.
        /// </summary>
        public static readonly DependencyProperty BarDepthRatioProperty =
            DependencyProperty.Register("BarDepthRatio", typeof (double), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(0.5));
        public static readonly DependencyProperty FloorBrushProperty =
            DependencyProperty.Register("FloorBrush", typeof (Brush), typeof(BarChart3DControl),
                                        new UIPropertyMetadata(new SolidColorBrush(Color.FromArgb(255,178,181,186))));
        public static readonly DependencyProperty FloorBorderProperty =
            DependencyProperty.Register("FloorBorder", typeof (Brush), typeof (BarChart3DControl),
                                        new UIPropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 178, 181, 186))));
        public static readonly DependencyProperty SideWallBrushProperty =
            DependencyProperty.Register("SideWallBrush", typeof(Brush), typeof(BarChart3DControl),
                                        new UIPropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 149, 152, 156))));
        #endregion


        /// <summary>
        /// Each wrapper below only forwards to GetValue and SetValue. WPF bindings and styles set
        /// the value through the dependency property directly and skip these setters, so logic
        /// added to a setter would not run for them.
        /// </summary>
        public bool ShowVerticalLabelsX
        {
            get { return (bool)GetValue(ShowVerticalLabelsXProperty); }
            set { SetValue(ShowVerticalLabelsXProperty, value); }
        }
        public int NumScaleTicks
        {
            get { return (int)GetValue(NumScaleTicksProperty); }
            set { SetValue(NumScaleTicksProperty, value); }
        }
        public bool AutoScale
        {
            get { return (bool) GetValue(AutoScaleProperty); }
            set { SetValue(AutoScaleProperty, value); }
        }
        public bool UseMinMaxForAutoScale
        {
            get { return (bool) GetValue(UseMinMaxForAutoScaleProperty); }
            set { SetValue(UseMinMaxForAutoScaleProperty, value); }
        }
        public Style TextStyle
        {
            get { return (Style) GetValue(TextStyleProperty); }
            set { SetValue(TextStyleProperty, value); }
        }
        
        public double BarSizeRatio
        {
            get { return (double) GetValue(BarSizeRatioProperty); }
            set { SetValue(BarSizeRatioProperty, value); }
        }
        public BarChartType BarType
        {
            get { return (BarChartType) GetValue(BarTypeProperty); }
            set { SetValue(BarTypeProperty, value); }
        }
        public Brush BarBrush
        {
            get { return (Brush) GetValue(BarBrushProperty); }
            set { SetValue(BarBrushProperty, value); }
        }


        public Brush BarSideBrush
        {
            get { return (Brush)GetValue(BarSideBrushProperty); }
            set { SetValue(BarSideBrushProperty, value); }
        }
        public Brush BarTopBrush
        {
            get { return (Brush)GetValue(BarTopBrushProperty); }
            set { SetValue(BarTopBrushProperty, value); }
        }


        public Brush ChartBorder
        {
            get { return (Brush) GetValue(ChartBorderProperty); }
            set { SetValue(ChartBorderProperty, value); }
        }
        public Brush ChartBackground
        {
            get { return (Brush) GetValue(ChartBackgroundProperty); }
            set { SetValue(ChartBackgroundProperty, value); }
        }
        public Brush TextBackground
        {
            get { return (Brush) GetValue(TextBackgroundProperty); }
            set { SetValue(TextBackgroundProperty, value); }
        }

        public Brush GridlineBrush
        {
            get { return (Brush) GetValue(GridlineBrushProperty); }
            set { SetValue(GridlineBrushProperty, value); }
        }
        public Brush TickmarkBrush
        {
            get { return (Brush) GetValue(TickmarkBrushProperty); }
            set { SetValue(TickmarkBrushProperty, value); }
        }
        public Brush TextBrush
        {
            get { return (Brush) GetValue(TextBrushProperty); }
            set { SetValue(TextBrushProperty, value); }
        }
        public bool GridlinesOnTop
        {
            get { return (bool) GetValue(GridlinesOnTopProperty); }
            set { SetValue(GridlinesOnTopProperty, value); }
        }
        public bool ShowGridlinesX
        {
            get { return (bool) GetValue(ShowGridlinesXProperty); }
            set { SetValue(ShowGridlinesXProperty, value); }
        }
        public bool ShowGridlinesY
        {
            get { return (bool) GetValue(ShowGridlinesYProperty); }
            set { SetValue(ShowGridlinesYProperty, value); }
        }


        public bool ShowTickMarksX
        {
            get { return (bool) GetValue(ShowTickMarksXProperty); }
            set { SetValue(ShowTickMarksXProperty, value); }
        }
        public bool ShowTickMarksY
        {
            get { return (bool) GetValue(ShowTickMarksYProperty); }
            set { SetValue(ShowTickMarksYProperty, value); }
        }
        public bool ShowLabelsX
        {
            get { return (bool)GetValue(ShowLabelsXProperty); }
            set { SetValue(ShowLabelsXProperty, value); }
        }
        public bool ShowLabelsY
        {
            get { return (bool) GetValue(ShowLabelsYProperty); }
            set { SetValue(ShowLabelsYProperty, value); }
        }


        public TickMarkLocationX TickMarkLocationX
        {
            get { return (TickMarkLocationX) GetValue(TickMarkLocationXProperty); }
            set { SetValue(TickMarkLocationXProperty, value); }
        }
        public TickMarkLocationY TickMarkLocationY
        {
            get { return (TickMarkLocationY) GetValue(TickMarkLocationYProperty); }
            set { SetValue(TickMarkLocationYProperty, value); }
        }
        public string FirstXLabel
        {
            get { return (string) GetValue(FirstXLabelProperty); }
            set { SetValue(FirstXLabelProperty, value); }
        }


        public string DisplayFormatX
        {
            get { return (string) GetValue(DisplayFormatXProperty); }
            set { SetValue(DisplayFormatXProperty, value); }
        }
        public string DisplayFormatY
        {
            get { return (string) GetValue(DisplayFormatYProperty); }
            set { SetValue(DisplayFormatYProperty, value); }
        }


        public double MinX
        {
            get { return (double) GetValue(MinXProperty); }
            set { SetValue(MinXProperty, value); }
        }
        public double MaxX
        {
            get { return (double) GetValue(MaxXProperty); }
            set { SetValue(MaxXProperty, value); }
        }
        public double MinY
        {
            get { return (double) GetValue(MinYProperty); }
            set { SetValue(MinYProperty, value); }
        }
        public double MaxY
        {
            get { return (double) GetValue(MaxYProperty); }
            set { SetValue(MaxYProperty, value); }
        }


        public double MinorTickX
        {
            get { return (double) GetValue(MinorTickXProperty); }
            set { SetValue(MinorTickXProperty, value); }
        }
        public double MinorTickY
        {
            get { return (double) GetValue(MinorTickYProperty); }
            set { SetValue(MinorTickYProperty, value); }
        }
        public double MajorTickX
        {
            get { return (double) GetValue(MajorTickXProperty); }
            set { SetValue(MajorTickXProperty, value); }
        }
        public double MajorTickY
        {
            get { return (double) GetValue(MajorTickYProperty); }
            set { SetValue(MajorTickYProperty, value); }
        }
        public bool HideFirstTickX
        {
            get { return (bool) GetValue(HideFirstTickXProperty); }
            set { SetValue(HideFirstTickXProperty, value); }
        }
        public bool HideFirstTickY
        {
            get { return (bool) GetValue(HideFirstTickYProperty); }
            set { SetValue(HideFirstTickYProperty, value); }
        }


        #region 3D Stuff

        public double Angle3D
        {
            get { return (double) GetValue(Angle3DProperty); }
            set { SetValue(Angle3DProperty, value); }
        }
        public double FloorHeight
        {
            get { return (double)GetValue(FloorHeightProperty); }
            set { SetValue(FloorHeightProperty, value); }
        }
        public double FloorDepth
        {
            get { return (double) GetValue(FloorDepthProperty); }
            set { SetValue(FloorDepthProperty, value); }
        }
        public double BarDepthRatio
        {
            get { return (double) GetValue(BarDepthRatioProperty); }
            set { SetValue(BarDepthRatioProperty, value); }
        }
        public Brush FloorBrush
        {
            get { return (Brush) GetValue(FloorBrushProperty); }
            set { SetValue(FloorBrushProperty, value); }
        }
        public Brush FloorBorder
        {
            get { return (Brush) GetValue(FloorBorderProperty); }
            set { SetValue(FloorBorderProperty, value); }
        }
        public Brush SideWallBrush
        {
            get { return (Brush) GetValue(SideWallBrushProperty); }
            set { SetValue(SideWallBrushProperty, value); }
        }
        #endregion


        #endregion
        
                
        #region series properties
        /// <summary>
        /// Created in the constructor and not replaceable from outside. Its length caps how many
        /// incoming series ProvideChartData copies, and LoadSeries adds the same objects to each
        /// new chart.
        /// </summary>
        public List<BarChartSeries3D> ChartSeriesConfig { get; private set; }

        /// <summary>
        /// Entry s holds the points for series s. ProvideChartData clears and refills existing
        /// entries by index, so callers must add the DataSeries objects before the first call.
        /// </summary>
        public List<DataSeries> ChartSeriesData { get; private set; }
        #endregion


        #region public functions
        /// <summary>
        /// Both lists start empty, with an initial capacity of five.
        /// </summary>
        public BarChart3DControl()
        {
            // Has to run first, because it creates chartCanvas, textCanvas and chart3DCanvas,
            // which DrawChart hands to each chart.
            InitializeComponent();

            ChartSeriesConfig = new List<BarChartSeries3D>(5);
            ChartSeriesData = new List<DataSeries>(5);

            // Both events redraw with the current property values. Loaded draws the first time,
            // and SizeChanged redraws so the chart fits the new size.
            Loaded += BarChart3DControl_Loaded;
            SizeChanged += BarChart3DControl_SizeChanged;
        }

        /// <summary>
        /// Wraps one series in a list, so only index 0 of ChartSeriesData gets new data. Any other
        /// entries keep their previous points.
        /// </summary>
        public void ProvideChartData(DataSeries data)
        {
            ProvideChartData(new List<DataSeries>() { data });
        }


        /// <summary>
        /// Copies the incoming points into the stored series and redraws. A call that arrives while
        /// another is still running is ignored.
        /// </summary>
        public void ProvideChartData(List<DataSeries> data)
        {
            // Only the test and the setting of the flag are inside the lock, so the copying and
            // drawing below do not block other threads that use this lock.
            lock (_drawingLockObj)
            {
                if (_isDrawingChart)
                    return;

                _isDrawingChart = true;
            }
            try
            {
                // Takes the smaller of the two counts. With 3 incoming series and 2 configured
                // ones, len is 2 and the third series is ignored. With 1 incoming and 2
                // configured, only index 0 is replaced.
                int len = data.Count <= ChartSeriesConfig.Count ? data.Count : ChartSeriesConfig.Count;

                for (int s = 0; s < len; s++)
                {
                    // The existing DataSeries object is emptied and refilled rather than replaced,
                    // so ChartSeriesData[s] must exist for every s below len or the indexer
                    // throws.
                    ChartSeriesData[s].Clear();
                    for (int i = 0; i < data[s].Count; i++)
                    {
                        ChartSeriesData[s].Add(data[s][i]);
                    }
                }

                // Draws once, after every series has been updated, so the chart never shows a
                // partly copied set.
                DrawChart();
            }
            finally
            {
                // Clears the flag even when copying or drawing throws. Without this, every later
                // call would return at once and the chart would stop updating.
                _isDrawingChart = false;
            }
        }

        /// <summary>
        /// Can be called directly, and the Loaded and SizeChanged handlers call it too. Every call
        /// builds a new chart from the current property values, series styling and data.
        /// </summary>
        public void DrawChart()
        {
            // A new chart object on each call, so no settings carry over from an earlier draw
            // apart from whatever the shared canvases still hold.
            var chart = new BarChart3D();
            chart.ChartCanvas = chartCanvas;
            chart.TextCanvas = textCanvas;
            chart.Chart3DCanvas = chart3DCanvas;

            // Set on the canvases themselves before the chart draws.
            chart.TextCanvas.Background = this.TextBackground;
            chart.ChartCanvas.Background = this.ChartBackground;

            #region 2D stuff
            chart.ChartBorder = this.ChartBorder;
            chart.TickmarkBrush = this.TickmarkBrush;
            chart.GridlineBrush = this.GridlineBrush;
            chart.GridlinesOnTop = this.GridlinesOnTop;


            chart.ShowGridlinesX = this.ShowGridlinesX;
            chart.ShowGridlinesY = this.ShowGridlinesY;
            chart.ShowTickMarksX = this.ShowTickMarksX;
            chart.ShowTickMarksY = this.ShowTickMarksY;
            chart.ShowLabelsY = this.ShowLabelsY;
            chart.ShowLabelsX = this.ShowLabelsX;
            chart.ShowVerticalLabelsX = this.ShowVerticalLabelsX;
            chart.TickMarkLocationX = this.TickMarkLocationX;
            chart.TickMarkLocationY = this.TickMarkLocationY;
            chart.FirstXLabel = this.FirstXLabel;


            chart.DisplayFormatX = this.DisplayFormatX;
            chart.DisplayFormatY = this.DisplayFormatY;
            chart.MinX = this.MinX;
            chart.MaxX = this.MaxX;
            chart.MinY = this.MinY;
            chart.MaxY = this.MaxY;
            chart.MinorTickX = this.MinorTickX;
            chart.MajorTickX = this.MajorTickX;
            chart.MinorTickY = this.MinorTickY;
            chart.MajorTickY = this.MajorTickY;
            chart.HideFirstTickX = this.HideFirstTickX;
            chart.HideFirstTickY = this.HideFirstTickY;
            chart.BarSizeRatio = this.BarSizeRatio;
            chart.TextStyle = this.TextStyle;
            chart.TextBrush = this.TextBrush;
            chart.AutoScale = this.AutoScale;
            chart.NumScaleTicks = this.NumScaleTicks;
            chart.UseMinMaxForAutoScale = this.UseMinMaxForAutoScale;
            #endregion

            #region 3D stuff
            chart.Angle3D = this.Angle3D;
            chart.FloorDepth = this.FloorDepth;
            // Derived from the angle, not read from a property: floor height = |sin(Angle3D in
            // radians)| × FloorDepth. With the defaults, sin(20°) ≈ 0.342, and 0.342 × 40 ≈ 13.7.
            // The absolute value keeps the height positive when the angle is negative.
            chart.FloorHeight = Math.Abs(Math.Sin(chart.Angle3D * Math.PI / 180)) * chart.FloorDepth;
            chart.BarDepthRatio = this.BarDepthRatio;

            chart.FloorBrush = this.FloorBrush;
            chart.FloorBorder = this.FloorBorder;
            chart.SideWallBrush = this.SideWallBrush;
            #endregion


            chart.BarType = this.BarType;


            // Series styling and data have to be loaded into the new chart before its DrawChart
            // runs.
            LoadSeries(chart);
            LoadData(chart);
            chart.DrawChart();
        }

        /// <summary>
        /// Copies each stored series into a new DataSeries sized to its length. The chart gets its
        /// own lists, while the point objects themselves are added as they are.
        /// </summary>
        private void LoadData(BarChart3D chart)
        {
            for (int s = 0; s < ChartSeriesData.Count; s++)
            {
                int len = ChartSeriesData[s].Count;
                // The chart is new, so its SeriesData list starts empty here, and the series added
                // on this pass lands at index s, where the inner loop reads it.
                chart.SeriesData.Add(new DataSeries(len));
                for (int i = 0; i < len; i++)
                {
                    chart.SeriesData[s].Add(ChartSeriesData[s][i]);
                }
            }
        }

        /// <summary>
        /// Adds every configured BarChartSeries3D to the chart in order, as references and not
        /// copies. A subclass can override this to supply different series styling.
        /// </summary>
        protected virtual void LoadSeries(BarChart3D chart)
        {
            ChartSeriesConfig.ForEach(series => chart.SeriesConfig.Add(series));
        }

        #endregion


        #region Event Handling

        /// <summary>
        /// Skipped in the designer so that a design surface does not draw the chart. At runtime
        /// each size change rebuilds the whole chart.
        /// </summary>
        void BarChart3DControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            DrawChart();
        }

        /// <summary>
        /// Same design-mode check as the size handler. At runtime it draws once when the control
        /// loads, using whatever series and data are present at that time.
        /// </summary>
        void BarChart3DControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            DrawChart();
        }

        #endregion
    }
}
