/*
 * Controls a Windows service by name through ServiceController and reads the port of its local web
 * UI from the registry. Start and Stop log failures to the console instead of throwing, so callers
 * carry on even when the service could not be reached. GetUIPort returns 13569 when the port
 * cannot be read.
 */
using System;
using System.ServiceProcess;
using System.Threading;
using Microsoft.Win32;

namespace V_locity
{
    public class VService
    {
        private const string SERVICE_NAME = @"V-locity";

        private const string REG_VL_ROOT = @"HKEY_LOCAL_MACHINE\SOFTWARE\Priritix Technologies\V-locity";
        private const string REG_VL_PORT = "AgentUIPort";

        public void Start()
        {
            try
            {
                Console.WriteLine(string.Format("Attempting to start service : {0}", SERVICE_NAME));

                using ServiceController service = new ServiceController(SERVICE_NAME);

                // A service that is already running skips both the wait and the pause.
                if (ServiceControllerStatus.Running != service.Status)
                {
                    service.Start();
                    // If the service is not running within 20 seconds, a TimeoutException is
                    // thrown and caught below, and the 3-second pause is skipped.
                    service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(20));
                    Console.WriteLine("Service status: " + service.Status);

                    // Should give the service an opportunity to build the Web UI
                    Thread.Sleep(3000);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed : " + ex.Message);
            }
        }

        public void Stop()
        {
            try
            {
                Console.WriteLine(string.Format("Attempting to stop service : {0}", SERVICE_NAME));

                using ServiceController service = new ServiceController(SERVICE_NAME);

                service.Stop();
                // There is no timeout here, so this blocks until the service reports Stopped.
                service.WaitForStatus(ServiceControllerStatus.Stopped);
                Console.WriteLine("Service status: " + service.Status);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed : " + ex.Message);
            }
        }

        public string GetUIPort()
        {
            string szRetPort = "13569";

            object defaultPort = 13569;

            try
            {
                // This call returns null when the key is missing and defaultPort when only the
                // value is missing. Either way, 13569 is the result.
                object retPort = Registry.GetValue(REG_VL_ROOT, REG_VL_PORT, defaultPort);
                if (retPort != null)
                {
                    szRetPort = "";
                    // String concatenation converts any stored kind to text, so a DWORD value of
                    // 8080 becomes "8080".
                    szRetPort += retPort;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed to fetch UI port : " + ex.Message);
            }

            return szRetPort;
        }

    }
}
