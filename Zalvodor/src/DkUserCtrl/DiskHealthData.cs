using System.Collections.Generic;
using Zalvodor.Properties;

namespace DkUserCtrl
{
    /// <summary>
    /// One physical disk of the engine's disk health answer (element Disk); each field is filled from the child element of its name.
    /// </summary>
    public class DiskHealthData
    {
        public string DiskGuid;
        public uint DiskId;
        public DISK_TYPE DiskType;
        /// <summary>Bus of the disk as the engine names it: "ATA", "SCSI", ...</summary>
        public string InterfaceType;
        public HealthStatus HealthStatus;
        public string HealthReason;
        public bool SmartEnabled;
        /// <summary>Overall S.M.A.R.T. status text of the disk.</summary>
        public string SmartStatus;
        public string ModelNumber;
        public string SerialNumber;
        public string Firmware;
        public long Size;

        /// <summary>GUIDs of the volumes on the disk (elements Volume).</summary>
        public List<string> volumeGuidList = new List<string>();

        public bool IsSSD()
        {
            return DiskType == DISK_TYPE.SSD;
        }

        public bool IsHDD()
        {
            return DiskType == DISK_TYPE.HDD;
        }

        /// <summary>
        /// Storage classification shown for the disk.
        /// </summary>
        public string GetTypeOfDisk()
        {
            switch (DiskType)
            {
                case DISK_TYPE.SSD:
                    return Resources.Common_SSD;
                case DISK_TYPE.RASD:
                    return Resources.Common_RASD;
            }
            return Resources.Common_HDD;
        }

        public string GetInterfaceType()
        {
            return string.IsNullOrEmpty(InterfaceType) ? Resources.Common_NA : InterfaceType;
        }

        public string GetSmartStatus()
        {
            if (!SmartEnabled)
                return Resources.Common_Disabled;
            return string.IsNullOrEmpty(SmartStatus) ? Resources.Common_NA : SmartStatus;
        }
    }
}
