namespace DkUserCtrl
{
    /// <summary>
    /// Number of I/Os in one hour of the telemetry report.
    /// </summary>
    public class IO_Activity
    {
        public int Hour;
        public ulong TotalNumberOfIOs;
    }
}
