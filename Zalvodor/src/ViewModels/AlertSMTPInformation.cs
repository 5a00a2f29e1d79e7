/*
 * Exposes the SMTP settings held in a DiskHealthConfigData (server, user name, password and
 * sender) as bindable string properties. Each accessor reads or writes the matching field
 * directly, with no checks; Server maps to the field spelled smptServer.
 */
namespace Zalvodor.ViewModels
{
    using DkUserCtrl;

    public class AlertSMTPInformation
    {
        private readonly DiskHealthConfigData _configData;

        public AlertSMTPInformation(DiskHealthConfigData diskHealthConfig)
        {
            _configData = diskHealthConfig;
        }

        public string Server
        {
            get { return _configData.smptServer; }
            set { _configData.smptServer = value; }
        }

        public string Username
        {
            get { return _configData.userName; }
            set { _configData.userName = value; }
        }

        public string Password
        {
            get { return _configData.Password; }
            set { _configData.Password = value; }
        }

        public string Sender
        {
            get { return _configData.Sender; }
            set { _configData.Sender = value; }
        }
    }
}
