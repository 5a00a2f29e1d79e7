/*
 * Stands in for the real statistics when figures are not available. Every count text shows the
 * localized not-available string, and the percent texts are empty. Every numeric value is zero,
 * including the bar widths. It keeps the base class's empty Update, so refreshing it changes
 * nothing. IntelliMemoryCaching is an extra zero-valued property that the real statistics class
 * does not have.
 */
using Zalvodor.Contracts;
using Zalvodor.Properties;

namespace Zalvodor.ViewModels
{
    public class NAInteliMemoryStats : IntelliMemoryStatsBase, IIntelliMemoryStats
    {
        public string IntelliMemoryCachingText
        {
            get
            {
                return Resources.Common_NA;
            }
        }

        public string IOReadsFromCacheText
        {
            get
            {
                return Resources.Common_NA;
            }
        }

        public double IOReadsFromCachePercent
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// This is empty, unlike the count texts, which show the not-available string.
        /// </summary>
        public string IOReadsFromCachePercentText
        {
            get { return string.Empty; }
        }

        public string IOReadsFromDriveText
        {
            get
            {
                return Resources.Common_NA;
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
            get { return string.Empty; }
        }

        public string TotalIOReadsText
        {
            get
            {
                return Resources.Common_NA;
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
