/*
 * Presents one disk's health record and its monitoring setting as bindable display values, mostly
 * computed from _diskHealthData and _monitorDisk each time they are read.
 * IsDiskHealthMonitoringAvailable gates the monitoring flag, the reported status, the description
 * text and the tooltip, and SSDs are always treated as having no monitoring. Volumes are matched
 * to this disk by comparing standardized GUIDs against the settings manager's volume list. The
 * settings manager's VolumeChange event refreshes every binding, and the volume count taken at
 * construction lets callers tell whether volumes were added or removed since then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalvodor.Framework;
using Zalvodor.Properties;

namespace Zalvodor.ViewModels
{
    public class DiskViewModel : ViewModelBase
    {
        public event Action MonitoringUpdated;

        #region Local Variables
        /// <summary>
        /// Shared settings manager; it supplies the volume list that DiskVolumes filters and the
        /// VolumeChange event subscribed to in the constructor.
        /// </summary>
        private readonly SettingsManager _settingsManager;

        private readonly DkUserCtrl.DiskHealthManager _diskHealthManager;
        private readonly DkUserCtrl.DiskHealthConfigData _diskHealthConfigData;
        /// <summary>
        /// Copied once in the constructor, so Guid keeps returning this value even after
        /// DiskHealthInfo is set to a different record.
        /// </summary>
        private readonly String _diskGuid;
        /// <summary>
        /// Not readonly because the DiskHealthInfo setter can replace the record.
        /// </summary>
        private DkUserCtrl.DiskHealthData _diskHealthData;

        /// <summary>
        /// Assigned only in the constructor; CheckForVolumeChanges compares the live count against
        /// it.
        /// </summary>
        private int _volumeCountSnapshot;
        /// <summary>
        /// Can be null; every member reading it either checks for null first or goes through
        /// IsDiskHealthMonitoringAvailable, which short-circuits on null.
        /// </summary>
        private readonly DkUserCtrl.MonitorDisk _monitorDisk;
        #endregion

        public DiskViewModel(DkUserCtrl.DiskHealthData diskHealthData, DkUserCtrl.MonitorDisk monitorDisk, SettingsManager settingsManager)
        {
            _diskHealthManager = DkUserCtrl.DiskHealthManager.GetInstance();
            _diskHealthConfigData = _diskHealthManager.healthConfigData;
            _diskHealthData = diskHealthData;
            _diskGuid = diskHealthData.DiskGuid;
            _monitorDisk = monitorDisk;
            _settingsManager = settingsManager;

            // Any volume change re-raises notification for all properties, so derived values such
            // as DiskVolumes and VolumeNames are read again.
            _settingsManager.VolumeChange += NotifyAllPropertiesChange;

            _volumeCountSnapshot = _diskHealthData.volumeGuidList.Count;
        }

        #region Disk Information
        public bool IsSSD
        {
            get { return _diskHealthData.IsSSD(); }
        }

        public bool IsHDD
        {
            get { return _diskHealthData.IsHDD(); }
        }

        public bool IsScsi
        {
            get { return _diskHealthData.InterfaceType == "SCSI"; }
        }

        public bool IsAta
        {
            get { return _diskHealthData.InterfaceType == "ATA"; }
        }

        public DkUserCtrl.DiskHealthData DiskHealthInfo
        {
            get { return _diskHealthData; }
            set { _diskHealthData = value; }
        }

        /// <summary>
        /// Only the count is compared: with 2 volumes at construction, one removed and another
        /// added still gives 2 and returns false.
        /// </summary>
        public bool CheckForVolumeChanges()
        {
            return _diskHealthData.volumeGuidList.Count != _volumeCountSnapshot;
        }

        public DkUserCtrl.DiskHealthConfigData DiskHealthConfigData
        {
            get { return _diskHealthConfigData; }
        }

        public String Guid
        {
            get { return _diskGuid; }
        }

        public uint DiskId
        {
            get { return _diskHealthData.DiskId; }
        }

        public String DiskName
        {
            get { return String.Format(Resources.Disk_TextMessage, _diskHealthData.DiskId); }
        }

        public List<String> VolumeGuids
        {
            get
            {
                // GUIDs are normalized so that they compare equal to VolumeViewModel.GUID values
                // in DiskVolumes.
                return _diskHealthData.volumeGuidList.Select(CommonFunctions.StandardizeGuidFormat).ToList();
            }
        }

        public List<VolumeViewModel> DiskVolumes
        {
            // Rebuilt on each read; keeps only the settings manager's volumes whose GUID belongs
            // to this disk.
            get { return _settingsManager.VolumeHealthDetails.Where(v => VolumeGuids.Contains(v.GUID)).ToList(); }
        }

        public List<String> VolumeNames
        {
            get { return DiskVolumes.Select(volume => volume.Volume).ToList(); }
        }

        public String DiskType
        {
            get
            {
                var storageClassification = _diskHealthData.GetTypeOfDisk();
                String interfaceType = _diskHealthData.GetInterfaceType();
                // The interface is appended only for HDDs, giving "classification – interface";
                // every other disk shows the classification alone.
                return (IsHDD ? storageClassification + " – " + interfaceType : storageClassification);
            }
        }

        public String DiskHealthStatus
        {
            get { return Status.GetHealthStatusName(); }
        }

        public String DiskHealthMonitoringStatus
        {
            get
            {
                // IsMonitoringDiskHealth already requires availability, so this branch is taken
                // exactly when monitoring is unavailable; SSDs then read NotSupported and other
                // disks Unavailable.
                if (!IsMonitoringDiskHealth && !IsDiskHealthMonitoringAvailable)
                {
                    return (IsSSD ? Resources.Common_NotSupported : Resources.Common_Unavailable);
                }
                return (IsMonitoringDiskHealth ? Resources.Common_Enabled : Resources.Common_Disabled);
            }
        }

        public String DiskHealthStatusDescription
        {
            get
            {
                if (!IsMonitoringDiskHealth && !IsDiskHealthMonitoringAvailable)
                {
                    // Order matters: the SSD text wins, then an Unknown health status, and only
                    // then the generic unavailable text.
                    if (IsSSD)
                        return Resources.DiskHealthSummary_DiskHealthNotSupported_SSD;
                    if (_diskHealthData.HealthStatus == DkUserCtrl.HealthStatus.Unknown)
                        return Resources.DiskHealthSummary_DiskHealthNotSupported_SelectedDisk;
                    return Resources.DiskHealthSummary_MonitoringUnAvailable_StatusDescription;
                }

                // Available but switched off; DiskHealthStatusDescriptionLinkText and
                // DiskHealthStatusDescriptionPeriod use the same condition so their text appears
                // only alongside this message.
                if (!IsMonitoringDiskHealth && IsDiskHealthMonitoringAvailable)
                    return Resources.DiskHealthSummary_MonitoringAvailable_StatusDescription;

                // With monitoring on, the reason stored in the health record is shown as is.
                return _diskHealthData.HealthReason;
            }
        }

        public String DiskHealthStatusTooltip
        {
            get
            {
                if (!IsDiskHealthMonitoringAvailable)
                {
                    return (IsSSD ? Resources.DiskHealthSummary_DiskHealthNotSupported_SSD : Resources.DiskHealthSummary_DiskHealthNotSupported_SelectedDisk);
                }

                // Null while monitoring is available, so a tooltip string exists only for
                // unsupported disks.
                return null;
            }
        }

        public String DiskHealthStatusDescriptionLinkText
        {
            get { return (!IsMonitoringDiskHealth && IsDiskHealthMonitoringAvailable) ? Resources.Common_DiskHealth : String.Empty; }
        }

        public String DiskHealthStatusDescriptionPeriod
        {
            get { return (!IsMonitoringDiskHealth && IsDiskHealthMonitoringAvailable) ? "." : String.Empty; }
        }

        public DkUserCtrl.HealthStatus Status
        {
            get
            {
                // Unavailability overrides the stored status, and DiskHealthStatus takes its name
                // from this value.
                if (!IsDiskHealthMonitoringAvailable)
                    return DkUserCtrl.HealthStatus.NotSupported;

                return _diskHealthData.HealthStatus;
            }
        }

        public String SMARTStatus
        {
            // SSDs report NotSupported regardless of what the record's SMART status holds.
            get { return (IsSSD ? Resources.Common_NotSupported : _diskHealthData.GetSmartStatus()); }
        }

        public String SMARTEnabled
        {
            // An SSD reads Disabled even if the record has SmartEnabled set.
            get { return (_diskHealthData.SmartEnabled && !IsSSD ? Resources.Common_Enabled : Resources.Common_Disabled); }
        }

        public bool IsMonitoringDiskHealth
        {
            // True only when monitoring is available and the monitor reports Enable.
            get { return IsDiskHealthMonitoringAvailable && _monitorDisk.MonitorDiskHealth == DkUserCtrl.MonitorStatus.Enable; }
            set
            {
                // Writes are ignored when unavailable, so nothing is called on a null _monitorDisk
                // and MonitoringUpdated is not raised.
                if (!IsDiskHealthMonitoringAvailable)
                    return;

                _monitorDisk.SetMonitorDiskHealthEnabled(value);
                // Subscribers are notified through Execute.OnUIThread only after the new setting
                // has been passed to the monitor.
                Execute.OnUIThread(MonitoringUpdated);
            }
        }

        public bool IsDiskHealthMonitoringAvailable
        {
            // Null monitor, SSD or a NotSupport status each make monitoring unavailable.
            get { return _monitorDisk != null && !IsSSD && _monitorDisk.MonitorDiskHealth != DkUserCtrl.MonitorStatus.NotSupport; }
        }

        public String ModelNumber
        {
            get { return _diskHealthData.ModelNumber; }
        }

        public String SerialNumber
        {
            get { return _diskHealthData.SerialNumber; }
        }

        public String DiskSize
        {
            get { return _diskHealthData.Size.ToFileSize(); }
        }

        public String Firmware
        {
            get { return _diskHealthData.Firmware; }
        }

        public override string ToString()
        {
            return DiskName;
        }

        public override int GetHashCode()
        {
            // Hashes the display name, which is built from DiskId, so two instances for the same
            // disk id hash alike.
            return DiskName.GetHashCode();
        }
        #endregion
    }
}
