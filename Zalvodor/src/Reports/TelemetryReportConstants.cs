/*
 * Collects string constants that name the telemetry report, its parameters under the RVD heading,
 * and its data tables under the Datatable heading.
 */
namespace Zalvodor.Reports
{
	public class TelemetryReportConstants
	{
		// RVD
		public const string REPORT_NAME = "TelemetryReport";
		/// <summary>
		/// Values are matched as plain strings, and because these are const, other assemblies that
		/// use them embed the value at compile time and must be rebuilt after a change.
		/// </summary>
		public const string REPORT_TITLE = "ReportTitle";
		public const string CPUFINDINGS = "CPUFindings";
		public const string PRODUCT = "Product";

		public const string SELECTED_VOLUME_STATUS_TITLE = "SelectedVolumeStatusTitle";
		public const string SELECTED_VOLUME_FINDINGS = "SelectedVolumeFindings";
		public const string IS_IO_DATA_AVAILABLE = "IsIoDataAvailable";
		public const string IS_VOLUME_DATA_AVAILABLE = "IsVolumeDataAvailable";

		// Datatable
		public const string DS_VOLUME_DETAILS = "VolumeDetails";
		public const string DS_PROCESSES_WITH_HIGHEST_AVERAGE_CPUUTILIZATION = "ProcessesWithHighestAverageCPUUtilization";
		public const string DS_PROCESSES_WITH_HIGHEST_CUMULATIVE_IOUTILIZATION = "ProcessesWithHighestCumulativeIOUtilization";
		public const string DS_SPLIT_IO = "SplitIO";
		public const string DS_FILE_TYPE_IOUTILIZATION = "FileTypeIOUtilization";
		public const string DS_FILE_TYPE_SPLIT_IO = "FileTypeSplitIO";
		public const string DS_CHARTS = "Charts";
	}
}
