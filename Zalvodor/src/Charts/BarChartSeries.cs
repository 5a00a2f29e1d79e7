/*
 * Series styling for bar charts. The 2D class stores its fill and points on the Polyline that its
 * base class holds, and the 3D class adds side and top brushes for the extra faces.
 */
using System.Windows.Media;
using System.Windows.Shapes;

namespace Zalvodor.Charts
{
    public class BarChartSeries2D : BaseChartSeries<Polyline>
    {
        public Brush FillColor
        {
            get { return Shape.Fill; }
            set { Shape.Fill = value; }
        }
        public double BorderThickness { get; set; }
        public Brush BorderColor { get; set; }
        public double BarWidth { get; set; }

        public virtual PointCollection Points
        {
            get { return Shape.Points; }
            set { Shape.Points = value; }
        }


        public BarChartSeries2D()
            : base()
        {
            // Fill starts as the Color value taken from BaseChartSeries.
            this.FillColor = this.Color; 
        }
    }


    public class BarChartSeries3D : BarChartSeries2D
    {
        public Brush BarSideBrush { get; set; }
        public Brush BarTopBrush { get; set; }

        public BarChartSeries3D()
            : base()
        {
        }
    }
}
