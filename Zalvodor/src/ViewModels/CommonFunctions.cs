using System;
using Zalvodor.Properties;

namespace Zalvodor.ViewModels
{
    /// <summary>
    /// Small conversions the screens share.
    /// </summary>
    public static class CommonFunctions
    {
        /// <summary>
        /// A volume GUID in the form the volume list uses ("{...}"), from the form the disk health data gives
        /// ("\\?\Volume{...}\"); a GUID already in that form comes back unchanged.
        /// </summary>
        public static string StandardizeGuidFormat(string guid)
        {
            if (string.IsNullOrEmpty(guid))
                return guid;

            int start = guid.IndexOf('{');
            int end = guid.IndexOf('}', start + 1);
            if (start < 0 || end < 0)
                return guid;

            return guid.Substring(start, end - start + 1);
        }

        /// <summary>
        /// The "last updated" line shown under a status.
        /// </summary>
        public static string GetLastUpdateMessage(DateTime lastUpdateTime)
        {
            return String.Format(Resources.Common_LastUpdated, lastUpdateTime.ToString("g"));
        }
    }
}
