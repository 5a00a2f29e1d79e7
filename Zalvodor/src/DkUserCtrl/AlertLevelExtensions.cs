/*
 * Maps each alert level to its localized resource text; None, and any value outside the enum, fall
 * through to the None text.
 */
using Zalvodor.Properties;

namespace DkUserCtrl
{
    /// <summary>
    /// Display text of an alert level.
    /// </summary>
    public static class AlertLevelExtensions
    {
        public static string AsText(this AlertLevel level)
        {
            switch (level)
            {
                case AlertLevel.Informational:
                    return Resources.AlertLevel_Informational;
                case AlertLevel.Warning:
                    return Resources.AlertLevel_Warning;
                case AlertLevel.Critical:
                    return Resources.AlertLevel_Critical;
            }
            return Resources.AlertLevel_None;
        }
    }
}
