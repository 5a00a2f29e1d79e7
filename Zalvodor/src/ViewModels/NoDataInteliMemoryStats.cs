/*
 * Stands in for the statistics when there are no readings. Count texts read "0", and percent texts
 * read "0" followed by the localized percent sign. All numeric values and bar widths are zero. It
 * keeps the base class's empty Update, so its values never change.
 */
using Zalvodor.Contracts;

namespace Zalvodor.ViewModels
{
    public class NoDataInteliMemoryStats : IntelliMemoryStatsBase, IIntelliMemoryStats
    {
        public string IntelliMemoryCachingText
        {
            get
            {
                    // Built from the resource percent sign, the same way the real class builds its
                    // fallback text.
                    return "0" + Zalvodor.Properties.Resources.Common_Percent;
            }
        }

        public string IOReadsFromCacheText
        {
            get
            {
                return "0";
            }
        }

        public double IOReadsFromCachePercent
        {
            get
            {
                return 0;
            }
        }

        public string IOReadsFromCachePercentText
        {
            get
            {
                    return "0" + Zalvodor.Properties.Resources.Common_Percent;
            }
        }

        public string IOReadsFromDriveText
        {
            get
            {
                return "0";
            }
        }

        public double IOReadsFromDrivePercent
        {
            get
            {
                return 0;
            }
        }

        public string IOReadsFromDrivePercentText
        {
            get
            {
                    return "0"+ Zalvodor.Properties.Resources.Common_Percent;
            }
        }

        public string TotalIOReadsText
        {
            get
            {
                return "0";
            }
        }

        public double IntelliMemoryCaching
        {
            get
            {
                return 0;
            }
        }

        public double IOReadsFromCachePercentWidth
        {
            get { return 0; }
        }

        public double IOReadsFromDrivePercentWidth
        {
            get { return 0; }
        }
    }
}
