/*
 * Supplies the selectable time ranges for views. Timeframe pairs a range enum value with its
 * display text. TimeframeHelper builds CollectionViews of these items for binding and converts the
 * second range enum to a day count. GetPriorDays limits the list to the days elapsed since
 * installation, GetNoData lists the ranges without that limit, and NoDataCollectionView holds one
 * placeholder entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalvodor.Core;
using Zalvodor.Properties;
using Zalvodor.Utils;
using System.Windows.Data;

namespace Zalvodor.ViewModels
{
    /// <summary>
    /// Provides a class for select an item from a Time frame of data
    /// </summary>
    public class Timeframe
    {
        /// <summary>
        /// Counts every member of TimeframeEnum, computed once when the type is first used, so it
        /// includes members such as Today as well as the day ranges.
        /// </summary>
        public static int NumTimeFrameDays = Enum.GetValues(typeof (TimeframeEnum)).Length;

        public TimeframeEnum TimeFrame { get; set; }
        public TimeframeEnum2 TimeFrame2 { get; set; }
        public string TimeframeText { get; set; }
        /// <summary>
        /// Returning the text lets a bound list or combo box show the label without a template.
        /// </summary>
        public override string ToString()
        {
            return TimeframeText;
        }

        /// <summary>
        /// The hash depends on TimeframeText only, so a Timeframe whose text is null throws when it
        /// is hashed.
        /// </summary>
        public override int GetHashCode()
        {
            return TimeframeText.GetHashCode();
        }
    }

    public static class TimeframeHelper
    {
        internal static CollectionView GetPriorDays(DateTime installDate)
        {
            // Subtracting the install date from today's midnight gives a fractional day count, so
            // an install time during a day shortens the result.
            var numDays = (DateTime.Today - installDate).TotalDays;
            // Caps the count at 7 and truncates it. Installing 3 days and 6 hours before midnight
            // today gives 3.25, then 3. An install later than today's midnight gives a negative
            // fraction, which truncates to 0.
            var maxDays = (TimeframeEnum)(numDays >= 7 ? 7 : (int)numDays);
            LogHelper.Log(LogLevel.Debug, string.Format("Installation Date: {0:G}  Today: {1:d} Num Days: {2} ({3})",
                installDate, DateTime.Today, maxDays, (int)maxDays));

            var prevDaysList = new List<Timeframe>();

            // Adds one entry for each enum value from PreviousDay up to maxDays by underlying
            // integer value, so the list grows with the days since installation.
            for (TimeframeEnum i = TimeframeEnum.PreviousDay; (int)i <= (int)maxDays; i++ )
            {
                Timeframe item = null;
                switch (i)
                {
                    case TimeframeEnum.PreviousDay:
                        item = new Timeframe { TimeFrame = i, TimeframeText = Resources.TimeFrame_PreviousDay};
                        break;
                    case TimeframeEnum.Previous2Days:
                        item = new Timeframe { TimeFrame = i, TimeframeText = Resources.TimeFrame_Previous2Days };
                        break;
                    case TimeframeEnum.Previous3Days:
                        item = new Timeframe { TimeFrame = i, TimeframeText = Resources.TimeFrame_Previous3Days };
                        break;
                    case TimeframeEnum.Previous4Days:
                        item = new Timeframe { TimeFrame = i, TimeframeText = Resources.TimeFrame_Previous4Days };
                        break;
                    case TimeframeEnum.Previous5Days:
                        item = new Timeframe { TimeFrame = i, TimeframeText = Resources.TimeFrame_Previous5Days };
                        break;
                    case TimeframeEnum.Previous6Days:
                        item = new Timeframe { TimeFrame = i, TimeframeText = Resources.TimeFrame_Previous6Days };
                        break;
                    case TimeframeEnum.Previous7Days:
                        item = new Timeframe { TimeFrame = i, TimeframeText = Resources.TimeFrame_Previous7Days };
                        break;
                }
                // Values not handled by the switch leave item null and are skipped, so only the
                // seven named ranges can appear.
                if (item != null)
                    prevDaysList.Add(item);
            }

            return new CollectionView(prevDaysList);
        }

        internal static CollectionView GetNoData(){
            var prevDaysList = new List<Timeframe>();

            // Unlike GetPriorDays, this is bounded by the fixed limit 7 with a strict less-than,
            // not by the install date.
            for (TimeframeEnum i = TimeframeEnum.PreviousDay; (int)i < 7; i++ )
            {
                Timeframe item = null;
                switch (i)
                {
                    case TimeframeEnum.PreviousDay:
                        item = new Timeframe { TimeFrame = i, TimeframeText = Resources.TimeFrame_PreviousDay};
                        break;
                    case TimeframeEnum.Previous2Days:
                        item = new Timeframe { TimeFrame = i, TimeframeText = Resources.TimeFrame_Previous2Days };
                        break;
                    case TimeframeEnum.Previous3Days:
                        item = new Timeframe { TimeFrame = i, TimeframeText = Resources.TimeFrame_Previous3Days };
                        break;
                    case TimeframeEnum.Previous4Days:
                        item = new Timeframe { TimeFrame = i, TimeframeText = Resources.TimeFrame_Previous4Days };
                        break;
                    case TimeframeEnum.Previous5Days:
                        item = new Timeframe { TimeFrame = i, TimeframeText = Resources.TimeFrame_Previous5Days };
                        break;
                    case TimeframeEnum.Previous6Days:
                        item = new Timeframe { TimeFrame = i, TimeframeText = Resources.TimeFrame_Previous6Days };
                        break;
                    case TimeframeEnum.Previous7Days:
                        item = new Timeframe { TimeFrame = i, TimeframeText = Resources.TimeFrame_Previous7Days };
                        break;
                }
                if (item != null)
                    prevDaysList.Add(item);
            }

            return new CollectionView(prevDaysList);
        }
        
        #region set
        /// <summary>
        /// Converts the second range enum to a day count, where weeks count as 7 days and 6 months
        /// as 180. Any value not listed, including an undefined cast, falls back to 365.
        /// </summary>
        public static uint AsDays(this TimeframeEnum2 timeframe)
        {
            switch (timeframe)
            {
                case TimeframeEnum2.Previous7Days:
                    return 7;
                case TimeframeEnum2.Previous30Days:
                    return 30;
                case TimeframeEnum2.Previous8Weeks:
                    return 56;
                case TimeframeEnum2.Previous16Weeks:
                    return 112;
                case TimeframeEnum2.Previous6Months:
                    return 180;
                default:
                    return 365;
            }
        }
        #endregion
        

        /// <summary>
        /// One shared, static view holding a single Today entry labelled with the no-data text, for
        /// use when there is nothing to choose from.
        /// </summary>
        internal static readonly CollectionView NoDataCollectionView = new CollectionView(new[] { new Timeframe() { TimeFrame = TimeframeEnum.Today, TimeframeText = Resources.Common_NoData } });
    }
}
