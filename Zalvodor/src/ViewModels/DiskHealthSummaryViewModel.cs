/*
 * A shared screen exported through MEF that lists the settings manager's disk health
 * configurations. It restores the last selected disk from saved settings. While the screen is
 * active, it writes the current position back whenever the selection changes. Activation and
 * volume change events make every disk view model re-raise its property notifications, and each
 * disk's monitoring update re-raises this screen's notifications. Closing saves the disk health
 * configuration data. A small class pairs an alert level with its display text.
 */
using System;
using System.Linq;
using DkUserCtrl;
using System.ComponentModel.Composition;
using Zalvodor.Contracts;
using Zalvodor.Framework;
using Zalvodor.Properties;
using System.Windows;

namespace Zalvodor.ViewModels
{
    /// <summary>
    /// Computes the display text once in the constructor, and ToString returns it so bound controls
    /// show the text.
    /// </summary>
    public class DiskAlertLevel
    {
        public DiskAlertLevel(AlertLevel level)
        {
            Level = level;
            AlertLevelText = level.AsText();
        }

        public AlertLevel Level { get; private set; }
        public string AlertLevelText { get; private set; }

        public override string ToString()
        {
            return AlertLevelText;
        }

        /// <summary>
        /// The hash comes from the text, so instances with equal text hash alike, while Equals
        /// still compares references.
        /// </summary>
        public override int GetHashCode()
        {
            return AlertLevelText.GetHashCode();
        }
    }

    [Export(typeof(IDiskHealthSummary))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class DiskHealthSummaryViewModel : DkScreen, IDiskHealthSummary
    {
        private readonly Settings _settings;
        private readonly SettingsManager _settingsManager;

        public DiskHealthSummaryViewModel()
        {
            _settings = Settings.Default;
            // The cast to the concrete SettingsManager throws InvalidCastException if the
            // container supplies another implementation.
            _settingsManager = (SettingsManager)Container.Get<ISettingsManager>();

            DiskHealthConfigurations = new System.Windows.Data.CollectionView(_settingsManager.DiskHealthConfigurations);

            // The selection is restored before the CurrentChanged handler is attached, so this
            // initial move does not write back to settings.
            InitializeDisk();
            DiskHealthConfigurations.CurrentChanged += DiskHealthConfigurationsOnCurrentChanged;

            _settingsManager.VolumeChange += Refresh;

        }

        public override void Activate()
        {
            Refresh();
        }

        public override void Refresh()
        {
            // Does nothing while inactive; Activate calls this, so an inactive screen catches up
            // when it is shown.
            if (!IsActive)
            {
                return;
            }

            foreach (DiskViewModel oneConfig in DiskHealthConfigurations)
            {
                oneConfig.NotifyAllPropertiesChange();
            }

            base.Refresh();
        }

        void InitializeDisk()
        {
            // Position 0 and any out-of-range position both select the first item, so a stored 5
            // with 3 disks selects position 0.
            if (_settings.DiskHealthSummary_SelectedDisk == 0 ||
                _settings.DiskHealthSummary_SelectedDisk >= DiskHealthConfigurations.Count)
            {
                DiskHealthConfigurations.MoveCurrentToFirst();
            }
            else
            {
                DiskHealthConfigurations.MoveCurrentToPosition(_settings.DiskHealthSummary_SelectedDisk);
            }

            // Only disks present at construction get the handler, because the view is built once.
            foreach (DiskViewModel oneConfig in DiskHealthConfigurations)
            {
                oneConfig.MonitoringUpdated += NotifyAllPropertiesChange;
            }
        }

        private void DiskHealthConfigurationsOnCurrentChanged(object sender, EventArgs eventArgs)
        {
            // Selection changes made while the screen is inactive are not persisted.
            if (!IsActive)
            {
                return;
            }

            _settings.DiskHealthSummary_SelectedDisk = DiskHealthConfigurations.CurrentPosition;
            NotifyAllPropertiesChange();
        }

        /// <summary>
        /// Saves first and then always allows closing.
        /// </summary>
        public override bool CanClose()
        {
            DiskHealthManager.GetInstance().SaveDiskHealthConfigData();
            return true;
        }

        public System.Windows.Data.CollectionView DiskHealthConfigurations { get; private set; }

        public DiskViewModel SelectedDiskHealth
        {
            get { return (DiskViewModel)DiskHealthConfigurations.CurrentItem; }
        }

        /// <summary>
        /// Returns false when no disk is selected or the selected disk is not monitored.
        /// </summary>
        public bool CanViewSmartDetails { get { return SelectedDiskHealth != null && SelectedDiskHealth.IsMonitoringDiskHealth; } }

        public void ShowDiskHealthDetails()
        {
            Shell.ShowDiskHealthDetails(SelectedDiskHealth);
        }

        public string LastStatusUpdateMessage
        {
            get { return CommonFunctions.GetLastUpdateMessage(_settingsManager.LastDiskHealthUpdateTime); }
        }

        public void ShowBasicDiskConfiguration()
        {
            Shell.ShowBasicDiskConfiguration();
        }

        public override string HelpTopic
        {
            get { return "Disk_Health_Summary.htm"; }
        }
    }
}
