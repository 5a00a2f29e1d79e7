/*
 * Exposes the ATA alert switches of a DiskHealthConfigData as named boolean properties that a view
 * can bind to. The constructor keeps the given object. Each getter reads one ata_ field on it and
 * each setter writes that field. Nothing is cached or checked here, and no change notification is
 * raised, so a binding will not see edits that other code makes to those fields.
 */
namespace Zalvodor.ViewModels
{
    using DkUserCtrl;

    public class ATAAlertTypes
    {
        private DiskHealthConfigData _configData;

        /// <summary>
        /// Only stores the config object; every property reads it at each access, so later changes
        /// to its fields show up on the next get.
        /// </summary>
        public ATAAlertTypes(DiskHealthConfigData configData)
        {
            _configData = configData;
        }

        /// <summary>
        /// Property and field names do not always match: this one maps to ata_SSAssessment, and
        /// ReallocatedSectorCount below maps to ata_ReallocateSectorCount, so search by field name
        /// when tracing a setting.
        /// </summary>
        public bool SmartSelfAssessment
        {
            get { return _configData.ata_SSAssessment; }
            set { _configData.ata_SSAssessment = value; }
        }

        public bool RawReadErrorRate
        {
            get { return _configData.ata_RawReadErrorRate; }
            set { _configData.ata_RawReadErrorRate = value; }
        }

        public bool SpinUpTime
        {
            get { return _configData.ata_SpinUpTime; }
            set { _configData.ata_SpinUpTime = value; }
        }

        public bool ReallocatedSectorCount
        {
            get { return _configData.ata_ReallocateSectorCount; }
            set { _configData.ata_ReallocateSectorCount = value; }
        }

        public bool SeekErrorRate
        {
            get { return _configData.ata_SeekErrorRate; }
            set { _configData.ata_SeekErrorRate = value; }
        }

        public bool SeekTimePerformance
        {
            get { return _configData.ata_SeekTimePerformance; }
            set { _configData.ata_SeekTimePerformance = value; }
        }

        public bool SpinRetryCount
        {
            get { return _configData.ata_SpinRetryCount; }
            set { _configData.ata_SpinRetryCount = value; }
        }

        public bool HDDTemperature
        {
            get { return _configData.ata_HDDTemperature; }
            set { _configData.ata_HDDTemperature = value; }
        }

        public bool ReallocationEventCount
        {
            get { return _configData.ata_ReallocationEventCount; }
            set { _configData.ata_ReallocationEventCount = value; }
        }

        public bool CurrentPendingSectorCount
        {
            get { return _configData.ata_CurrentPendingSectorCount; }
            set { _configData.ata_CurrentPendingSectorCount = value; }
        }

        public bool OffLineUncorrectableSectorCount
        {
            get { return _configData.ata_OffLineUncorrectableSectorCount; }
            set { _configData.ata_OffLineUncorrectableSectorCount = value; }
        }

        public bool ReadErrorRetryRate
        {
            get { return _configData.ata_ReadErrorRetryRate; }
            set { _configData.ata_ReadErrorRetryRate = value; }
        }
    }
}
