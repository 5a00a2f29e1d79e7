/*
 * Keeps the alert list of one disk for the alert report screen. Showing the screen or picking
 * another disk asks the engine for the last 30 days of that disk's alerts at the chosen level. The
 * reply comes as a static manager event, handled on the UI thread, which copies the manager's
 * history under its data lock and filters it by the chosen level. Picking a level only filters
 * what has already arrived.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DkUserCtrl;
using Zalvodor.Contracts;
using Zalvodor.Core;
using Zalvodor.Framework;
using Zalvodor.Utils;

namespace Zalvodor.ViewModels
{
    /// <summary>
    /// The disk alert report: the alerts the engine raised for one disk over the last days, all of
    /// them or those of one level. The history is asked for each time the screen is shown or another
    /// disk is chosen; choosing a level filters what has arrived.
    /// </summary>
    [Export(typeof(IDiskReport))]
    public class DiskReportViewModel : DkScreen, IDiskReport
    {
        private const uint ALERT_HISTORY_DAYS = 30;

        private readonly SettingsManager _settingsManager;
        private readonly DkUserCtrl.DiskHealthManager _diskHealthManager;
        private DiskViewModel _selectedDisk;
        private DiskAlertLevel _selectedAlertLevel;

        public DiskReportViewModel()
        {
            _settingsManager = (SettingsManager)Container.Get<ISettingsManager>();
            _diskHealthManager = DkUserCtrl.DiskHealthManager.GetInstance();

            AlertLevels = new List<DiskAlertLevel>
            {
                new DiskAlertLevel(AlertLevel.None),
                new DiskAlertLevel(AlertLevel.Critical),
                new DiskAlertLevel(AlertLevel.Warning),
                new DiskAlertLevel(AlertLevel.Informational)
            };
            // The first entry, level None, stands for every level.
            _selectedAlertLevel = AlertLevels[0];
            AlertHistory = new List<AlertHistory>();

            DkUserCtrl.DiskHealthManager.OnUpdatedAlertHistoryData += (sender, args) => Execute.OnUIThread(DiskHealthManagerOnUpdatedAlertHistoryData);
            _settingsManager.VolumeChange += Refresh;
        }

        public override void Activate()
        {
            // Falls back to the first configured disk when none was picked or the picked one is no
            // longer in the list; with no disks at all it stays null and no request is sent.
            if (_selectedDisk == null || !Disks.Contains(_selectedDisk))
                _selectedDisk = Disks.FirstOrDefault();
            RequestAlertHistory();
            base.Activate();
        }

        public List<DiskViewModel> Disks
        {
            get { return _settingsManager.DiskHealthConfigurations; }
        }

        public DiskViewModel SelectedDisk
        {
            get { return _selectedDisk; }
            set
            {
                // Reselecting the same disk sends no second request.
                if (value == _selectedDisk)
                    return;
                _selectedDisk = value;
                // Cleared at once so the previous disk's alerts are not shown while the new
                // history is on its way.
                AlertHistory = new List<AlertHistory>();
                RequestAlertHistory();
                NotifyAllPropertiesChange();
            }
        }

        public List<DiskAlertLevel> AlertLevels { get; private set; }

        public DiskAlertLevel SelectedAlertLevel
        {
            get { return _selectedAlertLevel; }
            set
            {
                // A null choice falls back to None, so the filter below always has a level.
                _selectedAlertLevel = value ?? AlertLevels[0];
                LoadAlertHistory();
                NotifyOfPropertyChange(() => SelectedAlertLevel);
            }
        }

        public List<AlertHistory> AlertHistory { get; private set; }

        public override string HelpTopic
        {
            get { return AppConstants.HelpTopicDiskAlertReport; }
        }

        private void RequestAlertHistory()
        {
            if (_selectedDisk == null)
                return;
            ApiHelper.DiskHealthManager_RequestAlertHistoryData(ALERT_HISTORY_DAYS, _selectedDisk.Guid, _selectedAlertLevel.Level);
        }

        private void LoadAlertHistory()
        {
            List<AlertHistory> history;
            lock (_diskHealthManager.DiskHealthDataLock)
            {
                // Copied under the lock so filtering works on a snapshot the manager cannot change
                // midway.
                history = new List<AlertHistory>(_diskHealthManager.alertHistoryList);
            }
            // Alerts carry their level as text, so the enum name is compared, e.g. Warning matches
            // only alerts whose level reads "Warning".
            AlertHistory = _selectedAlertLevel.Level == AlertLevel.None
                ? history
                : history.Where(alert => alert.Level == _selectedAlertLevel.Level.ToString()).ToList();
            NotifyOfPropertyChange(() => AlertHistory);
        }

        private void DiskHealthManagerOnUpdatedAlertHistoryData()
        {
            LogHelper.Log(LogLevel.Debug, "<-- API Callback: DiskHealthManager.OnUpdatedAlertHistoryData (DiskReportViewModel)");
            LoadAlertHistory();
        }
    }
}
