namespace DkUserCtrl
{
    /// <summary>
    /// Progress of the engine's job on a volume.
    /// </summary>
    public class ENGINE_STATUS_DATA
    {
        public int dwPercentDone;
    }
}
