/*
 * An area series that keeps its fill on its Polygon shape. The constructor copies the base stroke
 * colour, black after base(), into that fill.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Zalvodor.Charts
{
    public class AreaChartSeries2D : BaseChartSeries<Polygon>
    {
        public Brush FillColor 
        { 
            get
            {
                return Shape.Fill;
            }
            set
            {
                Shape.Fill = value;
            }
        }

        public AreaChartSeries2D() : base()
        {
            FillColor = Color;
        }
    }
}
