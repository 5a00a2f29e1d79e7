namespace DkUserCtrl
{
    /// <summary>
    /// A process whose CPU use the telemetry found unexpected.
    /// </summary>
    public class TrCPU_Usage
    {
        public string Name;
        public double PeakPercentage;
    }
}
