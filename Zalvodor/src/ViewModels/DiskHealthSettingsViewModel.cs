using System.Collections.Generic;
using System.ComponentModel.Composition;
using Zalvodor.Contracts;
using Zalvodor.Framework;
using Zalvodor.Utils;

namespace Zalvodor.ViewModels
{
    /// <summary>
    /// Disk health settings: which disks are monitored (basic tab) and which S.M.A.R.T. attributes
    /// raise alerts, to which addresses and through which SMTP server (advanced tab). The values are
    /// those of the disk health manager; closing the screen sends them back to the engine.
    /// </summary>
    [Export(typeof(IDiskHealthSettings))]
    public class DiskHealthSettingsViewModel : DkScreen, IDiskHealthSettings
    {
        private int _activeTabIndex;
        private readonly SettingsManager _settingsManager;
        private readonly DkUserCtrl.DiskHealthManager _diskHealthManager;

        public DiskHealthSettingsViewModel()
        {
            _settingsManager = (SettingsManager)Container.Get<ISettingsManager>();
            _diskHealthManager = DkUserCtrl.DiskHealthManager.GetInstance();
            _settingsManager.VolumeChange += Refresh;
        }

        /// <summary>
        /// Binds the alert settings to the manager's disk health configuration.
        /// </summary>
        public void Initialize()
        {
            DkUserCtrl.DiskHealthConfigData configData = _diskHealthManager.healthConfigData;
            AlertTypes = new ATAAlertTypes(configData);
            EmailAddresses = new AlertEmailAddresses(configData);
            SMTPInformation = new AlertSMTPInformation(configData);
            NotifyAllPropertiesChange();
        }

        public int ActiveTabIndex
        {
            get { return _activeTabIndex; }
            set
            {
                _activeTabIndex = value;
                NotifyOfPropertyChange(() => ActiveTabIndex);
            }
        }

        public List<DiskViewModel> DiskHealthConfigurations
        {
            get { return _settingsManager.DiskHealthConfigurations; }
        }

        public ATAAlertTypes AlertTypes { get; private set; }

        public AlertEmailAddresses EmailAddresses { get; private set; }

        public AlertSMTPInformation SMTPInformation { get; private set; }

        private bool _hasCheckedForAdmin;
        private bool _isAdmin;
        public bool CanEditSettings
        {
            get
            {
                if (!_hasCheckedForAdmin)
                {
                    _isAdmin = UserAdminHelper.IsAdmin();
                    _hasCheckedForAdmin = true;
                }
                return _isAdmin;
            }
        }

        public override bool CanClose()
        {
            _diskHealthManager.SaveDiskHealthConfigData();
            return true;
        }

        public override string HelpTopic
        {
            get { return _activeTabIndex == 0 ? AppConstants.HelpTopicBasicDiscConfiguration : AppConstants.HelpTopicAdvancedDiscConfiguration; }
        }
    }
}
