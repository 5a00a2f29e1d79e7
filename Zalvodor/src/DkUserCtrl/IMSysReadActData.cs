namespace DkUserCtrl
{
    /// <summary>
    /// One hour of system read activity: reads served by the drive and by the IntelliMemory cache.
    /// </summary>
    public class IMSysReadActData
    {
        public ulong numIOsFromDrive;
        public ulong numIOsFromCache;
    }
}
