using System;
using System.Windows;
using System.Windows.Media;

namespace Zalvodor.Charts
{
    public abstract class BaseChartSeries<T> : IChartSeries
    {
        public T Shape { get; protected set; }

        /// <summary>
        /// Color of the line / figure. Refers to Stroke property of any UIElement
        /// </summary>
        public Brush Color
        {
            get
            {
                return ((Shape as System.Windows.Shapes.Shape).Stroke);
            }
            set
            {
                (Shape as System.Windows.Shapes.Shape).Stroke = value;
            }
        }

        /// <summary>
        /// Stroke Thickness of dataseries. Refers to StrokeThickness property of any UIElement
        /// </summary>
        public double StrokeThickness
        {
            get
            {
                return ((Shape as System.Windows.Shapes.Shape).StrokeThickness);
            }
            set
            {
                (Shape as System.Windows.Shapes.Shape).StrokeThickness = value;
            }
        }

        public BaseChartSeries()
        {
            Shape = Activator.CreateInstance<T>();
            StrokeThickness = 1.0;
            Color = Brushes.Black;
        }
    }
}
