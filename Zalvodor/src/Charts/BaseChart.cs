/*
 * Draws the frame of a chart onto two canvases: axes, tick marks, tick labels, gridlines and a
 * border go on the text canvas, and series shapes go on the chart canvas. DrawChart is the only
 * entry point and runs a fixed sequence. It validates and corrects the ranges, measures the data
 * and every label, optionally rescales one axis, sizes the chart canvas to leave room for the
 * labels, draws the frame, and then hands off to the derived class's DrawSeries. Every later step
 * reads the Min/Max, tick-step and ChartWidth/ChartHeight properties that earlier steps rewrite,
 * so the steps only work in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Zalvodor.Core;

namespace Zalvodor.Charts
{
    public abstract class BaseChart
    {
        /// <summary>
        /// Lower bound on tick density. A minor tick step no larger than the axis range divided by
        /// this value is replaced by a tenth of the range.
        /// </summary>
        private const int MAX_NUM_TICK_STEPS = 100;
        #region Fields
        /// <summary>
        /// Widest measured tick-label sizes across all data points for each axis.
        /// MeasureScaleValues writes them and SizeChartCanvas reads them, so they hold the values
        /// from the most recent DrawChart.
        /// </summary>
        private Size            _maxLabelSizeX;
        private Size            _maxLabelSizeY;
        #endregion

        #region properties
        /// <summary>
        /// Commonly applied style for all text (tick labels, axis label, heading, etc.
        /// Useful when not all styles are identical.
        /// </summary>
        public Style TextStyle { get; set; }
        /// <summary>
        /// Will be stacked is true, else charts will be overlaid
        /// </summary>
        public bool IsStacked { get; set; }
        /// <summary>
        /// Auto calc the axis start/end values based on values in Series.
        /// Also calc the tick steps in the Major and Minor ticks variables.
        /// </summary>
        public bool AutoScale { get; set; }
        /// <summary>
        /// The min and max values used by the chart will not be more than 
        /// the initial min and max values assigned to them - up to the range
        /// calculated for the data
        /// </summary>
        public bool UseMinMaxForAutoScale { get; set; }

        /// <summary>
        /// Target number of tick steps for auto scaling. It divides the computed range to get the
        /// raw step, and a value of 2 keeps that raw step without rounding.
        /// </summary>
        public int NumScaleTicks { get; set; }

        /// <summary>
        /// Chooses which axis carries the values and which carries the data-point labels.
        /// Horizontal puts the values on X and the labels on Y; any other value puts the labels on
        /// X and the values on Y. It also decides which axis auto scaling rewrites and which chart
        /// dimension is shortened by one slot.
        /// </summary>
        public BarChartType BarType { get; set; }
        /// <summary>
        /// Main canvas for the text, ticks and gridlines will be drawn to it
        /// </summary>
        public Canvas TextCanvas { get; set; }
        /// <summary>
        /// Main Canvas to draw the chart on
        /// </summary>
        public Canvas ChartCanvas { get; set; }
        /// <summary>
        /// Width of the chart drawing
        /// </summary>
        public double ChartWidth { get; set; }
        /// <summary>
        /// Height of the chart drawing
        /// </summary>
        public double ChartHeight { get; set; }
        /// <summary>
        /// Minimum for the values on the X axis
        /// </summary>
        public double MinX { get; set; }
        /// <summary>
        /// Maximum for the the values on the X axis
        /// </summary>
        public double MaxX { get; set; }
        /// <summary>
        /// Minimum for values on the Y axis
        /// </summary>
        public double MinY { get; set; }
        /// <summary>
        /// Maximum for values on the Y axis
        /// </summary>
        public double MaxY { get; set; }
        /// <summary>
        /// Brush to apply grid lines
        /// </summary>
        public Brush GridlineBrush { get; set; }
        /// <summary>
        /// Brush to apply tick marks
        /// </summary>
        public Brush TickmarkBrush { get; set; }
        /// <summary>
        /// Brush to draw the chart border
        /// </summary>
        public Brush ChartBorder { get; set; }
        /// <summary>
        /// Brush to apply labels.
        /// </summary>
        public Brush TextBrush { get; set; }
        /// <summary>
        /// Param for x value string format (like "{0:n0}")
        /// </summary>
        public string DisplayFormatX { get; set; }
        /// <summary>
        /// Param for y value string format (like "{0:n0}")
        /// </summary>
        public string DisplayFormatY { get; set; }
        /// <summary>
        /// If non-empty this string will be used for the first value
        /// in the X-axis label, replacing the MinX value.
        /// </summary>
        public string FirstXLabel { get; set; }
        /// <summary>
        /// To be used by derived class to store extra series config info
        /// </summary>
        public List<IChartSeries> SeriesConfig { get; private set; }
        /// <summary>
        /// Data for each series
        /// </summary>
        public List<DataSeries> SeriesData { get; private set; }
        /// <summary>
        /// If true gridlines will be drawn again after the series are drawn so
        /// the gridlines appear on top of the chart
        /// </summary>
        public bool GridlinesOnTop { get; set; }
        /// <summary>
        /// Set to top or bottom for placement on horizontal scaling 
        /// </summary>
        public TickMarkLocationX TickMarkLocationX { get; set; }
        /// <summary>
        /// Set to left or right for placement on vertical scaling
        /// </summary>
        public TickMarkLocationY TickMarkLocationY { get; set; }
        public bool ShowTickMarksX { get; set; }
        public bool ShowTickMarksY { get; set; }
        public bool ShowGridlinesX { get; set; }
        public bool ShowGridlinesY { get; set; }
        public bool ShowLabelsX { get; set; }
        public bool ShowLabelsY { get; set; }
        /// <summary>
        /// Shows labels read up and down, not left to right
        /// </summary>
        public bool ShowVerticalLabelsX { get; set; }

        /// <summary>
        /// The offset between each labelled tick on the X axis
        /// </summary>
        public double MajorTickX { get; set; }
        /// <summary>
        /// The offset between each labelled tick on the Y axis
        /// </summary>
        public double MajorTickY { get; set; }
        /// <summary>
        /// The offset between each tick on the X axis
        /// </summary>
        public double MinorTickX { get; set; }
        /// <summary>
        /// The offset between each tick on the Y axis
        /// </summary>
        public double MinorTickY { get; set; }

        /// <summary>
        /// When true the tick mark and labels for the first value will no be shown.
        /// </summary>
        public bool HideFirstTickX { get; set; }
        /// <summary>
        /// When true the tick mark and labels for the first value will no be shown.
        /// </summary>
        public bool HideFirstTickY { get; set; }
        #endregion

        #region constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public BaseChart()
        {
            // The minor and major tick steps start at 0. With the default range 0..1,
            // CheckCorrectSettings turns them into 0.1 and 0.2 before anything is drawn.
            this.ChartWidth = 0;
            this.ChartHeight = 0;

            this.MinX = 0;
            this.MaxX = 1;
            this.MinY = 0;
            this.MaxY = 1;

            this.ShowGridlinesX = true;
            this.ShowGridlinesY = true;

            this.ShowTickMarksX = true;
            this.ShowTickMarksY = true;

            this.TickMarkLocationX = TickMarkLocationX.Bottom;
            this.TickMarkLocationY = TickMarkLocationY.Left;

            this.GridlineBrush = Brushes.LightGray;
            this.ChartBorder = Brushes.DarkSlateBlue;

            this.ShowLabelsX = true;
            this.ShowLabelsY = true;

            this.BarType = BarChartType.None;

            // Both properties are still unset at this point, so text falls back to a black brush.
            if (this.TextBrush == null && this.TextStyle == null)
            {
                this.TextBrush = Brushes.Black;
            }

            this.SeriesConfig = new List<IChartSeries>();
            this.SeriesData = new List<DataSeries>();
        }
        #endregion

        public abstract void DrawSeries();

        /// <summary>
        /// Nothing is drawn until the text canvas has been laid out. Every call rebuilds the chart
        /// from scratch using the current property values.
        /// </summary>
        public void DrawChart()
        {
            if (!this.ValidateSettings())
            {
                return;
            }

            this.LogChartDebugInfo();

            // Clearing happens before Init and measuring, so a redraw never stacks on top of old
            // shapes.
            this.ClearChart();

            this.Init();

            double min, max;

            // This pass yields the data range for auto scaling and also records the widest labels
            // that SizeChartCanvas will need.
            this.MeasureScaleValues(this.SeriesData, out min, out max);
            this.CalcAutoScale(min, max);
            // Sizing has to follow auto scaling, because the label for the new MaxX or MaxY is
            // measured here and the tick counts feed the bar-chart shortening. It also has to
            // precede drawing, because the border, gridlines and ticks all read the canvas size
            // and ChartWidth/ChartHeight.
            this.SizeChartCanvas();
            // Run again because auto scaling or the UseMinMaxForAutoScale clamp can leave an empty
            // range or a tick step that is too fine.
            this.CheckCorrectSettings();
            this.DrawBorder();
            this.DrawGridlines();
            this.DrawTickMarks();

            this.DrawSeries();
            
            // A second gridline pass adds new lines after the series shapes, so they render above
            // the series on the chart canvas.
            if (this.GridlinesOnTop)
            {
                this.DrawGridlines();
            }
        }
        /// <summary>
        /// Writes the scaling inputs, plus the first and last labels and values of the first
        /// series, to the debug log before any value is corrected.
        /// </summary>
        private void LogChartDebugInfo()
        {
            LogHelper.Log(LogLevel.Debug, String.Format("Chart Settings: Auto Scale: {0} Bar Chart: {1}", this.AutoScale, this.BarType));

            LogHelper.Log(LogLevel.Debug, String.Format("Chart Settings: MinX: {0} MaxX: {1} MinorTickX: {2} MajorTickX: {3}", 
                this.MinX, this.MaxX, this.MinorTickX, this.MajorTickX));
            LogHelper.Log(LogLevel.Debug, String.Format("Chart Settings: MinY: {0} MaxY: {1} MinorTickY: {2} MajorTickY: {3}", 
                this.MinY, this.MaxY, this.MinorTickY, this.MajorTickY));

            if (this.SeriesData.Count > 0 && this.SeriesData[0].Count > 0)
            {
                DataPoint p1 = this.SeriesData[0][0];
                DataPoint p2 = this.SeriesData[0][this.SeriesData[0].Count - 1];
                LogHelper.Log(LogLevel.Debug, String.Format("First/Last data points for series 1: {0}={1} {2}={3}", 
                    p1.Label, p1.Value, p2.Label, p2.Value));
            }
        }
        /// <summary>
        /// Validate the chart settings and where necessary adjust the data to represent a correct chart
        /// The order in which the settings are cheanged is important
        /// </summary>
        protected virtual bool ValidateSettings()
        {
            // The sizes are truncated to int, so a text canvas under one pixel in either dimension
            // counts as not laid out and drawing is skipped. TextCanvas must be set before
            // DrawChart is called.
            if ((int)this.TextCanvas.ActualWidth == 0 || (int)this.TextCanvas.ActualHeight == 0)
            {
                return false;
            }

            this.CheckCorrectSettings();
            return true;
        }
        /// <summary>
        /// Forces a usable axis: an empty or inverted range is widened to 10 units above its
        /// minimum, and a step that is too fine is reset to a tenth of the range. For example, MinX
        /// 0, MaxX 50 and MinorTickX 0.2 fall under the 0.5 threshold, so MinorTickX becomes 5;
        /// MajorTickX 3 is then below 5 and becomes 10.
        /// </summary>
        private void CheckCorrectSettings()
        {
            if (this.MaxX <= this.MinX)
            {
                this.MaxX = this.MinX + 10;
            }
            
            // A zero or negative step also fails this test, so the tick loops always advance.
            if (this.MinorTickX <= (this.MaxX - this.MinX) / MAX_NUM_TICK_STEPS)
            {
                this.MinorTickX = (this.MaxX - this.MinX) / 10;
            }

            // The major step is only raised, never lowered, so an existing major step that is at
            // least the minor step is kept even when it is not a multiple of it.
            if (this.MajorTickX < this.MinorTickX)
            {
                this.MajorTickX = this.MinorTickX * 2;
            }

            if (this.MaxY <= this.MinY)
            {
                this.MaxY = this.MinY + 10;
            }

            if (this.MinorTickY <= (this.MaxY - this.MinY) / MAX_NUM_TICK_STEPS)
            {
                this.MinorTickY = (this.MaxY - this.MinY) / 10;
            }

            if (this.MajorTickY < this.MinorTickY)
            {
                this.MajorTickY = this.MinorTickY * 2;
            }
        }

        /// <summary>
        /// Hook that derived charts can override. It runs after the canvases are cleared and before
        /// the data is measured.
        /// </summary>
        protected virtual void Init()
        {
        }

        /// <summary>
        /// Only one axis is rescaled. Horizontal bars rescale X; every other bar type rescales Y.
        /// The current maximum of that axis is passed as the fallback when there is no usable data.
        /// The minor and major steps are both set to the same computed step, so every tick gets a
        /// label.
        /// </summary>
        private void CalcAutoScale(double minVal, double maxVal)
        {
            /* auto scale the ticks and axis values */
            if (!this.AutoScale)
            {
                return;
            }

            if (this.BarType == BarChartType.Horizontal)
            {
                double minScale, ticVal, maxScale;

                BaseChart.CalcAutoScale(minVal, maxVal, this.MaxX, this.NumScaleTicks, out minScale, out maxScale, out ticVal);
                var origMaxX = this.MaxX;
                var origMinX = this.MinX;
                this.MaxX = maxScale;
                this.MinX = minScale;
                this.MinorTickX = ticVal;
                this.MajorTickX = ticVal;

                // The clamp narrows the computed scale to the values set before scaling and never
                // widens it. For example, a computed 0..1000 with an original MaxY of 800 becomes
                // 0..800. The log line below still reports the unclamped scale.
                if (this.UseMinMaxForAutoScale)
                {
                    if (this.MaxX > origMaxX)
                    {
                        this.MaxX = origMaxX;
                    }
                    if (this.MinX < origMinX)
                    {
                        this.MinX = origMinX;
                    }
                }
                LogHelper.Log(LogLevel.Debug, String.Format("Chart AutoScale: MinX: {0} MaxX: {1} TickStep: {2}", minScale, maxScale, ticVal));
                return;
            }

            {
                double minScale, ticVal, maxScale;

                BaseChart.CalcAutoScale(minVal, maxVal, this.MaxY, this.NumScaleTicks, out minScale, out maxScale, out ticVal);
                double origMaxY = this.MaxY;
                double origMinY = this.MinY;
                this.MaxY = maxScale;
                this.MinY = minScale;
                this.MinorTickY = ticVal;
                this.MajorTickY = ticVal;
                if (this.UseMinMaxForAutoScale)
                {
                    if (this.MaxY > origMaxY)
                    {
                        this.MaxY = origMaxY;
                    }
                    if (this.MinY < origMinY)
                    {
                        this.MinY = origMinY;
                    }
                }
                LogHelper.Log(LogLevel.Debug, String.Format("Chart AutoScale: MinY: {0} MaxY: {1} TickStep: {2}", minScale, maxScale, ticVal));
            }
        }
        
        /// <summary>
        /// Translate from an absolute chart scale to a position within the chart's canvas
        /// </summary>
        protected Point TranslatePoint(Point point)
        {
            return new Point(TranslateX(point.X), this.TranslateY(point.Y));
        }
        /// <summary>
        /// Translate from an absolute chart scale to a position within the chart's canvas
        /// </summary>
        protected Double TranslateX(double x)
        {
            // Maps a data X to a pixel offset over ChartWidth rather than the full canvas width.
            // With vertical bars the last value therefore lands one slot short of the right edge.
            return (x - this.MinX) * this.ChartWidth / (this.MaxX - this.MinX);
        }
        /// <summary>
        /// Translate from an absolute chart scale to a position within the chart's canvas
        /// </summary>
        protected Double TranslateCanvasX(double x)
        {
            // Uses the full canvas width, so gridlines span the whole canvas even when ChartWidth
            // has been shortened for bars.
            return (x - this.MinX) * this.ChartCanvas.Width / (this.MaxX - this.MinX);
        } 
        /// <summary>
        /// Translate from an absolute chart scale to a position within the chart's canvas
        /// </summary>
        protected Double TranslateY(double y)
        {
            // Flips the axis because canvas Y grows downward. MinY sits on the canvas bottom and
            // MaxY sits ChartHeight pixels above it, which can be below the top edge when
            // ChartHeight has been shortened for horizontal bars.
            return this.ChartCanvas.Height - (y - this.MinY) * ChartHeight / (this.MaxY - this.MinY);
        }
        /// <summary>
        /// Translate from an absolute chart scale to a position within the chart's canvas
        /// </summary>
        protected Double TranslateCanvasY(double y)
        {
            // Same flip as TranslateY but scaled to the full canvas height, so MaxY maps to 0.
            return this.ChartCanvas.Height - (y - this.MinY) * this.ChartCanvas.Height / (this.MaxY - this.MinY);
        }
        /// <summary>
        /// Translate from an absolute chart scale to a position within the chart's canvas
        /// </summary>
        protected Double TranslateOffsetY(double y)
        {
            // Gives the unflipped pixel distance above MinY, which suits a height or length rather
            // than a position.
            return (y - this.MinY) * ChartHeight / (this.MaxY - this.MinY);
        }
        /// <summary>
        /// Clear existing chart
        /// </summary>
        protected virtual void ClearChart()
        {
            this.ChartCanvas.Children.Clear();
            // The text canvas must already hold at least one child. Its first child is never
            // removed; everything after it is.
            this.TextCanvas.Children.RemoveRange(1, this.TextCanvas.Children.Count - 1);    // retain border
        }
        /// <summary>
        /// Draw gridlines
        /// </summary>
        protected void DrawGridlines()
        {
            // Vertical lines are drawn first. Both sets go onto the chart canvas, not the text
            // canvas.
            this.DrawVerticalGridlines();
            this.DrawHorizontalGridlines();
        }
        private void DrawTickMarks()
        {
            // The X pass must run first: it replaces a null TickmarkBrush with GridlineBrush, and
            // the Y pass uses that brush without its own fallback.
            this.DrawTickMarksX();
            this.DrawTickMarksY();
        }
        /// <summary>
        /// Calculate the size of the tick label for the maximum value on the X axis
        /// </summary>
        private Size CalcMaxTickLabelSizeX()
        {
            // Measures only the formatted MaxX, which SizeChartCanvas then compares against the
            // widest data label.
            TextBlock text = new TextBlock();
            text.Style = this.TextStyle;
            text.Text = String.Format(this.DisplayFormatX ?? "{0:n0}", this.MaxX);
            text.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            return text.DesiredSize;
        }
        /// <summary>
        /// Calculate the size of the tick label for the maximum value on the Y axis
        /// </summary>
        private Size CalcMaxTickLabelSizeY()
        {
            TextBlock text = new TextBlock();
            text.Style = this.TextStyle;
            text.Text = String.Format(this.DisplayFormatY ?? "{0:n0}", this.MaxY);
            text.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            return text.DesiredSize;
        } 
        
        protected virtual void SizeChartCanvas()
        {
            this.SizeChartCanvas(this.ChartCanvas);
        }
        /// <summary>
        /// Padding rules used below. X labels are centred on their ticks, so half the widest X
        /// label is reserved on each side, plus 5 pixels. Y labels are centred vertically, so half
        /// the Y label height is reserved above and below, plus 5 pixels. The label band takes the
        /// label size plus 20 pixels for the tick and gap. Each side takes the larger of the two
        /// needs that meet there.
        /// </summary>
        protected void SizeChartCanvas(Canvas canvas)
        {
            // reserve space for the labels

            // for x - space must be provided to left and right (half the labels width on left and
            // right will be exposed
            // for y - space must be provided top and bottom (half the labels height on top and bottom
            // will be exposed
            Size xTickLabelSize = this.CalcMaxTickLabelSizeX();

            // Due to the way the tick labels are rendeered the Width is the width of the text 
            // and height is tick width*2 + height of font. The max values will need to
            // be calculated from the TextWidth
            if (this._maxLabelSizeX.Width > xTickLabelSize.Width)
            {
                // Uses the wider of the MaxX label and the widest data label, because with
                // vertical bars the X labels are data labels, not numbers.
                xTickLabelSize = this._maxLabelSizeX;
            }

            // Worked example: an X label 40 wide and 16 high with labels shown gives xPad 25 and
            // yPadX 36. A Y label 30 wide and 16 high gives yPadY 50 and xPadY 13. On a 600 by 400
            // text canvas, the chart canvas becomes 600-50-25 = 525 wide and 400-36-13 = 351 high,
            // placed 50 from the left and 36 from the bottom.
            double xPad = xTickLabelSize.Width / 2 + 5;
            double yPadX = 0;
            
            if (this.ShowLabelsX)
            {
                yPadX = xTickLabelSize.Height + 20;
            }
            Size yTickLabelSize = this.CalcMaxTickLabelSizeY();

            if (this._maxLabelSizeY.Width > yTickLabelSize.Width)
            {
                yTickLabelSize = this._maxLabelSizeY;
            }

            double yPadY = 0;

            if (this.ShowLabelsY)
            {
                yPadY = yTickLabelSize.Width + 20;            
            }
            double xPadY = yTickLabelSize.Height / 2 + 5;                
            
            // Clamped at zero, so a text canvas smaller than the padding yields an empty chart
            // area instead of a negative size.
            canvas.Width = Math.Max(0, this.TextCanvas.ActualWidth - Math.Max(xPad, yPadY) - xPad);

            canvas.Height = Math.Max(0, this.TextCanvas.ActualHeight - Math.Max(yPadX, xPadY) - xPadY);

            // Only one edge is set for each axis. GetLocation falls back to the visual offset when
            // Left or Top is unset, for example when the canvas is anchored by Bottom.
            if (this.TickMarkLocationX == TickMarkLocationX.Bottom)
            {
                Canvas.SetBottom(canvas, Math.Max(yPadX, xPadY));
            }
            else
            {
                Canvas.SetTop(canvas, Math.Max(yPadX, xPadY));
            }

            if (this.TickMarkLocationY == TickMarkLocationY.Left)
            {
                Canvas.SetLeft(canvas, Math.Max(xPad, yPadY));
            }
            else
            {
                Canvas.SetRight(canvas, Math.Max(xPad, yPadY));
            }

            if (double.IsNaN(canvas.Width))
            {
                canvas.Width = 0;
            }

            if (double.IsNaN(canvas.Height))
            {
                canvas.Height = 0;
            }

            // Count of tick positions, including both ends. An axis from 0 to 10 with a step of 1
            // gives 11.
            double xTicks = (this.MaxX - this.MinX) / this.MinorTickX + 1;
            double yTicks = (this.MaxY - this.MinY) / this.MinorTickY + 1;


            this.ChartWidth = canvas.Width;
            this.ChartHeight = canvas.Height;
            
            // With bars, one tick slot's worth of space is removed from the category axis. For
            // example, 525 pixels with 11 ticks gives ChartWidth 525 - 525/11 ≈ 477.3, which
            // leaves one empty slot at the right edge, or at the top for horizontal bars.
            if (this.BarType == BarChartType.Vertical)
            {
                this.ChartWidth -= this.ChartWidth / xTicks;
            }
            else if (this.BarType == BarChartType.Horizontal)
            {
                this.ChartHeight = this.ChartHeight - this.ChartHeight / yTicks;
            }
        }
        
        protected virtual void DrawBorder()
        {
            // The border is one pixel larger than the chart canvas on every side. It is added to
            // the chart canvas's parent, which therefore has to be a Canvas.
            Rectangle r = new Rectangle();
            r.Stroke = this.ChartBorder;
            r.Width = this.ChartCanvas.Width + 2;
            r.Height = this.ChartCanvas.Height + 2;

            Vector w = this.GetLocation(this.ChartCanvas);

            ((Canvas)this.ChartCanvas.Parent).Children.Add(r);
            Canvas.SetLeft(r, w.X - 1);
            Canvas.SetTop(r, w.Y - 1);
        }
        
        protected virtual void DrawVerticalGridlines(double offset = 0)
        {
            if (!this.ShowGridlinesX)
            {
                return;
            }

            // Only inner lines are drawn; the edges are left to the border. For example, 0..10
            // with step 2 gives lines at 2, 4, 6 and 8. A positive offset shifts every line right
            // by that many data units.
            for (double x = this.MinX + this.MinorTickX; x < this.MaxX; x += this.MinorTickX)
            {
                double canvasX = this.TranslateCanvasX(x + offset);
                var line = this.CreateGridLine(canvasX, this.TranslateCanvasY(this.MinY), 
                    canvasX, this.TranslateCanvasY(this.MaxY));
                this.ChartCanvas.Children.Add(line);
            }
        }
                
        protected virtual void DrawHorizontalGridlines(double offset = 0)
        {
            if (!this.ShowGridlinesY)
            {
                return;
            }

            // Inner lines only, as for the vertical set. Here the offset shifts the lines up in
            // data units.
            for (double y = this.MinY + this.MinorTickY; y < this.MaxY; y += this.MinorTickY)
            {
                double canvasY = this.TranslateCanvasY(y + offset);
                var line = this.CreateGridLine(this.TranslateCanvasX(this.MinX), canvasY,
                    this.TranslateCanvasX(this.MaxX), canvasY);
                this.ChartCanvas.Children.Add(line);
            }
        }
        /// <summary>
        /// Draw X axis ticks
        /// </summary>
        protected virtual void DrawTickMarksX(double tickOffsetX = 0, double tickOffsetY = 0)
        {
            this.DrawTickMarksX(this.ChartCanvas, tickOffsetX, tickOffsetY);
        }
        protected void DrawTickMarksX(Canvas canvas, double tickOffsetX = 0, double tickOffsetY = 0)
        {
            // Assigns the property itself, so the fallback brush persists into later draws and
            // into the Y pass.
            if (this.TickmarkBrush == null)
            {
                this.TickmarkBrush = this.GridlineBrush;
            }
            Vector w = this.GetLocation(canvas);

            // Tick offsets in pixels: the tick extends 5 pixels away from the chart and the label
            // starts 10 pixels out. The sign flips for a top axis because canvas Y grows downward.
            int y1 = this.TickMarkLocationX == TickMarkLocationX.Bottom ? 5 : -5;
            int y2 = this.TickMarkLocationX == TickMarkLocationX.Bottom ? 10 : -10;
            // Ticks sit on the bottom edge at MinY or the top edge at MaxY.
            double valY = this.TickMarkLocationX == TickMarkLocationX.Bottom ? this.MinY : this.MaxY;

            bool haveData = this.SeriesData != null && this.SeriesData.Count > 0;
            int point = 0;
            string format = this.DisplayFormatX ?? "{0:n0}";
            // Walks every minor step from MinX to MaxX inclusive. The step counter `point`
            // advances on every iteration, so data point k goes with the k-th tick, whether or not
            // that tick is labelled.
            for (var s = this.MinX; s <= this.MaxX; s += this.MinorTickX)
            {
                // Positions are taken in the chart canvas's parent coordinates, but ticks and
                // labels are added to TextCanvas. The two line up when that parent is TextCanvas.
                var p = new Point(w.X + TranslateX(s) + tickOffsetX, w.Y + TranslateY(valY) + tickOffsetY);
                if (this.ShowTickMarksX && s >= this.MinX)
                {
                    // Only the tick exactly at MinX is suppressed by HideFirstTickX. Its label is
                    // still drawn.
                    if ((decimal)s != (decimal)this.MinX || !this.HideFirstTickX)
                    {
                        var line = this.CreateGridLine(p.X, p.Y, p.X, p.Y + y1);
                        line.Stroke = this.TickmarkBrush;
                        this.TextCanvas.Children.Add(line);
                    }
                }

                bool LabelsInterval = false;

                if (this.BarType == BarChartType.Horizontal)
                {
                    // A label is placed where the distance from MinX is a whole multiple of
                    // MajorTickX. For example, MinX 0, MinorTickX 1 and MajorTickX 2 label 0, 2, 4
                    // and so on. Horizontal bars label every such step with the numeric value.
                    LabelsInterval = this.ShowLabelsX && (decimal)((s - this.MinX) % this.MajorTickX) == 0;
                }
                else
                {
                    // Category axis: labels come from the first series' point labels and stop once
                    // the step counter runs past that series' length.
                    LabelsInterval = this.ShowLabelsX && (decimal)((s - this.MinX) % this.MajorTickX) == 0 && 
                                    haveData && (point < this.SeriesData[0].Count);
                }
                if (LabelsInterval)
                {
                    TextBlock text = new TextBlock();

                    if (this.TextStyle != null)
                    {
                        text.Style = this.TextStyle;
                    }
                    if (this.TextBrush != null)
                    {
                        text.Foreground = this.TextBrush;
                    }

                    // Any non-null FirstXLabel, even an empty one, replaces the first step's text.
                    // Because the step counter starts at 0, this only shows when MinX itself falls
                    // on a label interval.
                    if (point == 0 && this.FirstXLabel != null)
                    {
                        text.Text = this.FirstXLabel;
                    }
                    else
                    {
                        if (this.BarType == BarChartType.Horizontal)
                        {
                            text.Text = String.Format(format, s);
                        }
                        else
                        {
                            text.Text = String.Format(format, this.SeriesData[0][point].Label);
                        }
                    }
                    if (this.ShowVerticalLabelsX)
                    {
                        // A LayoutTransform is used, so the measurement below already reflects the
                        // rotated size and the centring uses the rotated width.
                        text.LayoutTransform = new RotateTransform(-90, 0.5, 0.5);
                    }
                    text.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    var size = text.DesiredSize;

                    this.TextCanvas.Children.Add(text);
                    Canvas.SetLeft(text, p.X - size.Width / 2);

                    // Below the axis the label hangs from 10 pixels under the tick. Above the axis
                    // its bottom edge sits 10 pixels over the tick.
                    if (this.TickMarkLocationX == TickMarkLocationX.Bottom)
                    {
                        Canvas.SetTop(text, p.Y + y2);
                    }
                    else
                    {
                        Canvas.SetTop(text, p.Y + y2 - size.Height);
                    }
                }
                point++;
            }
        }
        /// <summary>
        /// Draw Y axis ticks
        /// </summary>
        protected virtual void DrawTickMarksY(double tickOffsetX = 0, double tickOffsetY = 0)
        {
            this.DrawTickMarksY(this.ChartCanvas, tickOffsetX, tickOffsetY);
        }
        protected void DrawTickMarksY(Canvas canvas, double tickOffsetX = 0, double tickOffsetY = 0)
        {
            Vector w = this.GetLocation(canvas);
            // Ticks sit on the left edge at MinX and point left, or on the right edge at MaxX and
            // point right. Labels start 10 pixels out from the edge.
            int x1 = this.TickMarkLocationY == TickMarkLocationY.Left ? -5 : 5;
            int x2 = this.TickMarkLocationY == TickMarkLocationY.Left ? -10 : 10;
            double valX = this.TickMarkLocationY == TickMarkLocationY.Left ? this.MinX : this.MaxX;

            bool haveData = this.SeriesData != null && this.SeriesData.Count > 0;
            int point = 0;
            string format = this.DisplayFormatY ?? "{0:n0}";
            // Mirrors the X pass. The step counter links the k-th tick to data point k of the
            // first series when the Y axis carries labels.
            for (var s = this.MinY; s <= this.MaxY; s += this.MinorTickY)
            {
                var p = new Point(w.X + TranslateX(valX) + tickOffsetX, w.Y + TranslateY(s) + tickOffsetY);

                if (this.ShowTickMarksY && s >= this.MinY)
                {
                    if ((decimal)s != (decimal)this.MinY || !this.HideFirstTickY)
                    {
                        var line = this.CreateGridLine(p.X, p.Y, p.X + x1, p.Y);
                        line.Stroke = this.TickmarkBrush;
                        this.TextCanvas.Children.Add(line);
                    }
                }

                bool LabelsInterval = false;

                if (this.BarType == BarChartType.Horizontal)
                {
                    // For horizontal bars, the Y axis shows the first series' point labels up to
                    // that series' length. Otherwise it shows the numeric value at each major
                    // multiple above MinY.
                    LabelsInterval = this.ShowLabelsY && (decimal)((s - this.MinY) % this.MajorTickY) == 0 &&
                                     haveData && (point < this.SeriesData[0].Count);
                }
                else
                {
                    LabelsInterval = this.ShowLabelsY && (decimal)((s - this.MinY) % this.MajorTickY) == 0;
                }

                if (LabelsInterval)
                {
                    TextBlock text = new TextBlock();

                    if (this.TextStyle != null)
                    {
                        text.Style = this.TextStyle;
                    }
                    if (this.TextBrush != null)
                    {
                        text.Foreground = this.TextBrush;
                    }
                    if (this.BarType == BarChartType.Horizontal)
                    {
                        text.Text = String.Format(format, this.SeriesData[0][point].Label);
                    }
                    else
                    {
                        text.Text = String.Format(format, s);
                    }
                    text.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    var size = text.DesiredSize;
                    this.TextCanvas.Children.Add(text);

                    // Centred vertically on the tick. On the left the label is right-aligned
                    // against the 10 pixel gap, and on the right it is left-aligned after it.
                    Canvas.SetTop(text, p.Y - size.Height / 2);

                    if (this.TickMarkLocationY == TickMarkLocationY.Left)
                    {
                        Canvas.SetLeft(text, p.X + x2 - size.Width);
                    }
                    else
                    {
                        Canvas.SetLeft(text, p.X + x2);
                    }
                }
                point++;
            }
        }
        
        /// <summary>
        /// Create a standard gridline
        /// </summary>
        protected Line CreateGridLine(double x1, double y1, double x2, double y2)
        {
            Line line = new Line()
            {
                Stroke = this.GridlineBrush,
                StrokeThickness = 1,
                X1 = x1,
                Y1 = y1,
                X2 = x2,
                Y2 = y2
            };

            return line;
        }
        /// <summary>
        /// Get the top/left location of  a canvas and return it as a Vector
        /// </summary>
        private Vector GetLocation(Canvas canvas)
        {            
            // Canvas.Left and Canvas.Top take priority when set. Otherwise the rendered offset
            // from the parent is used, which depends on a completed layout pass.
            Vector loc = VisualTreeHelper.GetOffset(canvas);
            Double top = Canvas.GetTop(canvas);
            Double left = Canvas.GetLeft(canvas);

            if (!Double.IsNaN(left))
            {
                loc.X = left;
            }
            if (!Double.IsNaN(top))
            {
                loc.Y = top;
            }
            return loc;
        }
        /// <summary>
        /// Measure the label sizes for the X and Y axes and return the max size
        /// Also calc the min and max values for the chart's y values
        /// The max value and max widths will be used to size the chart and determine space
        /// to be left outside the chart's canvas for the labels.
        /// </summary>
        private void MeasureScaleValues(List<DataSeries> seriesData, out double minVal, out double maxVal)
        {
            // A single reusable TextBlock with the shared style measures every label, so the
            // measured sizes match the tick labels drawn later with the same style.
            var text = new TextBlock()
            {
                Style = this.TextStyle
            };

            // Sentinel start values. If no point is seen they stay unchanged, and the static
            // CalcAutoScale detects that and falls back to the default scale.
            minVal = Double.MaxValue;
            maxVal = Double.MinValue;

            var maxSizeX = new Size(0, 0);
            var maxSizeY = new Size(0, 0);
            double maxWidthX = 0;
            double maxWidthY = 0;

            string formatX = this.DisplayFormatX ?? "{0:n0}";
            string formatY = this.DisplayFormatY ?? "{0:n0}";

            int numPoints = 0;
            foreach (var series in seriesData)
            {
                if (series.Count > numPoints)
                {
                    numPoints = series.Count;
                }
            }
            // Points are grouped by index across series, up to the longest series, so a stacked
            // total can be accumulated for each index.
            for (int i = 0; i < numPoints; i++)
            {
                double sum = 0;
                for (int j = 0; j < seriesData.Count; j++)
                {
                    // A series that is too short for this index is passed over; later, longer
                    // series still count for it.
                    if (i >= seriesData[j].Count)
                    {
                        continue;
                    }
                    double y = seriesData[j][i].Value;
                    sum += y;
                    if (y < minVal)
                    {
                        minVal = y;
                    }
                    // When stacked, the running total at each index competes for the maximum; for
                    // example, 3 and 4 at the same index give 7. The minimum still comes from
                    // individual values.
                    if (this.IsStacked && sum > maxVal)
                    {
                        maxVal = sum;
                    }
                    else if (y > maxVal)
                    {
                        maxVal = y;
                    }
                    // The axis text is chosen to match what the tick pass will draw. The value
                    // axis gets the formatted number and the category axis gets the formatted
                    // point label; horizontal bars swap the two.
                    string stringX = (this.BarType == BarChartType.Horizontal ? 
                        String.Format(formatX, y) : String.Format(formatX ,seriesData[j][i].Label));
                    string stringY = (this.BarType == BarChartType.Horizontal ? 
                        String.Format(formatY, seriesData[j][i].Label) : (String.Format(formatY , y)));
                    
                    text.Text = stringX;
                    text.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                    var size = text.DesiredSize;
                    if (size.Width > maxWidthX)
                    {
                        maxSizeX = size;
                        maxWidthX = size.Width;
                    }
                    text.Text = stringY;
                    text.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                    size = text.DesiredSize;
                    if (size.Width > maxWidthY)
                    {
                        maxSizeY = size;
                        maxWidthY = size.Width;
                    }
                }
            }
            // Only the widest label per axis is kept, together with its height.
            this._maxLabelSizeX = maxSizeX;
            this._maxLabelSizeY = maxSizeY;
        }

        /// <summary>
        /// Figure out what to use as min/max values and tick steps based on the chart data
        /// </summary>
        private static void CalcAutoScale(double minVal, double maxVal, double defaultMaxScale, int numScaleTicks, out double minScale, out double maxScale, out double tickVal)
        {
            // True only when at least one data point was measured.
            if (minVal < Double.MaxValue && maxVal > Double.MinValue)
            {
                // Use the length of the scale values to set the scaling
                double factor = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(minVal))));
                // Magnitude of the smallest and of the largest values, with the largest first
                // raised by 20%. When they differ, the scale starts at 0. Otherwise it starts at
                // the minimum's power of ten. For example, values 37..840 give 10 and 1000, so the
                // minimum scale is 0. A negative minimum starts the scale at the next multiple of
                // its magnitude below it, -37 giving -40; a negative maximum counts as 0.
                double minMaxFactor = Math.Pow(10, Math.Floor(Math.Log10(Math.Max(maxVal, 0) * 1.2)));

                if (minVal < 0)
                {
                    minScale = -factor * ((long)(-minVal / factor) + 1);
                }
                else if (factor < minMaxFactor)
                {
                    minScale = 0;
                }
                else
                {
                    minScale = factor;
                }

                // Provide 20% overhead to allow for future growth
                maxScale = minMaxFactor * ((long)(maxVal / minMaxFactor) + 1);

                // The maximum becomes the next multiple of that magnitude above maxVal; 840 with
                // magnitude 1000 gives 1000. A result of 0 falls back to the default maximum.
                if (maxScale == 0)
                {
                    maxScale = defaultMaxScale;
                }
            }
            else
            {
                minScale = 0;
                maxScale = defaultMaxScale;
            }

            // Small ranges get integer steps. For example, maxVal 3 gives magnitude 1 and a
            // maximum of 4, which becomes 5 here. The step is 1 for five or more ticks; otherwise
            // it is half the maximum, here 2.5.
            if (maxScale <= 5)
            {
                // min and max too close for normal adjustments so we insert it here
                maxScale = (double)((int)maxScale + 1); 
                minScale = Math.Min(minScale, 0);
                tickVal = numScaleTicks >= 5 ? 1 : maxScale / 2;
                return;
            }
            
            // A maximum above 5 and up to 10 is widened to exactly 0..10, or from a negative
            // minimum to 10, before the step is computed.
            if (maxScale <= 10)
            {
                // min and max too close for normal adjustments so we insert it here
                maxScale = 10;
                minScale = Math.Min(minScale, 0);
            }

            tickVal = 1;
            if (maxScale > 0)
            {
                // Raw step is the range divided by the tick count. Its mantissa is rounded up to
                // one decimal place and then snapped to 1, 2, 2.5, 5 or 10. For example, 0..1000
                // with 5 ticks gives a raw step of 200, power 100 and mantissa 2, so the step is
                // 200.
                double dif = (maxScale - minScale) / numScaleTicks;
                long pow = (long)Math.Pow(10, Math.Floor(Math.Log10(dif)));
                double val = Math.Ceiling(10 * dif / pow) / 10;

                if (val > 5 && val <= 10)
                {
                    val = 10;
                }
                else if (val > 2.5 && val <= 5)
                {
                    val = 5;
                }
                else if (val > 2 && val <= 2.5)
                {
                    val = 2.5;
                }
                else if (val > 1)
                {
                    val = 2;
                }
                else
                {
                    val = 1;
                }

                // Exactly two ticks keep the unrounded raw step, so the range splits into two
                // equal halves.
                tickVal = numScaleTicks == 2 ? dif : (val * pow);
            }
        }
    }
}
