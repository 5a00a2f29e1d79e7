/*
 * Declares, as public compile-time string constants, the names that a dashboard report and its
 * fields go by. The benefits section covers total, read and write I/O counts and percentages, I/O
 * time saved, fragments prevented and consolidation figures. An I/O performance section gives
 * averages, minimums and maximums, and a benefit analysis section holds chart titles. The class
 * has no state or behaviour, and being public it can be referenced from other assemblies. Because
 * const values are copied into callers at compile time, a changed string reaches them only after
 * they are rebuilt.
 */
namespace Zalvodor.Reports
{
    public class DashBoardReportConstants
    {
        //Report Definitions
        public const string REPORT_NAME = "DashboardReport";
        /// <summary>
        /// Holds the same text as BenefitAnalyzerReportConstants.PRODUCT, so the two are equal
        /// strings wherever only the text is compared.
        /// </summary>
        public const string PRODUCT = "Product";
        public const string REPORT_DATE_RANGE = "DateRangeString";

        //Benefit section
        public const string BENEFITS_TITLE = "BenefitsTitle";
        public const string IO_ELIM_TITLE = "IOEliminatedTitle";

        public const string BENEFITS_TITLE_TOTALIO = "TotalIOTitle";
        public const string BENEFITS_TITLE_READIO = "ReadIOTitle";
        public const string BENEFITS_TITLE_WRITEIO = "WriteIOTitle";
        
        public const string BENEFITS_TOTALIO_COUNT = "TotalIOCount";
        
        public const string BENEFITS_READIO_COUNT = "ReadIOCount";
        public const string BENEFITS_READIO_PCT = "ReadIOPct";

        public const string BENEFITS_WRITEIO_COUNT = "WriteIOCount"; 
        public const string BENEFITS_WRITEIO_PCT = "WriteIOPct"; 

        public const string BENEFITS_IOTIME_SAVE_TITLE = "IOTimeSavedTitle";
        public const string BENEFITS_IOTIME_SAVE = "IOTimeSaved";

        public const string BENEFITS_FSOPT_TITLE = "FSOPTTitle";

        public const string BENEFITS_FRAGS_PREV_TITLE = "FragsPrevTitle";
        public const string BENEFITS_FRAGS_PREV = "FragsPrevented";

        public const string BENEFITS_FS_CONSOLIDATED_TITLE = "FSConsolidatedTitle";
        public const string BENEFITS_FS_CONSOLIDATED = "FSConsolidated";

        //I/O performance
        public const string IOPERF_TITLE = "T1_IOPerfTitle";

        /// <summary>
        /// Each I/O performance metric is a title plus Avg, Min and Max names, with a "T1_" prefix
        /// on the value that the constant names leave out. The available and used memory groups
        /// below follow the same four-name shape.
        /// </summary>
        public const string IOPERF_IOPS_TITLE = "T1_IOPS_Title";
        public const string IOPERF_IOPS_AVG = "T1_IOPS_Avg";
        public const string IOPERF_IOPS_MIN = "T1_IOPS_Min";
        public const string IOPERF_IOPS_MAX = "T1_IOPS_Max";


        public const string IOPERF_MBPS_TITLE = "T1_MBPS_Title";
        public const string IOPERF_MBPS_AVG = "T1_MBPS_Avg";
        public const string IOPERF_MBPS_MIN = "T1_MBPS_Min";
        public const string IOPERF_MBPS_MAX = "T1_MBPS_Max";


        public const string IOPERF_IORT_TITLE = "T1_IORT_Title";
        public const string IOPERF_IORT_AVG = "T1_IORT_Avg";
        public const string IOPERF_IORT_MIN = "T1_IORT_Min";
        public const string IOPERF_IORT_MAX = "T1_IORT_Max";

