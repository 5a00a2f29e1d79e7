/*
 * Starts the local web UI in three steps: Main writes the browser emulation registry value, makes
 * sure the Windows service is running through VService, and then opens the default browser at a
 * localhost address built from the port that VService reads. The registry step and the service
 * start each catch and log their own exceptions, so a failure in either still lets the browser
 * launch go ahead.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using System.ServiceProcess;
using Microsoft.Win32;

namespace V_locity
{
    class Program
    {
        private const string REG_MS_IE_ENGINE = @"SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";

        /// <summary>
        /// Starts the companion executable from the same folder as the entry assembly. If that
        /// location cannot be read, only the bare file name is used. Any start failure is shown in
        /// a message box rather than thrown.
        /// </summary>
        public static void LaunchBenefitsAnalyzer()
        {
            Process benefitsSummaryProcess = new Process();

            try
            {
                string fullPath = "";

                try
                {
                    // Try to find it in the same folder as our executable
                    fullPath = Assembly.GetEntryAssembly().Location;
                }
                catch
                {
                }

                benefitsSummaryProcess.StartInfo.FileName = "BenefitsSummary.exe";

                if (!string.IsNullOrEmpty(fullPath))
                {
                    // The replacement is case-sensitive, so if the entry file has another name the
                    // path is left unchanged and points at the entry assembly itself.
                    fullPath = fullPath.Replace("V-locity.exe", "BenefitsSummary.exe");
                    benefitsSummaryProcess.StartInfo.FileName = fullPath;
                }

                benefitsSummaryProcess.StartInfo.Verb = "Open";
                benefitsSummaryProcess.StartInfo.CreateNoWindow = true;
                benefitsSummaryProcess.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "V-locity");
            }
        }

        public static void SetupWebBrowserControlIEEngine()
        {
            RegistryKey regKey = null;

            try
            {
                // Opening the key for writing under LocalMachine needs administrative rights. A
                // denial lands in the catch and is only logged. A missing key returns null, so
                // nothing is written.
                regKey = Registry.LocalMachine.OpenSubKey(REG_MS_IE_ENGINE, true);

                // If the key doesn't exist
                if (regKey != null)
                {
                    regKey.SetValue("BenefitsSummary.exe", 9000, RegistryValueKind.DWord); // IE9 Standards mode
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("SetupWebBrowserControlIEEngine :: Failed : " + ex.Message);
            }
            finally
            {
                if (regKey != null)
                {
                    // Closing in finally releases the handle on both the success and the exception
                    // paths.
                    regKey.Close();
                }
            }
        }

        static void Main(string[] args)
        {
            try
            {
                SetupWebBrowserControlIEEngine();

                VService vService = new VService();
                vService.Start();

                // This runs after Start returns, which can take up to the 20-second wait plus the
                // 3-second pause.
                LaunchWebUI(vService);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed : " + ex.Message);
            }
        }

        private static void LaunchWebUI(VService vService)
        {
            // Note: Here we are reading the UI port right out of the registry

            string sURL = "http://localhost:" + vService.GetUIPort();

            // Show the browser. Should put up the login page
            Process.Start(sURL);
        }
    }
}
