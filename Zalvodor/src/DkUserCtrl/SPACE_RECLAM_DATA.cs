namespace DkUserCtrl
{
    /// <summary>
    /// Progress of a space reclamation run on a volume.
    /// </summary>
    public class SPACE_RECLAM_DATA
    {
        public uint uPercentReclaiming;
        public ulong llClusterProcessed;
    }
}
