/*
 * Renders a chart control off screen inside a PrintChartControl host and returns it encoded as BMP
 * bytes for reports. Each generator puts the chart in the host's grid, sets the data context, lays
 * it out at a fixed width with a provisional height of 800, arranges again at the chart's actual
 * height, supplies the data, forces layout, and rasterizes at 96 DPI. The two generators differ
 * only in width, 596 for the ...2 form and 696 for the other. XamlClone copies an element by
 * round-tripping it through XAML text.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using Zalvodor.Charts;
using Zalvodor.Contracts;
using Zalvodor.UserControls;

namespace Zalvodor.Utils
{
    public static class PrintHelper
    {
        /// <summary>
        /// Wraps the single series in a one-item list for the list-based overload; the ...2 wrapper
        /// below does the same.
        /// </summary>
        public static byte[] GenerateBitmapForReport(IChartControl printChart, DataSeries dataSeries, object dataContext)
        {
            List<DataSeries> data = new List<DataSeries>();
            data.Add(dataSeries);
            return GenerateBitmapForReport(printChart, data, dataContext);
        }
        public static byte[] GenerateNarrowBitmapForReport(IChartControl printChart, DataSeries dataSeries, object dataContext)
        {
            List<DataSeries> data = new List<DataSeries>();
            data.Add(dataSeries);
            return GenerateNarrowBitmapForReport(printChart, data, dataContext);
        }

        // the following version supposed to generate a bitmap large enough for charts
        // ie. 600ish wide vs 700ish wide
        private static byte[] GenerateNarrowBitmapForReport(IChartControl printChart, List<DataSeries> data, object dataContext)
        {
            // Narrower variant of GenerateBitmapForReport; every step matches it except the fixed
            // width.
            var printRoot = new PrintChartControl();
            // A WPF element can have only one visual parent, so the chart passed in must not
            // already sit in another panel.
            printRoot.contentGrid.Children.Add(printChart as FrameworkElement);
            printRoot.DataContext = dataContext;

            Size printableArea = new Size(596,800);

            // The first pass at 800 high gives the chart an ActualHeight; the second Arrange
            // shrinks the host to that height, so a chart laid out 430 high yields a 596×430
            // bitmap with no blank band.
            printRoot.Measure(printableArea);
            printRoot.Arrange(new Rect(printableArea));
            printableArea = new Size(596, (printChart as FrameworkElement).ActualHeight);
            printRoot.Arrange(new Rect(printableArea));

            // With null data the chart keeps whatever data it already holds; UpdateLayout after
            // this makes the new data count before rendering.
            if (data != null)
            {
                printChart.ProvideChartData(data);
            }

            printRoot.UpdateLayout();

            byte[] imageBits;

            BitmapEncoder encoder = new BmpBitmapEncoder();
            RenderTargetBitmap rtf = RenderVisualToBitmap(printRoot, printableArea.Width, printableArea.Height);

            // Save leaves the stream position at the end, so the seek back to 0 is needed before
            // copying the whole stream into the array.
            using (MemoryStream imgStream = new MemoryStream())
            {
                encoder.Frames.Add(BitmapFrame.Create(rtf));
                encoder.Save(imgStream);

                imageBits = new byte[imgStream.Length];
                imgStream.Seek(0, SeekOrigin.Begin);
                imgStream.Read(imageBits, 0, imageBits.Length);
            }

            return imageBits;
        }

        public static byte[] GenerateBitmapForReport(IChartControl printChart, List<DataSeries> data, object dataContext)
        {
            var printRoot = new PrintChartControl();
            printRoot.contentGrid.Children.Add(printChart as FrameworkElement);
            printRoot.DataContext = dataContext;

            Size printableArea = new Size(696, 800);

            printRoot.Measure(printableArea);
            printRoot.Arrange(new Rect(printableArea));
            printableArea = new Size(696, (printChart as FrameworkElement).ActualHeight);
            printRoot.Arrange(new Rect(printableArea));

            if (data != null)
            {
                printChart.ProvideChartData(data);
            }

            printRoot.UpdateLayout();

            byte[] imageBits;

            BitmapEncoder encoder = new BmpBitmapEncoder();
            RenderTargetBitmap rtf = RenderVisualToBitmap(printRoot, printableArea.Width, printableArea.Height);

            using (MemoryStream imgStream = new MemoryStream())
            {
                encoder.Frames.Add(BitmapFrame.Create(rtf));
                encoder.Save(imgStream);

                imageBits = new byte[imgStream.Length];
                imgStream.Seek(0, SeekOrigin.Begin);
                imgStream.Read(imageBits, 0, imageBits.Length);
            }

            return imageBits;
        }

        public static RenderTargetBitmap RenderVisualToBitmap(Visual visual, double width, double height)
        {
            // At 96 DPI one pixel equals one device-independent unit, so the bitmap's pixel size
            // equals the width and height, truncated to whole pixels by the int casts.
            var rtf = new RenderTargetBitmap((int) width, (int) height, 96, 96, PixelFormats.Default);
            rtf.Render(visual);
            return rtf;
        }

        public static FrameworkElement XamlClone(FrameworkElement source)
        {
            // The result is a new element tree without a parent, so it can be placed in another
            // container.
            string elementString = XamlWriter.Save(source);
            var stringReader = new StringReader(elementString);
            var xmlReader = new XmlTextReader(stringReader);
            // Load the xaml file.
            return (FrameworkElement) XamlReader.Load(xmlReader);
        } 
    }
}
