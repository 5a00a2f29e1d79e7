namespace DkUserCtrl
{
    /// <summary>
    /// One day of workload capacity gained through IntelliMemory.
    /// </summary>
    public class IMWorkloadCap
    {
        public ulong inceasedCap;
    }
}
