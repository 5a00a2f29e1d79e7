/*
 * Derives average kilobytes per I/O from a workload model and an I/O-count model. It passes zeros
 * to the base constructor and then replaces them with the computed quotients.
 */
using Zalvodor.Properties;

namespace Zalvodor.ViewModels
{
    public class KbPerIoDetailsViewModel : BeforeAndAfterDetailsViewModel
    {
        private BeforeAndAfterDetailsViewModel _detailsIos;
        private BeforeAndAfterDetailsViewModel _detailsWorkload;

        public KbPerIoDetailsViewModel(BeforeAndAfterDetailsViewModel detailsIos, BeforeAndAfterDetailsViewModel detailsWorkload)
            : base(0, 0, Resources.BenefitAnalyzer_KbPerIo, Resources.BenefitAnalyzer_KilobytesPerIo, Resources.BenefitAnalyzer_AvgKbPerIoImprovement, "/Images/icon-io-128.png", "")
        {
            _detailsIos = detailsIos;
            _detailsWorkload = detailsWorkload;
            
            // Integer division truncates, so a workload of 1000 over 300 I/Os gives 3. Zero I/Os
            // yields 0 instead of dividing by zero.
            _beforeValue = detailsIos.BeforeValue > 0 ? detailsWorkload.BeforeValue / detailsIos.BeforeValue : 0;
            _afterValue = detailsIos.AfterValue > 0 ? detailsWorkload.AfterValue / detailsIos.AfterValue : 0;
        }

        public override double GetImprovedPercentValue()
        {
            // Arguments go in before, after, before order, the reverse of the I/O-count models.
            return GetImprovedPercent(_beforeValue, _afterValue, _beforeValue);
        }

        public override string NumberFormat { get { return "{0:#,###0}"; } }
    }
}
