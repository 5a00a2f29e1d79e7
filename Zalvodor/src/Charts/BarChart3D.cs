namespace Zalvodor.Charts
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;

    public class BarChart3D : BaseChart
    {
        public BarChart3D()
        {
            // Defaults.
            this.BarType = BarChartType.Vertical;
        }

        #region Public Properties

        public Canvas Chart3DCanvas { get; set; }

        #region 3D Configuration
        public double BarDepthRatio { get; set; }

        public double Angle3D { get; set; }

        public double FloorHeight { get; set; }

        public double FloorDepth { get; set; }

        public Brush FloorBrush { get; set; }

        public Brush FloorBorder { get; set; }

        public Brush SideWallBrush { get; set; }

        public double BarSizeRatio { get; set; }

        public bool SeriesStacked { get; set; }
        #endregion

        #endregion

        #region Protected Methods

        protected override void ClearChart()
        {
            base.ClearChart();

            Chart3DCanvas.Children.RemoveRange(1, Chart3DCanvas.Children.Count - 1);
        }

        protected override void DrawTickMarksX(double tickOffsetX = 0, double tickOffsetY = 0)
        {

            if (this.BarType == BarChartType.Vertical)
            {
                // Offset the tick (centering it on the bar at least much as possible).
                tickOffsetX = this.TranslateX(this.MinorTickX / 2);
            }

            this.DrawTickMarksX(this.Chart3DCanvas, tickOffsetX, this._skewAdjY);
        }

        protected override void DrawTickMarksY(double tickOffsetX = 0, double tickOffsetY = 0)
        {
            if (this.BarType == BarChartType.Horizontal) 
            {
                // Offset the tick (centering it on the bar at least much as possible).
                tickOffsetY = -this.TranslateOffsetY(this.MinorTickY / 2);
            }
            else
            {
                // Adjust it for the height of the chart.
                tickOffsetY = this._skewAdjY;
            }

            DrawTickMarksY(this.Chart3DCanvas, tickOffsetY: tickOffsetY);
        }

        protected override void SizeChartCanvas()
        {
            // Do base size.
            this.SizeChartCanvas(this.Chart3DCanvas);

            // Resize the bar chart.
            this.SizeBarChart();

            // Adjust (right and bottom) the ChartCanvas to match re-sized canvas
            // with the floor perspecive.
            this._skewAdjX = System.Math.Sqrt((this.FloorDepth * this.FloorDepth) - (this.FloorHeight * this.FloorHeight));
            this._skewAdjY = this.FloorHeight;

            this.ChartCanvas.Width = this.Chart3DCanvas.Width - this._skewAdjX;
            this.ChartCanvas.Height = this.Chart3DCanvas.Height - this._skewAdjY;

            Canvas.SetRight(this.ChartCanvas, 0);
            Canvas.SetTop(this.ChartCanvas, 0);

            // Determine how many total bars there are
            double totalXBars = (MaxX - MinX) / this.MinorTickX + 1;
            double totalYBars = (MaxY - MinY) / this.MinorTickY + 1;

            // Adjust the chart canvas to compensate for only minor ticks with 
            // the ratio bases on number of minor ticks and the area size.
            this.ChartWidth = this.ChartCanvas.Width;
            this.ChartHeight = this.ChartCanvas.Height;

            if (this.BarType == BarChartType.Vertical)
            {
                this.ChartWidth -= ChartWidth / totalXBars;
            }
            else if (this.BarType == BarChartType.Horizontal)
            {
                this.ChartHeight -= ChartHeight / totalYBars;
            }

            // Add the background to the 3D CANVAS (not visible canvas).
            this.Chart3DCanvas.Background = this.TextCanvas.Background;
        }

        private void SizeBarChart()
        {
            // Check if hafl the bar is bigger than the depth, if so, re-size the floor 
            // so at least the half bar can be shown at its true size.
            if (this.BarType == BarChartType.Vertical)
            {
                double barWidth = this.MinorTickX * this.BarSizeRatio;
                double barWidthAdjusted = this.TranslateX(barWidth);

                if (barWidthAdjusted < this.FloorDepth * this.BarDepthRatio * 2)
                {
                    double ratio = barWidthAdjusted / this.BarDepthRatio / 2 / this.FloorDepth;
                    this.FloorDepth *= ratio;

                    // If we make depth bigger, almost need to start over because
                    // the border line is thin and it won't draw correctly later
                    this.FloorHeight *= ratio;
                }
            }
        }

        protected override void DrawBorder()
        {
            // No need to draw a border for a 3d graph 
        }

        public override void DrawSeries()
        {
            // Draw the floor on the 3D chart canvas.
            this.DrawFloor();

            // Draw the side wall.
            this.DrawSideWall();

            // Shortcut (probably never happens).
            if (SeriesData.Count == 0 || SeriesData.All(d => d.Count == 0))
            {
                this.DrawNoData();
                return;
            }

            switch (this.BarType)
            {
                case BarChartType.Vertical:
                    this.DrawVerticalBars();
                    break;

                case BarChartType.Horizontal:
                    this.DrawHorizontalBars();
                    break;
            }
        }

        private void DrawNoData()
        {
            TextBlock noData = new TextBlock();
            noData.SetResourceReference(FrameworkElement.StyleProperty, "LargeText");
            noData.Foreground = (SolidColorBrush)Application.Current.Resources["AppBackground"];
            noData.Text = Zalvodor.Properties.Resources.Common_NoDataAvailable;
            noData.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            Size desiredResize = noData.DesiredSize;
            this.Chart3DCanvas.Children.Add(noData);

            // Center in the middle of the area not taken up by axis
            double xValue = Canvas.GetLeft(this.Chart3DCanvas);
            if (double.IsNaN(xValue))
            {
                xValue = 0;
            }
            double yValue = Canvas.GetTop(this.Chart3DCanvas);
            if (double.IsNaN(yValue))
            {
                yValue = 0;
            }


            Canvas.SetLeft(noData, (this.TextCanvas.ActualWidth / 2) - (desiredResize.Width / 2) - xValue);
            Canvas.SetTop(noData, ((this.Chart3DCanvas.ActualHeight - this._skewAdjY) / 2) - (desiredResize.Height / 2) + yValue);
        }

        /// <summary>
        /// Benefits from 3D parallel perspective
        /// </summary>
        private void DrawVerticalBars()
        {
            Line gridLine;

            // Add gridlines
            if (this.ShowGridlinesY)
            {
                // Don't start on first or last value, since border will draw the same color
                for (double yValue = MinY + MinorTickY; yValue < MaxY; yValue += MinorTickY)
                {
                    double convertedYValue = this.TranslateY(yValue);

                    // Originates from longest lower left corner
                    gridLine = this.CreateGridLine(0, convertedYValue + this._skewAdjY, this._skewAdjX, convertedYValue);
                    this.Chart3DCanvas.Children.Add(gridLine);
                }
            }

            // Side is the amount of room on the X axis for each bar, bar section
            // should not be any larger than the ratio against the depth of the bar.
            double barWidth = this.MinorTickX * this.BarSizeRatio; // Adjusts by spacing

            // Draw the bars
            int totalSeries = this.SeriesConfig.Count;
            int newSeriesXOffset = 0;
            for (int seriesIndex = 0; seriesIndex < totalSeries; seriesIndex++)
            {
                var barOptions = this.SeriesConfig[seriesIndex] as BarChartSeries3D;

                for (int yValueIndex = 0; yValueIndex < SeriesData[seriesIndex].Count; yValueIndex++)
                {
                    var seriesPoint = SeriesData[seriesIndex][yValueIndex];
                    this.DrawVerticalBar(new Point(newSeriesXOffset + yValueIndex, seriesPoint.Value), barOptions, barWidth);
                }

                // Move right for next series
                if (!this.SeriesStacked)
                {
                    newSeriesXOffset += this.SeriesData[seriesIndex].Count;
                }
            }
        }

        /// <summary>
        /// Benefits from 3D parallel perspective
        /// </summary>
        private void DrawHorizontalBars()
        {
            Line gridLine;

            // Add gridlines
            if (this.ShowGridlinesX)
            {
                // Vertical lines on 2d
                this.DrawVerticalGridlines(0); // Ignore Y since we're drawing X gridlines

                // Don't start on first or last value, since border will draw the same color
                for (double xValue = MinX + MinorTickX; xValue < MaxX; xValue += MinorTickX)
                {
                    double convertedXValue = this.TranslateX(xValue);
                    double convertedYValue = this.TranslateY(0); // Ignored but we need to know

                    // Originates from longest lower left corner
                    gridLine = this.CreateGridLine(convertedXValue, convertedYValue + this._skewAdjY, convertedXValue + this._skewAdjX, convertedYValue);
                    this.Chart3DCanvas.Children.Add(gridLine);
                }
            }

            // Side is the amount of room on the X axis for each bar, bar section
            // should not be any larger than the ratio against the depth of the bar.
            double barHeight = this.MinorTickY * this.BarSizeRatio; // Adjusts by spacing

            // Draw the bars

            int totalSeries = this.SeriesConfig.Count;

            int newSeriesYOffset = 0;
            for (int seriesIndex = 0; seriesIndex < totalSeries; seriesIndex++)
            {
                var barOptions = this.SeriesConfig[seriesIndex] as BarChartSeries3D;

                for (int yValueIndex = 0; yValueIndex < SeriesData[seriesIndex].Count; yValueIndex++)
                {
                    var seriesPoint = SeriesData[seriesIndex][yValueIndex];
                    this.DrawHorizontalBar(new Point(seriesPoint.Value, newSeriesYOffset + yValueIndex), barOptions, barHeight);
                }

                // Move down for next series
                if (!this.SeriesStacked)
                {
                    newSeriesYOffset += this.SeriesData[seriesIndex].Count;
                }
            }
        }

        private void DrawVerticalBar(Point point, BarChartSeries3D series, double width)
        {
            // If the bar is too large because of the empty canvas, adjust
            // the bar size to be smaller so it fits better.
            double actualWidth = this.TranslateX(width);
            if (actualWidth > this.FloorDepth * this.BarDepthRatio * 2)
            {
                double barRatio = (this.FloorDepth * this.BarDepthRatio * 2) / actualWidth;
                width *= barRatio;
            }

            // Calculate where to position it and skew it.
            double barOffset = this.MinorTickX / 2 - width / 2;

            double depthConverterX = (this._skewAdjX * this.BarDepthRatio) / 2;
            double depthConverterY = (this._skewAdjY * this.BarDepthRatio) / 2;

            double width3D = this._skewAdjX * this.BarDepthRatio;
            double height3D = this._skewAdjY * this.BarDepthRatio;

            double barBeginX = this.TranslateX(point.X + barOffset) + depthConverterX;
            double barEndX = this.TranslateX(point.X + barOffset + width) + depthConverterX;

            // Begin drawing from bottom of the chart.
            double barMinY = this.TranslateY(this.MinY) + this._skewAdjY - depthConverterY;
            double barMaxY = this.TranslateY(point.Y) + this._skewAdjY - depthConverterY;


            // Bar on the right - that is visible on 3D (drawn up first so left shows on top)
            Polygon rightBar = new Polygon();
            rightBar.Fill = series.BarSideBrush;
            rightBar.Stroke = series.BorderColor;
            rightBar.StrokeThickness = series.BorderThickness;
            rightBar.Points.Add(new Point(barEndX, barMinY)); // Right bottom
            rightBar.Points.Add(new Point(barEndX + width3D, barMinY - height3D)); // Right side
            rightBar.Points.Add(new Point(barEndX + width3D, barMaxY - height3D)); // Right top
            rightBar.Points.Add(new Point(barEndX, barMaxY)); // Right intersection top
            rightBar.Points.Add(new Point(barEndX, barMinY)); // Right bottom intersection
            this.Chart3DCanvas.Children.Add(rightBar);

            // Top bar
            Polygon topBar = new Polygon();
            topBar.Fill = series.BarTopBrush;
            topBar.Stroke = series.BorderColor;
            topBar.Points.Add(new Point(barEndX, barMaxY)); // Bottom right intersection
            topBar.Points.Add(new Point(barEndX + width3D, barMaxY - height3D)); // Side corner
            topBar.Points.Add(new Point(barBeginX + width3D, barMaxY - height3D)); // Left
            topBar.Points.Add(new Point(barBeginX, barMaxY)); // Bottom left intersection
            topBar.Points.Add(new Point(barEndX, barMaxY)); // Bottom right intersection
            this.Chart3DCanvas.Children.Add(topBar);

            // Bar on the left - that is visible
            Polygon leftBar = new Polygon();
            leftBar.Fill = series.FillColor;
            leftBar.Stroke = series.BorderColor;
            leftBar.StrokeThickness = series.BorderThickness;
            leftBar.Points.Add(new Point(barBeginX, barMinY)); // Left bottom
            leftBar.Points.Add(new Point(barEndX, barMinY)); // Right bottom
            leftBar.Points.Add(new Point(barEndX, barMaxY)); // Right bottom intersection
            leftBar.Points.Add(new Point(barBeginX, barMaxY)); // Left bottom intersection
            leftBar.Points.Add(new Point(barBeginX, barMinY)); // Back to the beginning
            this.Chart3DCanvas.Children.Add(leftBar);
        }

        private void DrawHorizontalBar(Point point, BarChartSeries3D series, double height)
        {
            // Calculate where to position it and skew it.
            double barOffset = this.MinorTickY / 2 - height / 2;

            double depthConverterX = (this._skewAdjX * this.BarDepthRatio) / 2;
            double depthConverterY = (this._skewAdjY * this.BarDepthRatio) / 2;

            double width3D = this._skewAdjX * this.BarDepthRatio;
            double height3D = this._skewAdjY * this.BarDepthRatio;

            // Begin drawing from left of the chart.
            double barBeginX = this.TranslateX(this.MinX) + depthConverterX;
            double barEndX = this.TranslateX(point.X) + depthConverterX;

            double barMinY = this.TranslateY(point.Y + barOffset) + this._skewAdjY - depthConverterY;
            double barMaxY = this.TranslateY(point.Y + barOffset + height) + this._skewAdjY - depthConverterY;

            // Bar on the right - that is visible on 3D (drawn up first so left shows on top)
            Polygon rightBar = new Polygon();
            rightBar.Fill = series.BarSideBrush;
            rightBar.Stroke = series.BorderColor;
            rightBar.StrokeThickness = series.BorderThickness;

            rightBar.Points.Add(new Point(barEndX, barMinY)); // Right bottom
            rightBar.Points.Add(new Point(barEndX + width3D, barMinY - height3D)); // Right side
            rightBar.Points.Add(new Point(barEndX + width3D, barMaxY - height3D)); // Right top
            rightBar.Points.Add(new Point(barEndX, barMaxY)); // Right intersection top
            rightBar.Points.Add(new Point(barEndX, barMinY)); // Right bottom intersection
            this.Chart3DCanvas.Children.Add(rightBar);

            // Top bar
            Polygon topBar = new Polygon();
            topBar.Fill = series.BarTopBrush;
            topBar.Stroke = series.BorderColor;

            topBar.Points.Add(new Point(barEndX, barMaxY)); // Bottom right intersection
            topBar.Points.Add(new Point(barEndX + width3D, barMaxY - height3D)); // Side corner
            topBar.Points.Add(new Point(barBeginX + width3D, barMaxY - height3D)); // Left
            topBar.Points.Add(new Point(barBeginX, barMaxY)); // Bottom left intersection
            topBar.Points.Add(new Point(barEndX, barMaxY)); // Bottom right intersection
            this.Chart3DCanvas.Children.Add(topBar);

            // Bar on the left - that is visible
            Polygon leftBar = new Polygon();
            leftBar.Fill = series.FillColor;
            leftBar.Stroke = series.BorderColor;
            leftBar.StrokeThickness = series.BorderThickness;
            leftBar.Points.Add(new Point(barBeginX, barMinY)); // Left bottom
            leftBar.Points.Add(new Point(barEndX, barMinY)); // Right bottom
            leftBar.Points.Add(new Point(barEndX, barMaxY)); // Right bottom intersection
            leftBar.Points.Add(new Point(barBeginX, barMaxY)); // Left bottom intersection
            leftBar.Points.Add(new Point(barBeginX, barMinY)); // Back to the beginning
            this.Chart3DCanvas.Children.Add(leftBar);
        }

        /// <summary>
        /// Using parallel drawing (simplified 3D whereby lines all
        /// parallel to each other) draw a floor on which the 3D
        /// clustered bar chart can be drawn.
        /// </summary>
        private void DrawFloor()
        {
            Polygon floor = new Polygon();
            floor.Fill = this.FloorBrush;
            floor.Stroke = this.FloorBorder;
            floor.StrokeThickness = 1;

            // Bottom (Left Start to end)
            floor.Points.Add(new Point(0, Chart3DCanvas.Height));
            floor.Points.Add(new Point(this._skewAdjX, Chart3DCanvas.Height - this._skewAdjY));
            floor.Points.Add(new Point(Chart3DCanvas.Width, Chart3DCanvas.Height - this._skewAdjY));
            floor.Points.Add(new Point(Chart3DCanvas.Width - this._skewAdjX, Chart3DCanvas.Height));
            floor.Points.Add(new Point(0, Chart3DCanvas.Height)); // To complete the poly

            Chart3DCanvas.Children.Add(floor);
        }

        private void DrawSideWall()
        {
            Polygon floor = new Polygon();
            floor.Fill = this.SideWallBrush;
            floor.Stroke = this.SideWallBrush;
            floor.StrokeThickness = 1;

            // Bottom (Left Start to end)
            floor.Points.Add(new Point(0, Chart3DCanvas.Height));
            floor.Points.Add(new Point(this._skewAdjX, Chart3DCanvas.Height - this._skewAdjY));
            floor.Points.Add(new Point(this._skewAdjX, 0));
            floor.Points.Add(new Point(0, this._skewAdjY));
            floor.Points.Add(new Point(0, Chart3DCanvas.Height)); // To complete the poly

            Chart3DCanvas.Children.Add(floor);
        }
        #endregion

        #region Private Fields

        private double _skewAdjX = 0;
        private double _skewAdjY = 0;

        #endregion
    }
}
