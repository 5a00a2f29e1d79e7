/*
 * Maps a disk health status to its localized display name.
 */
using DkUserCtrl;
using Zalvodor.Properties;

namespace Zalvodor.ViewModels
{
    /// <summary>
    /// Display name of a disk's health status.
    /// </summary>
    public static class HealthStatusExtensions
    {
        public static string GetHealthStatusName(this HealthStatus status)
        {
            switch (status)
            {
                case HealthStatus.Good:
                    return Resources.HealthStatus_Good;
                case HealthStatus.Warning:
                    return Resources.HealthStatus_Warning;
                case HealthStatus.Critical:
                    return Resources.HealthStatus_Critical;
                // Uses the shared not-supported text rather than a HealthStatus_ resource.
                case HealthStatus.NotSupported:
                    return Resources.Common_NotSupported;
            }
            // Any status not listed above, including values outside the four cases, gets the
            // unknown name.
            return Resources.HealthStatus_Unknown;
        }
    }
}
