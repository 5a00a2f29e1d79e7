namespace DkUserCtrl
{
    /// <summary>
    /// The engine's disk health alert configuration: which ATA S.M.A.R.T. attributes raise alerts, the e-mail addresses
    /// per alert level and the SMTP server the alerts are sent through. Each field is read from and written to the element of its name.
    /// </summary>
    public class DiskHealthConfigData
    {
        public bool ata_SSAssessment;
        public bool ata_RawReadErrorRate;
        public bool ata_SpinUpTime;
        public bool ata_ReallocateSectorCount;
        public bool ata_SeekErrorRate;
        public bool ata_SeekTimePerformance;
        public bool ata_SpinRetryCount;
        public bool ata_HDDTemperature;
        public bool ata_ReallocationEventCount;
        public bool ata_CurrentPendingSectorCount;
        public bool ata_OffLineUncorrectableSectorCount;
        public bool ata_ReadErrorRetryRate;

        public string CriticalOnly;
        public string CriticalAndWarning;
        public string CriticalAndWarningAndInformational;

        public string smptServer;
        public string userName;
        public string Password;
        public string Sender;
    }
}
