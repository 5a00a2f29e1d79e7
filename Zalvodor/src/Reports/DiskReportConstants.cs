/*
 * Two classes of string constants, one per disk report, group the key strings that report code
 * refers to by name. Both classes repeat several constant names with equal values. REPORT_NAME is
 * the only shared name whose value differs between them.
 */
namespace Zalvodor.Reports
{
    /// <summary>
    /// C# inlines const values into every assembly that uses them, so changing a value here needs
    /// those assemblies rebuilt.
    /// </summary>
    public class DiskHealthDetailsReportConstants
    {
        public const string PRODUCT = "Product";
        /// <summary>
        /// Gives "DiskHealthDetailsReport" here but "DiskReport" in the other class, which tells
        /// the two reports apart.
        /// </summary>
        public const string REPORT_NAME = "DiskHealthDetailsReport";
        public const string REPORT_TITLE = "ReportTitle";
        public const string MODEL_NUMBER = "ModelNumber";
        public const string SERIAL_NUMBER = "SerialNumber";
        public const string DISK_SIZE = "DiskSize";
        public const string FIRMWARE = "Firmware";
        public const string SHOW_SCSI = "ShowSCSI";
        public const string DISK_HEALTH_STATUS_HEADER = "DiskHealthStatusHeader";
        public const string DISK_HEALTH_STATUS = "DiskHealthStatus";
        public const string DISK_HEALTH_STATUS_DESCRIPTION = "DiskHealthStatusDescription";
        public const string SCSI_ATTRIBUTE_HEADER = "ScsiAttributeHeader";
        public const string SCSIERRORS_CORRECTED_HEADER = "SCSIErrorsCorrectedHeader";
        public const string SCSIERRORS_UNCORRECTED_HEADER = "SCSIErrorsUncorrectedHeader";
        /// <summary>
        /// The DS_ prefix appears only in constant names, never in values: DS_SMARTDETAILS holds
        /// "SMARTDetails".
        /// </summary>
        public const string DS_SMARTDETAILS = "SMARTDetails";
        public const string DS_SCSIDETAILS = "SCSIDetails";
        public const string DS_DISK_VOLUMES = "DiskVolumes";
        public const string SMART_DETAILS_MESSAGE = "SmartDetailsMessage";
		public const string SCSI_TEMPERATURE = "ScsiTemperature";
    }

    /// <summary>
    /// Holds alert and disk-selection keys instead of the SCSI and SMART keys of the class above.
    /// </summary>
    public class DiskReportConstants
    {
        public const string PRODUCT = "Product";
        public const string REPORT_NAME = "DiskReport";
        public const string REPORT_TITLE = "ReportTitle";
        public const string MODEL_NUMBER = "ModelNumber";
        public const string SERIAL_NUMBER = "SerialNumber";
        public const string DISK_SIZE = "DiskSize";
        public const string FIRMWARE = "Firmware";
        public const string SELECTED_ALERT_TYPE = "SelectedAlertType";
		public const string SELECTED_DISK = "SelectedDisk";
        public const string DS_DISK_VOLUMES = "DiskVolumes";
        public const string DS_ALERT_HISTORY = "AlertHistory";
    }
}
