using System;
using System.ServiceProcess;
using Zalvodor.Core;

namespace DkUserCtrl
{
    /// <summary>
    /// The product's Windows service and the engine's reboot flag. App checks (and starts) the service before it
    /// connects (setServiceName, CheckServiceRun); SettingsManager waits for the reboot answer the engine sends
    /// after RequestRebootRequiredData (OnUpdatedRebootData), and ProductData reads RebootRequired from it.
    /// </summary>
    public class ServiceManager
    {
        private const uint CMD_REQUEST_REBOOT_REQUIRED = 0x2F01;
        private const uint ID_REBOOT_REQUIRED = 0x2F11;
        private static readonly TimeSpan SERVICE_START_TIMEOUT = TimeSpan.FromSeconds(30);

        private static ServiceManager _instance;

        public static event UpdateEventHandler OnUpdatedRebootData;

        private string _serviceName;

        public bool RebootRequired;

        public static ServiceManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new ServiceManager();
                RpcCommMgr.UIUpdate += _instance.OnUIUpdate;
            }
            return _instance;
        }

        public void setServiceName(string serviceName)
        {
            _serviceName = serviceName;
        }

        /// <summary>
        /// Starts the service when it is not running and waits for it; true when it runs.
        /// </summary>
        public bool CheckServiceRun()
        {
            using (var service = new ServiceController(_serviceName))
            {
                if (service.Status != ServiceControllerStatus.Running)
                {
                    LogHelper.Log(LogLevel.Info, "Starting service: " + _serviceName);
                    if (service.Status != ServiceControllerStatus.StartPending)
                        service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running, SERVICE_START_TIMEOUT);
                }
                return service.Status == ServiceControllerStatus.Running;
            }
        }

        public uint RequestRebootRequiredData()
        {
            return RpcCommMgr.GetInstance().SendServiceCommand(CMD_REQUEST_REBOOT_REQUIRED);
        }

        private void OnUIUpdate(object sender, DkUIEventArgs e)
        {
            if (e.CmdId != ID_REBOOT_REQUIRED)
                return;
            var root = DataFields.Parse(e);
            if (root == null)
                return;
            DataFields.Fill(this, root);
            OnUpdatedRebootData?.Invoke(this, EventArgs.Empty);
        }
    }
}
