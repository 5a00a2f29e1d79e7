/*
 * Shows a kilobyte total before and after, scaled into KB, MB or GB. Each side picks its own unit
 * from its own size, so the two sides can end up in different units. The raw kilobyte counts are
 * exposed so the IOs-per-GB model can divide by them.
 */
using Zalvodor.Properties;

namespace Zalvodor.ViewModels
{
    public class TotalThroughputDetailsViewModel : BeforeAndAfterDetailsViewModel
    {
        enum ByteUnit
        {
            Kilobytes = 0,
            Megabytes,
            Gigabytes
        }

        private ulong ConvertKbToByteUnit(ulong kb, ByteUnit unit)
        {
            // The divisors are indexed by the enum, so their order must match Kilobytes,
            // Megabytes, Gigabytes.
            ulong[] units = { 1, KB_IN_A_MB, KB_IN_A_GB };
            return kb / units[(int)unit];
        }

        private ByteUnit GetUnit(ulong val)
        {
            // Values below KB_IN_A_MB map to Kilobytes, and values below KB_IN_A_GB map to
            // Megabytes. Any larger value falls through to Gigabytes.
            ulong[] units = { KB_IN_A_MB, KB_IN_A_GB };
            for(int i = 0; i < units.Length; ++i)
                if (val < units[i])
                    return (ByteUnit)i;

            return ByteUnit.Gigabytes;
        }

        private string GetUnitString(ulong val)
        {
            // These suffixes are indexed by the enum and must stay in the same order as it.
            string[] units = { " KB", " MB", " GB" };
            return units[(int)GetUnit(val)];
        }

        public TotalThroughputDetailsViewModel(ulong before, ulong after)
            : base(before, after, Resources.BenefitAnalyzer_IoAmountDone, Resources.BenefitAnalyzer_TotalThroughput, Resources.BenefitAnalyzer_TotalThroughputImprovement, "/Images/Throughput3.png", "")
        {
        }
        public override string BeforeUnit { get { return GetUnitString(_beforeValue); } }
        public override string AfterUnit { get { return GetUnitString(_afterValue); } }
        public ulong BeforeValueInKb { get { return _beforeValue; } }
        public ulong AfterValueInKb { get { return _afterValue; } }

        public override double GetImprovedPercentValue()
        {
            return GetImprovedPercent(_beforeValue, _afterValue, _beforeValue);
        }

        public override string Before
        {
            get
            {
                // Integer division truncates the shown figure, so one and a half megabytes worth
                // of kilobytes displays as "1" followed by " MB".
                return string.Format(NumberFormat, ConvertKbToByteUnit(_beforeValue, GetUnit(_beforeValue))) + BeforeUnit;
            }
        }
        public override string After
        {
            get
            {
                return string.Format(NumberFormat, ConvertKbToByteUnit(_afterValue, GetUnit(_afterValue))) + AfterUnit;
            }
        }
    }
}
