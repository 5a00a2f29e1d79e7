/*
 * Draws bar charts from the base chart's series. Each point's index in its series becomes the
 * category position, and its Value becomes the bar length measured from zero. Bars are vertical by
 * default and horizontal when BarType is set so. Series that share a category sit side by side
 * within one minor tick. The tick-drawing overrides shift ticks along the category axis by half a
 * minor tick, translated to canvas units.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media.Effects;

namespace Zalvodor.Charts
{
    public class BarChart2D : BaseChart
    {
        public BarChart2D()
            : base()
        {
            // DrawSeries and both tick overrides branch on BarType.
            BarType = BarChartType.Vertical;
        }

        /// <summary>
        /// Only the X offset reaches the base call; any tickOffsetY passed in is dropped, and the
        /// base default applies.
        /// </summary>
        protected override void DrawTickMarksX(double tickOffsetX = 0.0, double tickOffsetY = 0.0)
        {
            if (BarType == BarChartType.Vertical)
                tickOffsetX = TranslateX(MinorTickX / 2.0);

            base.DrawTickMarksX(tickOffsetX);
        }

        /// <summary>
        /// The base call always receives 0.0 as its X offset. For horizontal bars, its Y offset is
        /// half a minor tick passed through TranslateOffsetY and then negated.
        /// </summary>
        protected override void DrawTickMarksY(double tickOffsetX = 0.0, double tickOffsetY = 0.0)
        {
            if (BarType == BarChartType.Horizontal)
                tickOffsetY = - TranslateOffsetY(MinorTickY / 2.0);
                
            base.DrawTickMarksY(0.0, tickOffsetY);
        }

        private void DrawVerticalBar(Point point, BarChartSeries2D series, double width, double offsetX)
        {
            var bar = new Polygon();
            bar.Fill = series.FillColor;
            bar.Stroke = series.BorderColor;
            bar.StrokeThickness = series.BorderThickness;

            double x = point.X + offsetX;

            // Corners in data units from the baseline y = 0: the bar spans x to x + width and
            // rises to point.Y, so a negative value extends below the baseline.
            bar.Points.Add(new Point(TranslateX(x), TranslateY(0.0)));
            bar.Points.Add(new Point(TranslateX(x + width), TranslateY(0.0)));
            bar.Points.Add(new Point(TranslateX(x + width), TranslateY(point.Y)));
            bar.Points.Add(new Point(TranslateX(x), TranslateY(point.Y)));

            ChartCanvas.Children.Add(bar);
        }

        private void DrawHorizontalBar(Point point, BarChartSeries2D series, double height, double offsetY)
        {
            var bar = new Polygon();
            bar.Fill = series.FillColor;
            bar.Stroke = series.BorderColor;
            bar.StrokeThickness = series.BorderThickness;

            double y = point.Y + offsetY;

            // Mirrors the vertical bar: it spans y to y + height and runs from x = 0 to point.X.
            bar.Points.Add(new Point(TranslateX(0.0), TranslateY(y)));
            bar.Points.Add(new Point(TranslateX(0.0), TranslateY(y + height)));
            bar.Points.Add(new Point(TranslateX(point.X), TranslateY(y + height)));
            bar.Points.Add(new Point(TranslateX(point.X), TranslateY(y)));

            ChartCanvas.Children.Add(bar);
        }

        public override void DrawSeries()
        {
            // When there is data, SeriesData must hold at least as many entries as SeriesConfig,
            // and every configuration must be a BarChartSeries2D; a failed cast leaves series null
            // for the draw methods.
            if (SeriesData.Count == 0)
                return;

            double width, height;
            double offsetX = 0.0, offsetY = 0.0;
            int numSeries = SeriesConfig.Count;

            switch (BarType)
            {
                case BarChartType.Vertical:
                    width = MinorTickX * 0.75 / numSeries; //width of each bar, the series side by side
                    for (int s = 0; s < numSeries; s++)
                    {
                        // Example: MinorTickX 1 and three series give width 0.25 and offsets
                        // 0.125, 0.375 and 0.625. The group at point i then spans i + 0.125 to i +
                        // 0.875, centred on i + 0.5 and filling 75% of the tick.
                        offsetX = MinorTickX / 2.0 - width * numSeries / 2.0 + width * s;
                        var series = SeriesConfig[s] as BarChartSeries2D;
                        for (int i = 0; i < SeriesData[s].Count; i++)
                        {
                            var point = SeriesData[s][i];
                            DrawVerticalBar(new Point(i, point.Value), series, width, offsetX);
                        }
                    }
                    break;

                case BarChartType.Horizontal:
                    // Same layout as the vertical case, along Y and using MinorTickY.
                    height = MinorTickY * 0.75 / numSeries; //height of each bar, the series side by side
                    for (int s = 0; s < numSeries; s++)
                    {
                        offsetY = MinorTickY / 2.0 - height * numSeries / 2.0 + height * s;
                        var series = SeriesConfig[s] as BarChartSeries2D;
                        for (int i = 0; i < SeriesData[s].Count; i++)
                        {
                            var point = SeriesData[s][i];
                            DrawHorizontalBar(new Point(point.Value, i), series, height, offsetY);
                        }
                    }
                    break;

                // Any other BarType draws nothing.
                default:
                    return;
            }
        }
    }
}
