namespace DkUserCtrl
{
    /// <summary>
    /// A process or file type with one of the highest split I/O counts.
    /// </summary>
    public class TrProcessSplitIO_Usage
    {
        public string Name;
        public string Description;
        public ulong SplitIOs;
    }
}
