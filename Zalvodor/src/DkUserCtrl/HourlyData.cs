/*
 * Plain holder with one public field per hourly measure and no logic; counts are kept as ulong,
 * and sizes, percentages, times and rates as double, filled and read by other code.
 */
namespace DkUserCtrl
{
    /// <summary>
    /// One hour of the dashboard's 24 hour graphs.
    /// </summary>
    public class HourlyData
    {
        public ulong IOEliminatedTotal;
        public double readIOEliminatedPercent;
        public ulong ioEliminatedRead;
        public double writeIOEliminatedPercent;
        public ulong ioEliminatedWrite;
        public double AvailMemGB;
        public double UsedMemGB;
        public ulong fragPreventedbyIntelliWrite;
        public double percentIOReads;
        public double ioResponseTime;
        public double ThroughputTotalGB;
        public double ThroughputMBPerSec;
        public double CacheHitIOSizeGB;
        public double iops;
        public double IOSavedSec;
    }
}
