/*
 * Derives I/O operations per gigabyte of workload from an I/O-count model and a throughput model.
 * It computes both values once, when it is constructed, by calling the parameterless base
 * constructor and then overwriting the stored values.
 */
namespace Zalvodor.ViewModels
{
    public class IosPerGigDetailsViewModel : BeforeAndAfterDetailsViewModel
    {
        private BeforeAndAfterDetailsViewModel _detailsIos;
        private TotalThroughputDetailsViewModel _detailsWorkload;

        public IosPerGigDetailsViewModel(BeforeAndAfterDetailsViewModel detailsIos, TotalThroughputDetailsViewModel detailsWorkload)
        {
            _detailsIos = detailsIos;
            _detailsWorkload = detailsWorkload;

            // Multiplying before dividing keeps precision in integer math: 500 I/Os over exactly
            // one gigabyte of workload gives 500. A zero workload yields 0 instead of dividing by
            // zero.
            _beforeValue = detailsWorkload.BeforeValueInKb > 0 ? detailsIos.BeforeValue * KB_IN_A_GB / detailsWorkload.BeforeValueInKb : 0;
            _afterValue = detailsWorkload.AfterValueInKb > 0 ? detailsIos.AfterValue * KB_IN_A_GB / detailsWorkload.AfterValueInKb : 0;
        }

        public override double GetImprovedPercentValue()
        {
            return GetImprovedPercent(_afterValue, _beforeValue, _afterValue);
        }

        public override string NumberFormat { get { return "{0:#,###0}"; } }
    }
}
