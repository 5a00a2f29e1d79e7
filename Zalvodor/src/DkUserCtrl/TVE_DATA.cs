namespace DkUserCtrl
{
    /// <summary>
    /// Counters of a defragmentation run on a volume.
    /// </summary>
    public class TVE_DATA
    {
        public ulong ullFragsEliminated;
        public ulong ullTotalFilesMoved;
    }
}
