namespace DkUserCtrl
{
    /// <summary>
    /// Whether the engine monitors the health of one disk; changed by the user and saved with the disk health configuration.
    /// </summary>
    public class MonitorDisk
    {
        public string DiskGuid;
        public MonitorStatus MonitorDiskHealth;

        /// <summary>
        /// Turns monitoring on or off; a disk that does not support monitoring stays as it is.
        /// </summary>
        public void SetMonitorDiskHealthEnabled(bool enabled)
        {
            if (MonitorDiskHealth == MonitorStatus.NotSupport)
                return;
            MonitorDiskHealth = enabled ? MonitorStatus.Enable : MonitorStatus.Disable;
        }
    }
}
