using System;
using System.Globalization;
using System.Threading;
using Xunit;
using Zalvodor.ViewModels;

namespace Zalvodor.Tests
{
    /// <summary>
    /// The benefit analysis screen: the before/after figures it derives from the engine's measures.
    /// </summary>
    public class BenefitAnalysisTests
    {
        private static T InvariantCulture<T>(Func<T> read)
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try { return read(); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }

        private static string[] Figures(BeforeAndAfterDetailsViewModel details)
        {
            return InvariantCulture(() => new[] { details.Before, details.After, details.Improved });
        }

        // I/Os to the drive and the response time (microseconds) as the engine counts them; I/Os per
        // second are worked out from the response time, the workload (KB) is shown in its largest unit.
        [Theory]
        [InlineData("IosToDrive", 1234567UL, 1000000UL, "1,234,567", "1,000,000", "19%")]
        [InlineData("IoResponseTime", 2500UL, 2000UL, "2.50 ms", "2.00 ms", "25%")]
        [InlineData("Iops", 2500UL, 2000UL, "400", "500", "25%")]
        [InlineData("TotalThroughput", 512UL, 768UL, "512 KB", "768 KB", "50%")]
        [InlineData("TotalThroughput", 3145728UL, 2048UL, "3 GB", "2 MB", "0%")]
        [InlineData("Iops", 0UL, 2000UL, "0", "500", "0%")]
        public void Measured_figures(string item, ulong before, ulong after, string beforeText, string afterText, string improved)
        {
            BeforeAndAfterDetailsViewModel details =
                item == "IosToDrive" ? new IosToDriveDetailsViewModel(before, after) :
                item == "IoResponseTime" ? new IoReponseTimeDetailsViewModel(before, after) :
                item == "Iops" ? (BeforeAndAfterDetailsViewModel)new IopsDetailsViewModel(before, after) :
                new TotalThroughputDetailsViewModel(before, after);

            Assert.Equal(new[] { beforeText, afterText, improved }, Figures(details));
        }

        [Fact]
        public void Kilobytes_per_io_and_ios_per_gigabyte_come_from_the_ios_and_the_workload()
        {
            var ios = new IosToDriveDetailsViewModel(1000, 500);
            var workload = new TotalThroughputDetailsViewModel(8000, 8000);

            Assert.Equal(new[] { "8", "16", "100%" }, Figures(new KbPerIoDetailsViewModel(ios, workload)));
            Assert.Equal(new[] { "131,072", "65,536", "100%" }, Figures(new IosPerGigDetailsViewModel(ios, workload)));
            // no I/Os or no workload measured: no figure instead of a division by zero
            Assert.Equal(new[] { "0", "0", "0%" }, Figures(new KbPerIoDetailsViewModel(new IosToDriveDetailsViewModel(0, 0), workload)));
            Assert.Equal(new[] { "0", "0", "0%" }, Figures(new IosPerGigDetailsViewModel(ios, new TotalThroughputDetailsViewModel(0, 0))));
        }
    }
}
