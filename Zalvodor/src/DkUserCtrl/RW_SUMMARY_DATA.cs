namespace DkUserCtrl
{
    /// <summary>
    /// The system's read/write summary over the requested days: fragments handled and read time improvement.
    /// </summary>
    public class RW_SUMMARY_DATA
    {
        public ulong FragsPreventedByIntelliWrite;
        public ulong FragsEliminatedByDefrag;
        public ulong FragsEliminatedByInstantDefrag;
        public ulong UnhandledFragsByJIT;
        public uint PctReadTimeImprovement;
    }
}
