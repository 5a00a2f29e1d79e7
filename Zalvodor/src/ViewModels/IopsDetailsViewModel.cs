/*
 * Shows I/O rates before and after by turning each stored value into operations per second for
 * display. The improvement percentage is computed from the stored values, not from the converted
 * rates.
 */
using Zalvodor.Properties;

namespace Zalvodor.ViewModels
{
    public class IopsDetailsViewModel : BeforeAndAfterDetailsViewModel
    {
        public IopsDetailsViewModel(ulong before, ulong after)
            : base(before, after, Resources.BenefitAnalyzer_Iops, Resources.BenefitAnalyzer_AvgIops, Resources.BenefitAnalyzer_AvgIopsImprovement, "/Images/Throughput3.png", "")
        {
        }
        /// <summary>
        /// Divides one million by the value, so 250 gives 4000. Integer division truncates the
        /// result.
        /// </summary>
        private ulong ConvertReponseTimeToIops(ulong responseTime)
        {
            // For an unsigned value this only catches zero, and it returns 0 instead of dividing
            // by zero.
            if (responseTime <= 0)
                return 0;
            return 1000000 / responseTime;
        }

        public override double GetImprovedPercentValue()
        {
            return GetImprovedPercent(_afterValue, _beforeValue, _afterValue);
        }

        public override string Before
        {
            get
            {
                return ConvertReponseTimeToIops(_beforeValue).ToString();
            }
        }
        public override string After
        {
            get
            {
                return ConvertReponseTimeToIops(_afterValue).ToString();
            }
        }
    }
}
