/*
 * Opens compiled help pages and builds the machine's fully qualified host name.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using Zalvodor.Core;
using Zalvodor.Properties;

namespace Zalvodor.Utils
{
    public static class AppHelper
    {
        public static void ShowHelp(string helpTopic = AppConstants.HelpTopicDefault)
        {
            try
            {
                 // hh.exe receives "file::/topic"; for example, Zalvodor.chm with Welcome.htm
                 // becomes "Zalvodor.chm::/Welcome.htm".
                 Process.Start("hh.exe", ProductInfoHelper.HelpFile + "::/" + helpTopic);

            }
            catch (Exception ex)
            {
                ErrorHandler.ShowError(Resources.Common_UnableToOpenHelp);
                LogHelper.Log(ex, "Failed to open help for help topic: " + helpTopic);
            }
        }


        public static string GetFQDN()
        {
            string lsFQDN = "";
            try
            {
                string domainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
                string localHost = Dns.GetHostName();

                // The domain is appended only if it is non-empty and not already present: for
                // example, "pc1" with domain "corp" becomes "pc1.corp", and "pc1.corp" is left
                // unchanged.
                if (!localHost.EndsWith("." + domainName) && (domainName.Length > 0))
                {
                    lsFQDN = localHost + '.' + domainName;
                } 
                else
                {
                    lsFQDN = localHost;
                }
            }
            catch (Exception)
            {
                // Any failure returns an empty string.
                lsFQDN = "";
            }

            return lsFQDN;
        }
    }

}
