namespace DkUserCtrl
{
    /// <summary>
    /// A process with one of the highest average CPU uses.
    /// </summary>
    public class TrProcessCPU_Usage
    {
        public string Name;
        public string Description;
        public double Percentage;
    }
}
