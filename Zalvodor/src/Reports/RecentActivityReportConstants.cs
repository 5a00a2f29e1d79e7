/*
 * Holds string constants that name the parameters and data sets of the recent activity report, in
 * blocks split by blank lines. The class has no other members, and its values fit the name
 * argument of ReportExtensions.AddParameter and AddDataSource. Each constant name is mostly its
 * value in upper snake case, but the values are what count and must stay exactly as written.
 */
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;

namespace Zalvodor.Reports
{
    /// <summary>
    /// These are public const fields, so their values are copied into any calling assembly at
    /// compile time. Changing a value takes effect in those callers only after they are rebuilt.
    /// </summary>
    public class RecentActivityReportConstants
    {
        /// <summary>
        /// This value equals the base name of RecentActivityReport.rdlc, which is named in the
        /// ActivityMonitorDataSet summary.
        /// </summary>
        public const string REPORT_NAME                             = "RecentActivityReport";

        /// <summary>
        /// From here down to AVAILABLE_RESOURCES_USED_BY_ZALVODOR the values are parameter names.
        /// Each is matched as written, so do not reformat a value to fit its constant's name.
        /// </summary>
        public const string REPORT_TITLE                            = "ReportTitle";
        public const string PRODUCT                                 = "Product";
        public const string SYSTEM_PERFORMANCE_IMPROVEMENT_HEADER   = "SystemPerformanceImprovementHeader";
        public const string SYSTEM_PERFORMANCE_IMPROVEMENT_DESCRIPTION = "SystemPerformanceImprovementDescription";
        public const string FRAGMENTS_PREVENTED_OR_ELIMINATED_IMPROVEMENT_TEXT = "FragmentsPreventedOrEliminatedImprovementText";

        /// <summary>
        /// The constant name splits words that the value joins. For example,
        /// INTELLI_MEMORY_CACHING_TEXT maps to "IntelliMemoryCachingText", so deriving a value from
        /// its constant name would not give the right string.
        /// </summary>
        public const string INTELLI_MEMORY_CACHING_TEXT             = "IntelliMemoryCachingText";
        public const string IMPROVED_DRIVE_LIFESPAN                 = "ImprovedDriveLifespan";

        public const string INTELLI_MEMORY_CACHING_HEADER           = "IntelliMemoryCachingHeader";
        public const string INTELLI_MEMORY_TECHNOLOGY_DESCRIPTION   = "IntelliMemoryTechnologyDescription";
        public const string IO_READS_FROM_CACHE_TEXT                = "IOReadsFromCacheText";
        public const string IO_READS_FROM_DISK_TEXT                 = "IOReadsFromDiskText";
        /// <summary>
        /// The percent names are separate entries from the count names above.
        /// IO_READS_FROM_CACHE_TEXT and IO_READS_FROM_CACHE_PERCENT_TEXT are two distinct names,
        /// not one name with a suffix added.
        /// </summary>
        public const string IO_READS_FROM_CACHE_PERCENT_TEXT        = "IOReadsFromCachePercentText";
        public const string IO_READS_FROM_DISK_PERCENT_TEXT         = "IOReadsFromDiskPercentText";
        public const string TOTAL_IO_READS_TEXT                     = "TotalIOReadsText";

        public const string AVERAGE_IO_STATS_DESCRIPTION            = "AverageIOStatsDescription";
        /// <summary>
        /// AVERAGE_IO_TIME_IMPROVEMENT has a percent text partner, while
        /// AVERAGE_IO_PER_SECOND_IMPROVEMENT pairs with a plain text name. These suffixes differ
        /// from block to block, so check each value and do not assume a pattern.
        /// </summary>
        public const string AVERAGE_IO_TIME_IMPROVEMENT             = "AverageIOTimeImprovement";
        public const string AVERAGE_IO_TIME_IMPROVEMENT_PERCENT_TEXT= "AverageIOTimeImprovementPercentText";
        public const string AVERAGE_IO_TIME                         = "AverageIOTime";
        public const string AVERAGE_IO_TIME_TEXT                    = "AverageIOTimeText";
        public const string AVERAGE_IO_TIME_UNIT                    = "AverageIOTimeUnit";
        public const string AVERAGE_IO_PER_SECOND_IMPROVEMENT       = "AverageIOPerSecondImprovement";
        public const string AVERAGE_IO_PER_SECOND_IMPROVEMENT_TEXT  = "AverageIOPerSecondImprovementText";
        public const string AVERAGE_IO_PER_SECOND                   = "AverageIOPerSecond";
        public const string AVERAGE_IO_PER_SECOND_TEXT              = "AverageIOPerSecondText";
        public const string AVERAGE_IO_THROUGHPUT_IMPROVEMENT       = "AverageIOThroughputImprovement";
        public const string AVERAGE_IO_THROUGHPUT_IMPROVEMENT_PERCENT_TEXT = "AverageIOThroughputImprovementPercentText";
        public const string AVERAGE_IO_THROUGHPUT                   = "AverageIOThroughput";
        public const string AVERAGE_IO_THROUGHPUT_TEXT              = "AverageIOThroughputText";
        public const string AVERAGE_IO_THROUGHPUT_UNIT              = "AverageIOThroughputUnit";

        public const string FRAGMENTATION_ELIMINATED_HEADER         = "FragmentationEliminatedHeader";
        public const string FRAGMENTATION_ELIMINATED_DESCRIPTION    = "FragmentationEliminatedDescription";
        public const string PREVENTED_BY_INTELLI_WRITE              = "PreventedByIntelliWrite";
        public const string PREVENTED_BY_INTELLI_WRITE_PERCENT      = "PreventedByIntelliWritePercent";
        public const string ELIMINATED_BY_INSTANT_DEFRAG            = "EliminatedByInstantDefrag";
        public const string ELIMINATED_BY_INSTANT_DEFRAG_PERCENT    = "EliminatedByInstantDefragPercent";
        public const string ELIMINATED_BY_DEFRAGMENTATION           = "EliminatedByDefragmentation";
        public const string ELIMINATED_BY_DEFRAGMENTATION_PERCENT   = "EliminatedByDefragmentationPercent";
        public const string TOTAL_FRAGMENTATION_HANDLED             = "TotalFragmentationHandled";

        public const string AVAILABLE_RESOURCES_USED_HEADER         = "AvailableResourcesUsedHeader";
        /// <summary>
        /// The underscore in this value breaks the pattern of the other values, but it is part of
        /// the name as written. Removing it makes the constant refer to a different name.
        /// </summary>
        public const string AVAILABLE_RESOURCES_DESCRIPTION         = "AvailableResources_Description";
        public const string AVAILABLE_RESOURCES_USED_BY_ZALVODOR   = "AvailableResourcesUsedByZalvodor";

        /// <summary>
        /// This value equals the table name given to ActivityMonitorDataSet.ChartsDataTable, so
        /// that table's name and this data set name agree.
        /// </summary>
        public const string DS_CHARTS                               = "Charts";
        public const string DS_REPORT_LOGO                          = "ReportLogo";

    }
}
