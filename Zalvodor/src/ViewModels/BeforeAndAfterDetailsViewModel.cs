/*
 * Provides before-and-after rows for a benefit display. The abstract base stores two counts with
 * their labels, icon and unit, formats them through an overridable NumberFormat, and turns a
 * subclass's GetImprovedPercentValue into a whole-percent string. IosToDriveDetailsViewModel fills
 * the base for I/Os sent to the drive, groups the digits of its numbers, and measures improvement
 * as the drop from before to after relative to before.
 */
namespace Zalvodor.ViewModels
{
    using System;
    using Zalvodor.Utils;
    using Properties;

    public abstract class BeforeAndAfterDetailsViewModel
    {
        protected const ulong KB_IN_A_MB = 1024;
        protected const ulong KB_IN_A_GB = KB_IN_A_MB * 1024;

        protected string _item;

        protected ulong _beforeValue;

        protected ulong _afterValue;

        protected string _valueLabel;

        protected string _improvedPercentLabel;

        protected string _icon;

        protected string _unit;

        /// <summary>
        /// Leaves every field at its default, so the values are 0 and the strings null; Before then
        /// shows "0", and each label is only the resource suffix.
        /// </summary>
        public BeforeAndAfterDetailsViewModel() { }

        public BeforeAndAfterDetailsViewModel(ulong before, ulong after, string name, string valueLabel, string improvedPercentLabel, string icon, string unit = "")
        {
            _beforeValue = before;
            _afterValue = after;
            _item = name;
            _valueLabel = valueLabel;
            _improvedPercentLabel = improvedPercentLabel;
            _icon = icon;
            _unit = unit;
        }

        public ulong BeforeValue
        {
            get { return _beforeValue; }
        }

        public ulong AfterValue
        {
            get { return _afterValue; }
        }

        public virtual string BeforeUnit
        {
            get { return _unit; }
        }

        public virtual string AfterUnit
        {
            get { return _unit; }
        }

        public string ItemName
        {
            get { return _item; }
        }

        public virtual string NumberFormat
        {
            get { return "{0}"; }
        }

        public string BeforeLabel
        {
            get { return _valueLabel + Zalvodor.Properties.Resources.BenefitAnalyzer_Before; }
        }

        public string AfterLabel
        {
            get { return _valueLabel + Zalvodor.Properties.Resources.BenefitAnalyzer_After; }
        }

        public string ImprovedPercentLabel
        {
            get { return _improvedPercentLabel; }
        }

        public string Icon
        {
            get { return _icon; }
        }

        public virtual string Before
        {
            get
            {
                return String.Format(NumberFormat, BeforeValue) + BeforeUnit;
            }
        }

        public virtual string After
        {
            get
            {
                return String.Format(NumberFormat, AfterValue) + AfterUnit;
            }
        }

        public virtual bool IsPercentImprovementVisible
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Rounds to a whole number with no decimals; for example, 33.33 gives "33%".
        /// </summary>
        public string Improved
        {
            get
            {
                double improvedPercent = GetImprovedPercentValue();

                return String.Format("{0:0}", improvedPercent) + "%";
            }
        }

        public abstract double GetImprovedPercentValue();
        
        /// <summary>
        /// Returns 0 when there is no gain (high not above low) or when baseValue is 0, which also
        /// keeps the division from producing infinity or NaN; otherwise returns the gain as a
        /// percent of baseValue.
        /// </summary>
        protected double GetImprovedPercent(double low, double high, double baseValue)
        {
            if (high <= low || baseValue == 0)
            {
                return 0;
            }

            return 100.0 * (high - low) / baseValue;
        }
    }

    public class IosToDriveDetailsViewModel : BeforeAndAfterDetailsViewModel
    {
        public IosToDriveDetailsViewModel(ulong before, ulong after)
            : base(before, after, Zalvodor.Properties.Resources.BenefitAnalyzer_IosToDrive, Zalvodor.Properties.Resources.BenefitAnalyzer_IosToDrive,
            Zalvodor.Properties.Resources.BenefitAnalyzer_IosSaved, "/Images/Disk_icon.png", "")
        { }

        public override string NumberFormat
        {
            get
            {
                // In a culture that groups with commas, 1234567 shows as "1,234,567"; the final 0
                // in the pattern makes a zero print as "0" rather than as empty text.
                return "{0:#,###0}"; // Add comma for digit greater than 1000
            }
        }

        public override double GetImprovedPercentValue()
        {
            // Before is the larger side here: before 1000 and after 750 give 100 × 250 / 1000 =
            // 25, shown as "25%"; if after is not below before, the result is 0.
            return GetImprovedPercent(_afterValue, _beforeValue, _beforeValue);
        }
    }
}