        public const string IOPERF_RDWRT_TITLE = "T1_RD_WRT_Title";
        /// <summary>
        /// A single read/write percentage name stands beside its title here, with no Avg, Min or
        /// Max variants.
        /// </summary>
        public const string IOPERF_RDWRT = "T1_RD_WRT_PCT";


        public const string IOPERF_WRKLD_TITLE = "T1_TotalWrkLd_Title";
        public const string IOPERF_WRKLD = "T1_TotalWrkLd";
        
        public const string IOPERF_MEM_USAGE_TITLE = "T1_MEM_USAGE_Title";
        public const string IOPERF_TOT_MEM_TITLE = "T1_MEM_Total_Title";
        public const string IOPERF_TOT_MEM = "T1_MEM_Total";
        public const string IOPERF_DATA_FRM_CSH_TITLE = "T1_DATA_FRM_CSH_Title";
        public const string IOPERF_DATA_FRM_CSH = "T1_DATA_FRM_CSH";

        public const string IOPERF_AVAIL_MEM_TITLE = "T1_AVAIL_MEM_Title";
        public const string IOPERF_AVAIL_MEM_AVG = "T1_AVAIL_MEM_Avg";
        public const string IOPERF_AVAIL_MEM_MIN = "T1_AVAIL_MEM_Min";
        public const string IOPERF_AVAIL_MEM_MAX = "T1_AVAIL_MEM_Max";


        public const string IOPERF_USED_MEM_TITLE = "T1_USED_MEM_Title";
        public const string IOPERF_USED_MEM_AVG = "T1_USED_MEM_Avg";
        public const string IOPERF_USED_MEM_MIN = "T1_USED_MEM_Min";
        public const string IOPERF_USED_MEM_MAX = "T1_USED_MEM_Max";

        //Benefit Analysis section
        public const string ANALT_TITLE = "T2_ANALT_Title";
        /// <summary>
        /// Unlike its neighbours, this value has no "T2_" or "T3_" prefix and names a chart data
        /// set rather than a title.
        /// </summary>
        public const string CHARTS_DS = "ChartsDataSet";

        public const string ANALT_TOTAL_IO_ELIM_TITLE = "T2_TotalIOElimChart_Title";

        /// <summary>
        /// The value reads "ReadUIElim" where the other read and write names use "IO". Matching is
        /// by exact text, so the string must stay as written even if the constant is renamed.
        /// </summary>
        public const string ANALT_READ_IO_ELIM_TITLE = "T3_ReadUIElimTitle";
        public const string ANALT_READ_IO_ELIM_PCT_TITLE = "T3_ReadIOElimPctTitle";
        public const string ANALT_WRITE_IO_ELIM_TITLE = "T3_WriteIOElimTitle";
        public const string ANALT_WRITE_IO_ELIM_PCT_TITLE = "T3_WriteIOElimPctTitle";

        public const string ANALT_IO_TIME_SAVED_TITLE = "T3_IOTimeSavedTitle";
        public const string ANALT_FRAGS_PREV_TITLE = "T3_FragsPreventedTitle";
        public const string ANALT_IOPS_TITLE = "T3_IOPSTitle";
        public const string ANALT_THROUGHPUT_MBPS_TITLE = "T3_ThroughputMBPS";
        public const string ANALT_IORT_TITLE = "T3_IORTTitle";
        public const string ANALT_RDWRT_PCT_TITLE = "T3_RDWRTTitle";
        public const string ANALT_THROUGHPUT_GB_TITLE = "T3_ThroughputGBTitle";
        public const string ANALT_DATA_FRM_CSH_TITLE = "T3_DataFromCshTitle";

        /// <summary>
        /// These generic average, minimum and maximum labels carry no section prefix, so one set
        /// can serve every Avg, Min and Max group above.
        /// </summary>
        public const string TEXTLABEL_AVG= "LABEL_AVG";
        public const string TEXTLABEL_MIN = "LABEL_MIN";
        public const string TEXTLABEL_MAX = "LABEL_MAX";
    }

}
