namespace DkUserCtrl
{
    /// <summary>
    /// Disk type as the engine's schedule data holds it (detected or designated by the user).
    /// </summary>
    public enum DISK_TYPE
    {
        DISK_TYPE_INVALID = 0,
        HDD = 1,
        SSD = 2,
        RASD = 3,
        DKDISK_TYPE_HDD = HDD,
        DKDISK_TYPE_SSD = SSD,
    }
}
