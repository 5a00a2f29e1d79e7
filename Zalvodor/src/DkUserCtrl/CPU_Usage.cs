namespace DkUserCtrl
{
    /// <summary>
    /// System CPU use in one hour of the telemetry report.
    /// </summary>
    public class CPU_Usage
    {
        public int Hour;
        public double Percentage;
    }
}
