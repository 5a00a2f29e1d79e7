namespace DkUserCtrl
{
    /// <summary>
    /// A process or file type with one of the highest cumulative I/O counts.
    /// </summary>
    public class TrProcessIO_Usage
    {
        public string Name;
        public string Description;
        public ulong CumulativeIOs;
    }
}
