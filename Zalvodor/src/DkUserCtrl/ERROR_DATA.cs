namespace DkUserCtrl
{
    /// <summary>
    /// Why the engine failed to start a job on a volume.
    /// </summary>
    public class ERROR_DATA
    {
        public string cVolumeName;
        public uint dwErrorCode;
        public string cErrorText;
    }
}
