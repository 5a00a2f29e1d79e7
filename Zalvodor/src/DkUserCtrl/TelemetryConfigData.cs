namespace DkUserCtrl
{
    /// <summary>
    /// The engine's system monitoring (telemetry) setting.
    /// </summary>
    public class TelemetryConfigData
    {
        /// <summary>Monitoring level: 1 = monitoring off, 2 = on.</summary>
        public uint MonLevel;
    }
}
