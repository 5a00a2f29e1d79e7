/*
 * Holds one alert history entry: its time, its level and its description.
 */
namespace Zalvodor.ViewModels
{
    using System;

    public class AlertHistory
    {
        public DateTime DateTime { get; set; }
        public string Level { get; set; }
        public string Description { get; set; }
    }
}
