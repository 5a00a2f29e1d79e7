/*
 * Hosts a bar chart in a WPF user control. Dependency properties hold the chart's look, scale and
 * tick settings, and two lists hold the series configuration and the series values. Each redraw
 * builds a new BarChart2D, copies the property values and both lists into it, and has it paint
 * onto the control's chartCanvas and textCanvas. Redraws happen when the control loads, whenever
 * its size changes, and after ProvideChartData replaces the stored values. ProvideChartData
 * overwrites existing ChartSeriesData entries rather than adding new ones, so callers must create
 * those entries first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Zalvodor.Charts
{
  /// <summary>
  /// Interaction logic for BarChart2DControl.xaml
  /// </summary>
  public partial class BarChart2DControl : UserControl
  {
    /// <summary>
    /// The registered properties only store settings. They are read when DrawChart runs, and none
    /// of these registrations has a change callback, so setting one does not repaint the chart
    /// until the next load, resize or data update.
    /// </summary>
    public static readonly DependencyProperty ShowVerticalLabelsXProperty =
        DependencyProperty.Register("ShowVerticalLabelsX", typeof(bool), typeof(BarChart2DControl),
        new UIPropertyMetadata(false));

    /// <summary>
    /// AutoScale and UseMinMaxForAutoScale are passed to BarChart2D unchanged, and that class
    /// decides how they affect the axis ranges.
    /// </summary>
    public static readonly DependencyProperty AutoScaleProperty =
                    DependencyProperty.Register("AutoScale", typeof(bool), typeof(BarChart2DControl),
                      new UIPropertyMetadata(false));

    public static readonly DependencyProperty UseMinMaxForAutoScaleProperty =
                        DependencyProperty.Register("UseMinMaxForAutoScale", typeof(bool), typeof(BarChart2DControl),
                          new PropertyMetadata(false)); //defaults to off - old fashion behavior

    /// <summary>
    /// TextStyle, TickmarkBrush, TextBrush and FirstXLabel default to null and reach BarChart2D as
    /// null unless set; what null means there is decided by that class.
    /// </summary>
    public static readonly DependencyProperty TextStyleProperty =
                      DependencyProperty.Register("TextStyle", typeof(Style), typeof(BarChart2DControl),
                        new UIPropertyMetadata(null));

    public static readonly DependencyProperty BarSizeRatioProperty =
                      DependencyProperty.Register("BarSizeRatio", typeof(double), typeof(BarChart2DControl),
                        new UIPropertyMetadata(0.6));

    public static readonly DependencyProperty BarBrushProperty =
                        DependencyProperty.Register("BarBrush", typeof(Brush), typeof(BarChart2DControl),
                          new UIPropertyMetadata(Brushes.SteelBlue));

    public static readonly DependencyProperty ShowLabelsXProperty =
                        DependencyProperty.Register("ShowLabelsX", typeof(bool), typeof(BarChart2DControl),
                          new UIPropertyMetadata(true));

    public static readonly DependencyProperty ShowLabelsYProperty =
                      DependencyProperty.Register("ShowLabelsY", typeof(bool), typeof(BarChart2DControl),
                        new UIPropertyMetadata(true));

    public static readonly DependencyProperty BarTypeProperty =
                      DependencyProperty.Register("BarType", typeof(BarChartType), typeof(BarChart2DControl),
                        new UIPropertyMetadata(BarChartType.Vertical));

    public static readonly DependencyProperty ChartBorderProperty =
                      DependencyProperty.Register("ChartBorder", typeof(Brush), typeof(BarChart2DControl),
                        new UIPropertyMetadata(Brushes.LightGray));

    public static readonly DependencyProperty ChartBackgroundProperty =
                      DependencyProperty.Register("ChartBackground", typeof(Brush), typeof(BarChart2DControl),
                        new UIPropertyMetadata(Brushes.White));

    public static readonly DependencyProperty TextBackgroundProperty =
                      DependencyProperty.Register("TextBackground", typeof(Brush), typeof(BarChart2DControl),
                        new UIPropertyMetadata(Brushes.WhiteSmoke));

    public static readonly DependencyProperty GridlineBrushProperty =
                    DependencyProperty.Register("GridlineBrush", typeof(Brush), typeof(BarChart2DControl),
                      new UIPropertyMetadata(Brushes.LightGray));

    public static readonly DependencyProperty TickmarkBrushProperty =
                     DependencyProperty.Register("TickmarkBrush", typeof(Brush), typeof(BarChart2DControl),
                       new UIPropertyMetadata(null));

    public static readonly DependencyProperty TextBrushProperty =
                    DependencyProperty.Register("TextBrush", typeof(Brush), typeof(BarChart2DControl),
                      new UIPropertyMetadata(null));

    public static readonly DependencyProperty GridlinesOnTopProperty =
                    DependencyProperty.Register("GridlinesOnTop", typeof(Boolean), typeof(BarChart2DControl),
                      new UIPropertyMetadata(false));

    public static readonly DependencyProperty ShowGridlinesXProperty =
                      DependencyProperty.Register("ShowGridlinesX", typeof(bool), typeof(BarChart2DControl),
                        new UIPropertyMetadata(true));

    public static readonly DependencyProperty ShowGridlinesYProperty =
                    DependencyProperty.Register("ShowGridlinesY", typeof(bool), typeof(BarChart2DControl),
                      new UIPropertyMetadata(true));

    public static readonly DependencyProperty ShowTickMarksXProperty =
            DependencyProperty.Register("ShowTickMarksX", typeof(bool), typeof(BarChart2DControl),
            new UIPropertyMetadata(true));

    public static readonly DependencyProperty ShowTickMarksYProperty =
            DependencyProperty.Register("ShowTickMarksY", typeof(bool), typeof(BarChart2DControl),
            new UIPropertyMetadata(true));

    /// <summary>
    /// By default, X tick marks go at the bottom and Y tick marks at the left.
    /// </summary>
    public static readonly DependencyProperty TickMarkLocationXProperty =
            DependencyProperty.Register("TickMarkLocationX", typeof(TickMarkLocationX), typeof(BarChart2DControl),
            new UIPropertyMetadata(TickMarkLocationX.Bottom));

    public static readonly DependencyProperty TickMarkLocationYProperty =
            DependencyProperty.Register("TickMarkLocationY", typeof(TickMarkLocationY), typeof(BarChart2DControl),
            new UIPropertyMetadata(TickMarkLocationY.Left));

    public static readonly DependencyProperty FirstXLabelProperty =
                DependencyProperty.Register("FirstXLabel", typeof(string), typeof(BarChart2DControl),
                  new UIPropertyMetadata(null));

    /// <summary>
    /// These are composite format strings applied to axis values. "{0:n0}" formats a number with
    /// group separators and no decimals, so 1234.5 shows as "1,235" under an English culture.
    /// </summary>
    public static readonly DependencyProperty DisplayFormatXProperty =
              DependencyProperty.Register("DisplayFormatX", typeof(string), typeof(BarChart2DControl),
                new UIPropertyMetadata("{0:n0}"));

    public static readonly DependencyProperty DisplayFormatYProperty =
          DependencyProperty.Register("DisplayFormatY", typeof(string), typeof(BarChart2DControl),
            new UIPropertyMetadata("{0:n0}"));

    /// <summary>
    /// With the defaults, MaxX and MaxY are 10, minor ticks fall every 1 and major ticks every 2.
    /// That gives ten minor steps and five major steps on each axis.
    /// </summary>
    public static readonly DependencyProperty MaxXProperty =
                  DependencyProperty.Register("MaxX", typeof(double), typeof(BarChart2DControl),
                    new UIPropertyMetadata(10.0));

    public static readonly DependencyProperty MaxYProperty =
                DependencyProperty.Register("MaxY", typeof(double), typeof(BarChart2DControl),
                  new UIPropertyMetadata(10.0));

    public static readonly DependencyProperty MinorTickXProperty =
            DependencyProperty.Register("MinorTickX", typeof(double), typeof(BarChart2DControl),
              new UIPropertyMetadata(1.0));

    public static readonly DependencyProperty MinorTickYProperty =
              DependencyProperty.Register("MinorTickY", typeof(double), typeof(BarChart2DControl),
                new UIPropertyMetadata(1.0));

    public static readonly DependencyProperty MajorTickXProperty =
                DependencyProperty.Register("MajorTickX", typeof(double), typeof(BarChart2DControl),
                  new UIPropertyMetadata(2.0));

    public static readonly DependencyProperty MajorTickYProperty =
                DependencyProperty.Register("MajorTickY", typeof(double), typeof(BarChart2DControl),
                  new UIPropertyMetadata(2.0));

    public static readonly DependencyProperty HideFirstTickXProperty =
              DependencyProperty.Register("HideFirstTickX", typeof(bool), typeof(BarChart2DControl), new UIPropertyMetadata(false));

    public static readonly DependencyProperty HideFirstTickYProperty =
              DependencyProperty.Register("HideFirstTickY", typeof(bool), typeof(BarChart2DControl), new UIPropertyMetadata(false));

    /// <summary>
    /// The CLR wrappers below only forward to GetValue and SetValue. WPF bindings, styles and XAML
    /// set dependency properties without calling these accessors, so logic added to a setter would
    /// be skipped in those cases.
    /// </summary>
    public bool ShowVerticalLabelsX
    {
      get
      {
        return (bool)GetValue(ShowVerticalLabelsXProperty);
      }
      set
      {
        SetValue(ShowVerticalLabelsXProperty, value);
      }
    }

    public bool AutoScale
    {
      get
      {
        return (bool)GetValue(AutoScaleProperty);
      }
      set
      {
        SetValue(AutoScaleProperty, value);
      }
    }

    public bool UseMinMaxForAutoScale
    {
      get
      {
        return (bool)GetValue(UseMinMaxForAutoScaleProperty);
      }
      set
      {
        SetValue(UseMinMaxForAutoScaleProperty, value);
      }
    }

    public Style TextStyle
    {
      get
      {
        return (Style)GetValue(TextStyleProperty);
      }
      set
      {
        SetValue(TextStyleProperty, value);
      }
    }


    public Brush BarBrush
    {
      get
      {
        return (Brush)GetValue(BarBrushProperty);
      }
      set
      {
        SetValue(BarBrushProperty, value);
      }
    }

    public bool ShowLabelsX
    {
      get
      {
        return (bool)GetValue(ShowLabelsXProperty);
      }
      set
      {
        SetValue(ShowLabelsXProperty, value);
      }
    }

    public bool ShowLabelsY
    {
      get
      {
        return (bool)GetValue(ShowLabelsYProperty);
      }
      set
      {
        SetValue(ShowLabelsYProperty, value);
      }
    }

    public BarChartType BarType
    {
      get
      {
        return (BarChartType)GetValue(BarTypeProperty);
      }
      set
      {
        SetValue(BarTypeProperty, value);
      }
    }

    public Brush ChartBorder
    {
      get
      {
        return (Brush)GetValue(ChartBorderProperty);
      }
      set
      {
        SetValue(ChartBorderProperty, value);
      }
    }

    public Brush ChartBackground
    {
      get
      {
        return (Brush)GetValue(ChartBackgroundProperty);
      }
      set
      {
        SetValue(ChartBackgroundProperty, value);
      }
    }

    public Brush TextBackground
    {
      get
      {
        return (Brush)GetValue(TextBackgroundProperty);
      }
      set
      {
        SetValue(TextBackgroundProperty, value);
      }
    }

    public Brush GridlineBrush
    {
      get
      {
        return (Brush)GetValue(GridlineBrushProperty);
      }
      set
      {
        SetValue(GridlineBrushProperty, value);
      }
    }

    public Brush TickmarkBrush
    {
      get
      {
        return (Brush)GetValue(TickmarkBrushProperty);
      }
      set
      {
        SetValue(TickmarkBrushProperty, value);
      }
    }

    public Brush TextBrush
    {
      get
      {
        return (Brush)GetValue(TextBrushProperty);
      }
      set
      {
        SetValue(TextBrushProperty, value);
      }
    }

    public Boolean GridlinesOnTop
    {
      get
      {
        return (Boolean)GetValue(GridlinesOnTopProperty);
      }
      set
      {
        SetValue(GridlinesOnTopProperty, value);
      }
    }

    public bool ShowGridlinesX
    {
      get
      {
        return (bool)GetValue(ShowGridlinesXProperty);
      }
      set
      {
        SetValue(ShowGridlinesXProperty, value);
      }
    }

    public bool ShowGridlinesY
    {
      get
      {
        return (bool)GetValue(ShowGridlinesYProperty);
      }
      set
      {
        SetValue(ShowGridlinesYProperty, value);
      }
    }

    public bool ShowTickMarksX
    {
      get
      {
        return (bool)GetValue(ShowTickMarksXProperty);
      }
      set
      {
        SetValue(ShowTickMarksXProperty, value);
      }
    }

    public bool ShowTickMarksY
    {
      get
      {
        return (bool)GetValue(ShowTickMarksYProperty);
      }
      set
      {
        SetValue(ShowTickMarksYProperty, value);
      }
    }



    public TickMarkLocationX TickMarkLocationX
    {
      get
      {
        return (TickMarkLocationX)GetValue(TickMarkLocationXProperty);
      }
      set
      {
        SetValue(TickMarkLocationXProperty, value);
      }
    }

    public TickMarkLocationY TickMarkLocationY
    {
      get
      {
        return (TickMarkLocationY)GetValue(TickMarkLocationYProperty);
      }
      set
      {
        SetValue(TickMarkLocationYProperty, value);
      }
    }

    public string FirstXLabel
    {
      get
      {
        return (string)GetValue(FirstXLabelProperty);
      }
      set
      {
        SetValue(FirstXLabelProperty, value);
      }
    }

    public string DisplayFormatX
    {
      get
      {
        return (string)GetValue(DisplayFormatXProperty);
      }
      set
      {
        SetValue(DisplayFormatXProperty, value);
      }
    }

    public string DisplayFormatY
    {
      get
      {
        return (string)GetValue(DisplayFormatYProperty);
      }
      set
      {
        SetValue(DisplayFormatYProperty, value);
      }
    }

    public double MaxX
    {
      get
      {
        return (double)GetValue(MaxXProperty);
      }
      set
      {
        SetValue(MaxXProperty, value);
      }
    }

    public double MaxY
    {
      get
      {
        return (double)GetValue(MaxYProperty);
      }
      set
      {
        SetValue(MaxYProperty, value);
      }
    }

    public double MinorTickX
    {
      get
      {
        return (double)GetValue(MinorTickXProperty);
      }
      set
      {
        SetValue(MinorTickXProperty, value);
      }
    }

    public double MinorTickY
    {
      get
      {
        return (double)GetValue(MinorTickYProperty);
      }
      set
      {
        SetValue(MinorTickYProperty, value);
      }
    }

    public double MajorTickX
    {
      get
      {
        return (double)GetValue(MajorTickXProperty);
      }
      set
      {
        SetValue(MajorTickXProperty, value);
      }
    }

    public double MajorTickY
    {
      get
      {
        return (double)GetValue(MajorTickYProperty);
      }
      set
      {
        SetValue(MajorTickYProperty, value);
      }
    }

    public bool HideFirstTickX
    {
      get
      {
        return (bool)GetValue(HideFirstTickXProperty);
      }
      set
      {
        SetValue(HideFirstTickXProperty, value);
      }
    }

    public bool HideFirstTickY
    {
      get
      {
        return (bool)GetValue(HideFirstTickYProperty);
      }
      set
      {
        SetValue(HideFirstTickYProperty, value);
      }
    }

    /// <summary>
    /// Holds the settings for each series in order. Its count limits how many incoming series
    /// ProvideChartData accepts. The setter is private, but callers fill the list itself.
    /// </summary>
    public List<BarChartSeries2D> ChartSeriesConfig { get; private set; }
    /// <summary>
    /// Holds the stored values for each series, which are copied into every new chart. Callers must
    /// add the entries before ProvideChartData can fill them.
    /// </summary>
    public List<DataSeries> ChartSeriesData { get; private set; }

    public BarChart2DControl()
    {
      InitializeComponent();
      // Both lists start empty; 5 is only the initial capacity, not a count of entries.
      ChartSeriesConfig = new List<BarChartSeries2D>(5);
      ChartSeriesData = new List<DataSeries>(5);

      // Loaded gives the first paint once the control is in the tree. SizeChanged rebuilds the
      // chart at each new size.
      Loaded += BarChart2DControl_Loaded;
      SizeChanged += BarChart2DControl_SizeChanged;
    }

    /// <summary>
    /// Set while ProvideChartData is copying and drawing. A second call that arrives meanwhile
    /// returns at once, and its data is dropped rather than queued.
    /// </summary>
    private bool _isDrawingChart = false;
    private readonly object _drawingLockObj = new object();
    public void ProvideChartData(List<DataSeries> data)
    {
      // Only the check and the set run under the lock. This stops two threads from both seeing
      // false and both going ahead.
      lock (_drawingLockObj)
      {
        if (_isDrawingChart)
        {
          return;
        }
        _isDrawingChart = true;
      }

      try
      {
        // Takes the smaller of the two counts. For example, with 3 incoming series and 2
        // configured series, count is 2 and the third incoming series is ignored. ChartSeriesData
        // entries at or beyond count keep their earlier values.
        int count = data.Count <= ChartSeriesConfig.Count ? data.Count : ChartSeriesConfig.Count;
        for (int i = 0; i < count; i++)
        {
          // ChartSeriesData[i] requires at least count entries to exist already. If there are
          // fewer, List throws ArgumentOutOfRangeException, which propagates, and the finally
          // block still clears the flag.
          ChartSeriesData[i].Clear();
          // Values are copied one by one into the stored DataSeries. The control keeps its own
          // series objects, not the caller's.
          for (int j = 0; j < data[i].Count; j++)
          {
            ChartSeriesData[i].Add(data[i][j]);
          }
        }

        // The flag only guards this method. Loaded and SizeChanged call DrawChart directly without
        // checking it.
        DrawChart();
      }
      finally
      {
        // The flag is reset outside the lock, and also after an exception, so a failed update does
        // not block later calls.
        _isDrawingChart = false;
      }
    }

    /// <summary>
    /// Creates a new BarChart2D on every call, and no chart object is kept between calls. Each
    /// redraw therefore reflects the current property values and list contents.
    /// </summary>
    public void DrawChart()
    {
      BarChart2D chart = new BarChart2D();
      chart.ChartCanvas = this.chartCanvas;
      chart.TextCanvas = this.textCanvas;
      // The backgrounds are assigned directly on the control's own canvases through the references
      // just set. The other values are stored on the chart for it to use while drawing.
      chart.TextCanvas.Background = this.TextBackground;
      chart.ChartCanvas.Background = this.ChartBackground;
      chart.ChartBorder = this.ChartBorder;
      chart.TickmarkBrush = this.TickmarkBrush;
      chart.GridlineBrush = this.GridlineBrush;
      chart.TextBrush = this.TextBrush;
      chart.GridlinesOnTop = this.GridlinesOnTop;
      chart.ShowGridlinesX = this.ShowGridlinesX;
      chart.ShowGridlinesY = this.ShowGridlinesY;
      chart.ShowTickMarksX = this.ShowTickMarksX;
      chart.ShowTickMarksY = this.ShowTickMarksY;
      chart.ShowLabelsX = this.ShowLabelsX;
      chart.ShowLabelsY = this.ShowLabelsY;
      chart.ShowVerticalLabelsX = this.ShowVerticalLabelsX;
      chart.TickMarkLocationX = this.TickMarkLocationX;
      chart.TickMarkLocationY = this.TickMarkLocationY;
      chart.FirstXLabel = this.FirstXLabel;
      chart.DisplayFormatX = this.DisplayFormatX;
      chart.DisplayFormatY = this.DisplayFormatY;
      chart.TextStyle = this.TextStyle;
      chart.MaxX = this.MaxX;
      chart.MaxY = this.MaxY;
      chart.MinorTickX = this.MinorTickX;
      chart.MajorTickX = this.MajorTickX;
      chart.MinorTickY = this.MinorTickY;
      chart.MajorTickY = this.MajorTickY;
      chart.HideFirstTickX = this.HideFirstTickX;
      chart.HideFirstTickY = this.HideFirstTickY;
      chart.BarType = this.BarType;
      chart.AutoScale = this.AutoScale;
      chart.UseMinMaxForAutoScale = this.UseMinMaxForAutoScale;

      // Both lists are added in index order, so configuration entry i is paired with data entry i.
      // Configuration is loaded before data.
      LoadSeries(chart);
      LoadData(chart);
      
      // Painting uses the canvases and settings assigned above, so this call must come last.
      chart.DrawChart();
    }

    /// <summary>
    /// Copies every stored series into the chart. For each entry it adds a DataSeries created with
    /// that entry's count, then fills it value by value, so the chart never holds the control's own
    /// DataSeries objects.
    /// </summary>
    private void LoadData(BarChart2D chart)
    {
      for (int index = 0; index < ChartSeriesData.Count; index++)
      {
        int dataCount = ChartSeriesData[index].Count;
        chart.SeriesData.Add(new DataSeries(dataCount));

        for (int i = 0; i < dataCount; i++)
        {
          // chart.SeriesData[index] refers to the entry just added only if the new chart's
          // SeriesData started empty.
          chart.SeriesData[index].Add(ChartSeriesData[index][i]);
        }
      }
    }

    /// <summary>
    /// Adds each configuration entry to the chart in list order. An empty ChartSeriesConfig leaves
    /// the chart with no series configuration.
    /// </summary>
    private void LoadSeries(BarChart2D chart)
    {
      ChartSeriesConfig.ForEach(
        delegate(BarChartSeries2D series)
        {
          chart.SeriesConfig.Add(series);
        }
        );
    }

    /// <summary>
    /// Paints the chart for the first time using whatever properties and series are set at load.
    /// </summary>
    private void BarChart2DControl_Loaded(object sender, RoutedEventArgs e)
    {
      DrawChart();
    }

    /// <summary>
    /// Repaints from scratch for the new size. This runs even while ProvideChartData is drawing,
    /// because this path ignores the drawing flag.
    /// </summary>
    private void BarChart2DControl_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      DrawChart();
    }
  }
}
