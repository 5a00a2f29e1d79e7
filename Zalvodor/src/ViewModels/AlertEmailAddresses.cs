/*
 * Exposes the three alert e-mail recipient strings of a DiskHealthConfigData for binding, one per
 * alert level, from critical only up to critical, warning and informational. Each getter and
 * setter reads or writes the matching field of the stored object directly, with no checks and no
 * change notification.
 */
namespace Zalvodor.ViewModels
{
    using DkUserCtrl;

    public class AlertEmailAddresses
    {
        private readonly DiskHealthConfigData _configData;

        public AlertEmailAddresses(DiskHealthConfigData diskHealthConfig)
        {
            _configData = diskHealthConfig;
        }

        public string Critical
        {
            get { return _configData.CriticalOnly; }
            set { _configData.CriticalOnly = value; }
        }

        public string CriticalAndWarning
        {
            get { return _configData.CriticalAndWarning; }
            set { _configData.CriticalAndWarning = value; }
        }

        public string CriticalWarningAndInformational
        {
            get { return _configData.CriticalAndWarningAndInformational; }
            set { _configData.CriticalAndWarningAndInformational = value; }
        }
    }
}
