/*
 * Shows average I/O response time before and after, dividing the stored raw values by 1000 for
 * display while the improvement percentage uses the raw values.
 */
using Zalvodor.Properties;

namespace Zalvodor.ViewModels
{
    public class IoReponseTimeDetailsViewModel : BeforeAndAfterDetailsViewModel
    {
        public IoReponseTimeDetailsViewModel(ulong before, ulong after)
            : base(before, after, Resources.BenefitAnalyzer_IoResponseTime, Resources.BenefitAnalyzer_AverageIoTime, Resources.BenefitAnalyzer_AvgIoResponseTimeImprovement, "/Images/StopWatch.png", " ms")
        {
        }

        public override double GetImprovedPercentValue()
        {
            // Arguments go in after, before, after order, the reverse of the throughput and
            // KB-per-I/O models.
            return GetImprovedPercent(_afterValue, _beforeValue, _afterValue);
        }

        public override string Before
        {
            get
            {
                // A stored 2500 becomes 2.5 and is shown as "2.50 ms"; After scales the same way.
                double val = ((double)_beforeValue) / 1000;
                return string.Format("{0:0.00}{1}", val, _unit);
            }
        }
        public override string After
        {
            get
            {
                double val = ((double)_afterValue) / 1000;
                return string.Format("{0:0.00}{1}", val, _unit);
            }
        }
    }
}
