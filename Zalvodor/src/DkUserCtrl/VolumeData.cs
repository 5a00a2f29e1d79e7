/*
 * One Volume element of the drive list, as DataFields fills it. VolumeListManager keeps these, and
 * VolumeDataManager joins their VolGUID values into its requests.
 */
namespace DkUserCtrl
{
    /// <summary>
    /// One volume of the engine's drive list.
    /// </summary>
    public class VolumeData
    {
        public string VolGUID;
        public string Name;
        public string VolumeName;
        public string VolumeLabel;
        public string DriveLetter;
        public string MountPoint;
        public string FileSystem;
        public ulong DiskSize;
        public ulong FreeSpace;
        public uint uDriveType;
        public uint dwPhysicalDiskNum;
        public bool bIsVSSEnabledVol;
        public bool bIsSSDRegardlessLicense;
        public bool bIsRASD;
    }
}
