/*
 * Declares, as compile-time string constants, the names that a benefit-analyzer report and its
 * fields go by. They are grouped by the class's own section comments: header, tier 1
 * before-and-after metrics, measurement, settings and time span. The class holds no state and no
 * methods, so callers refer to these names instead of repeating the literals. Each member is
 * const, so its value is copied into any code compiled against it, and a changed value reaches
 * that code only after it is rebuilt.
 */
using System;

namespace Zalvodor.Reports
{
	/// <summary>
	/// A top-level class with no access modifier is internal, so only code in the same assembly can
	/// reference these names.
	/// </summary>
	class BenefitAnalyzerReportConstants
	{
		//Report Definitions
		public const string REPORT_NAME = "BenefitAnalyzerReport";

		//Header Fields
		public const string REPORT_TITLE = "ReportTitle";
		public const string BEFORE_AND_AFTER_HEADER = "BeforeAndAfterHeader";
		public const string INTELLIMEMORY_IMPROVEMENT_HEADER = "IntelliMemoryImprovementHeader";
		public const string PRODUCT = "Product";

		//Tier 1
		public const string IOS_TO_DRIVE_HEADER = "IosToDriveHeader";
		/// <summary>
		/// Most tier 1 metrics come as a group of seven: a section header, before, after and
		/// improvement column headers, and before, after and improvement values. The workload and
		/// IOs-per-gig pairs instead share the single BEFORE_HEADER and AFTER_HEADER names rather
		/// than having headers of their own.
		/// </summary>
		public const string IOS_TO_DRIVE_BEFORE_HEADER = "IosToDriveBeforeHeader";
		public const string IOS_TO_DRIVE_AFTER_HEADER = "IosToDriveAfterHeader";
		public const string IOS_TO_DRIVE_IMPROVEMENT_HEADER = "IosToDriveImprovementHeader";
		public const string IOS_TO_DRIVE_BEFORE = "IosToDriveBefore";
		public const string IOS_TO_DRIVE_AFTER = "IosToDriveAfter";
		public const string IOS_TO_DRIVE_IMPROVEMENT = "IosToDriveImprovement";
		public const string IO_RESPONSE_TIME_HEADER = "IoResponseTimeHeader";
		public const string IO_RESPONSE_TIME_BEFORE_HEADER = "IoResponseTimeBeforeHeader";
		public const string IO_RESPONSE_TIME_AFTER_HEADER = "IoResponseTimeAfterHeader";
		public const string IO_RESPONSE_TIME_IMPROVEMENT_HEADER = "IoResponseTimeImprovementHeader";
		public const string IO_RESPONSE_TIME_BEFORE = "IoResponseTimeBefore";
		public const string IO_RESPONSE_TIME_AFTER = "IoResponseTimeAfter";
		public const string IO_RESPONSE_TIME_IMPROVEMENT = "IoResponseTimeImprovement";
		public const string IOPS_HEADER = "IopsHeader";
		public const string IOPS_BEFORE_HEADER = "IopsBeforeHeader";
		public const string IOPS_AFTER_HEADER = "IopsAfterHeader";
		public const string IOPS_IMPROVEMENT_HEADER = "IopsImprovementHeader";
		/// <summary>
		/// The value carries "Time" though the constant name does not, and the same holds for the
		/// next two. Anything matching on these sees only the string, so renaming the constant
		/// changes nothing there, while editing the value does.
		/// </summary>
		public const string IOPS_BEFORE = "IopsTimeBefore";
		public const string IOPS_AFTER = "IopsTimeAfter";
		public const string IOPS_TIME_IMPROVEMENT = "IopsTimeImprovement";
		public const string THROUGHPUT_HEADER = "ThoughputHeader";
		public const string BEFORE_HEADER = "BeforeHeader";
		public const string WORKLOAD_HEADER = "WorkloadHeader";
		public const string WORKLOAD_BEFORE = "WorkloadBefore";
		public const string IOS_PER_GIG_HEADER = "IosPerGigHeader";
		public const string IOS_PER_GIG_BEFORE = "IosPerGigBefore";
		public const string AFTER_HEADER = "AfterHeader";
		public const string WORKLOAD_AFTER = "WorkloadAfter";
		public const string IOS_PER_GIG_AFTER = "IosPerGigAfter";
		public const string THROUGHPUT_IMPROVEMENT_HEADER = "ThroughputImprovementHeader";
		public const string KB_PER_IO_HEADER = "KbPerIoHeader";
		public const string KB_PER_IO_BEFORE_HEADER = "KbPerIoBeforeHeader";
		public const string KB_PER_IO_BEFORE = "KbPerIoBefore";
		public const string KB_PER_IO_IMPROVEMENT_HEADER = "KbPerIoImprovementHeader";
		public const string KB_PER_IO_IMPROVEMENT = "KbPerIoImprovement";
		public const string KB_PER_IO_AFTER_HEADER = "KbPerIoAfterHeader";
		public const string KB_PER_IO_AFTER = "KbPerIoAfter";


		//Measurement
		public const string VLOCITY_BENEFITS_HEADER = "VlocityBenefitsHeader";
		public const string IOS_CACHED_HEADER = "IosCachedHeader";
		/// <summary>
		/// The value spells out "Fragments" where the constant abbreviates it, and FRAGS_PREVENTED
		/// below does the same.
		/// </summary>
		public const string FRAGS_PREVENTED_HEADER = "FragmentsPreventedHeader";
		public const string IOS_CACHED = "IosCached";
		public const string FRAGS_PREVENTED = "FragmentsPrevented";
		public const string DRIVE_LIFESPAN_IMPROVEMENT_HEADER = "DriveLifespanImprovementHeader";
		public const string DRIVE_LIFESPAN_LABEL = "DriveLifespanLabel";
		public const string IMPROVED_DRIVE_LIFESPAN = "ImprovedDriveLifespan";

		//Settings
		public const string SETTINGS_HEADER = "SettingsHeader";
		public const string IM_ENABLED_HEADER = "IntelliMemoryEnabledHeader";
		public const string IM_ENABLED_VALUE = "IntelliMemoryEnabledValue";
		public const string FRAG_MIT_ENABLED_HEADER = "FragMitEnabledHeader";
		public const string FRAG_MIT_ENABLED_VALUE = "FragMitEnabledValue";
		public const string FRAG_MIT_MODE_HEADER = "FragMitModeHeader";
		/// <summary>
		/// Unlike the other setting values, this string has no "Value" suffix. It still differs
		/// from FRAG_MIT_MODE_HEADER, which keeps the header name and the value name apart.
		/// </summary>
		public const string FRAG_MIT_MODE_VALUE = "FragMitMode";

		//Time Span measurement
		public const string BEN_ANALYSIS_TIMESPAN_HEADER = "BenAnalysisTimespanHeader";
		public const string ANALYSIS_PHASE_HEADER = "AnalysisPhaseHeader";
		public const string IMPROVEMENT_PHASE_HEADER = "ImprovementPhaseHeader";
		public const string POSTANALYSIS_PHASE_HEADER = "PostAnalysisPhaseHeader";

		/// <summary>
		/// These three date names pair one to one with the three phase headers above: analysis,
		/// improvement and post-analysis.
		/// </summary>
		public const string ANALYSIS_PHASE_DATE = "AnalysisPhaseDate";
		public const string IMPROVEMENT_PHASE_DATE = "ImprovementPhaseDate";
		public const string POSTANALYSIS_PHASE_DATE = "PostAnalysisPhaseDate";
	}
}
