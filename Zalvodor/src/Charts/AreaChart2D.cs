/*
 * Fills one polygon per series between a lower and an upper edge. With IsStacked each series sits
 * on the running total of the series before it; otherwise each one rises from zero. Only series
 * that have both data and a config are drawn. A series is skipped when none of its values is above
 * zero, and a non-null AreaChartSeries2D config supplies the Polygon that is filled and added to
 * the chart canvas. X is the point's index, so MinX and MaxX are in index units.
 */
namespace Zalvodor.Charts
{
    using System.Linq;
    using System.Windows;
    public class AreaChart2D : BaseChart
    {
        public override void DrawSeries()
        {
            int numSeries = (this.SeriesConfig.Count < this.SeriesData.Count) ? this.SeriesConfig.Count : this.SeriesData.Count;
            if (numSeries == 0)
            { 
                return;
            }
            // Working arrays are sized from the longest series, and ySum carries the stacked total
            // for each index across series.
            int numPoints = this.SeriesData.Max(d => d.Count);
            double[] ySum = new double[numPoints];
            Point[] xy = new Point[2*numPoints];
            Point[] p1 = new Point[numPoints];
            Point[] p2 = new Point[numPoints];
            for (int i =0; i< numPoints ; i++)
                ySum[i] = 0;
            for (int i = 0; i < numSeries; i++)
            {
                numPoints = this.SeriesData[i].Count;
                AreaChartSeries2D config = this.SeriesConfig[i] as AreaChartSeries2D;
                if (IsAnyValueBiggerThanZero(SeriesData[i]))
                {                    
                    for (int j = 0; j < numPoints; j++)
                    {
                        double x = j;
                        double y = this.SeriesData[i][j].Value;

                        // The lower edge is the stacked total before this series, or 0. The upper
                        // edge is the total after adding this series, or the value itself.
                        p1[j] = new Point(x, this.IsStacked ? ySum[j] : 0);
                        ySum[j] += y;
                        p2[j] = new Point(x, this.IsStacked ? ySum[j] : y);
                        xy[j] = this.TranslatePoint(p1[j]);

                        // The upper edge is stored in reverse so the polygon runs left to right
                        // along the bottom and back along the top. With 3 points, indices 0..2
                        // hold the bottom edge and 5, 4, 3 hold the top edge for points 0, 1, 2.
                        xy[2*numPoints-1-j] = this.TranslatePoint(p2[j]);
                    }
                    
                    if (config != null)
                    {
                        config.Shape.Points.Clear();
                        for (int j = 0; j < 2*numPoints; j++)
                        {
                            config.Shape.Points.Add(xy[j]);
                        }
                        this.ChartCanvas.Children.Add(config.Shape);
                    }
                }
            }
        }

        public bool IsAnyValueBiggerThanZero(DataSeries series)
        {
            bool result = false;
            int numPoints = series.Count();

            for (int i = 0; i < numPoints; i++)
            {
                if (series[i].Value > 0)
                {
                    result = true;  
                    break;
                }
            }
            return result;
        }
    }
}
