/*
 * Drives the manual defragment and reclaim-space screen for one selected volume out of the
 * settings manager's shared volume collection, and talks to its view through three events instead
 * of data binding. The selection is saved to user settings as a row index, and the volume the last
 * manual job ran on is saved by GUID, so the constructor can restore both. Handlers are wired once
 * per volume, both in the constructor and for each volume the settings manager later reports as
 * new; they move work to the UI thread and do nothing while the screen is inactive. A two-second
 * one-shot timer requests performance data for the selected volume; it is started on activation
 * and on each selection change.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Threading;
using Zalvodor.Contracts;
using Zalvodor.Framework;
using Zalvodor.Properties;
using DkUserCtrl;

namespace Zalvodor.ViewModels
{
    /// <summary>
    /// Exported as one shared instance, so every importer of IManualOperations sees the same
    /// selection, timer and event subscribers.
    /// </summary>
    [Export(typeof(IManualOperations))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ManualOperationsViewModel : DkScreen, IManualOperations
    {
        /// <summary>
        /// This view model isn't bound to data against it's view, but it needs to notify
        /// it's view model of updates and owns all the behavior. These events are used to communicate.
        /// </summary>
        public event Action UpdateView;
        /// <summary>
        /// Raised on the UI thread for each progress report from any subscribed volume, but only
        /// while this screen is active.
        /// </summary>
        public event Action ProgressUpdate;
        /// <summary>
        /// Raised on the UI thread when any subscribed volume finishes, provided the screen is
        /// active.
        /// </summary>
        public event Action Finished;

        /// <summary>
        /// Ticks on the dispatcher thread. HandleTimerTick stops it on its first active tick, so
        /// each Start yields a single delayed data request.
        /// </summary>
        private readonly DispatcherTimer _timer = new DispatcherTimer();
        /// <summary>
        /// The volume the last manual job was started on. It can differ from the selected volume,
        /// and the status texts further down read from it.
        /// </summary>
        private VolumeViewModel _lastVolumeToBeProcessed;
        private readonly SettingsManager _settingsManager;
        private VolumeViewModel _selectedVolume;
        private readonly Properties.Settings _settings;

        public ManualOperationsViewModel()
        {
            _settings = Zalvodor.Properties.Settings.Default;
            _timer.Tick += (sender, args) => HandleTimerTick();
            _timer.Interval = TimeSpan.FromSeconds(2);

            _settingsManager = (SettingsManager)Container.Get<ISettingsManager>();

            // Resets a saved row index that no longer fits the list. For example, a saved 5 with
            // three volumes becomes 0; with an empty list the index becomes 0 and the selection
            // stays null.
            if (_settings.SelectedVolumeRowIndex >= VolumeHealthDetails.Count) _settings.SelectedVolumeRowIndex = 0;
            _selectedVolume = VolumeHealthDetails.ElementAtOrDefault(_settings.SelectedVolumeRowIndex);

            foreach(var volume in VolumeHealthDetails)
            {
                // Matches the GUID that ReclaimSpace or Defragment stored. An empty saved GUID
                // matches nothing.
                if (!string.IsNullOrEmpty(_settings.ManualOperations_LastProcessedVolumeGuid) && _settings.ManualOperations_LastProcessedVolumeGuid == volume.GUID)
                    _lastVolumeToBeProcessed = volume;               

                SubscribeToVolumeEvents(volume);
            }

            // VolumeChange re-runs Refresh, which also reselects when the current volume has gone.
            // NewVolume wires the same handlers that a volume present at construction gets.
            _settingsManager.VolumeChange += (Refresh);
            _settingsManager.NewVolume += SubscribeToVolumeEvents;
        }

        private void SubscribeToVolumeEvents(VolumeViewModel volume)
        {
            // With no selection the null-conditional yields null, so a volume is marked selected
            // only when its GUID equals the selected one.
            volume.IsSelected = (_selectedVolume?.GUID == volume.GUID);

            volume.ProgressUpdate += () => Execute.OnUIThread(VolumeHealthDetailOnProgressUpdate);
            volume.Finished += () => Execute.OnUIThread(VolumeHealthDetailOnFinished);
            // A failed start only asks the view to redraw; Finished is not raised.
            volume.FailedToStart += () =>
            {
                if(IsActive)
                    Execute.OnUIThread(UpdateView);
            };
            volume.ProcessingStatusChanged += () =>
            {
                if(IsActive)
                    NotifyAllPropertiesChange();
            };
        }

        /// <summary>
        /// Refreshes first so the view shows current state, then arms the one-shot data timer.
        /// </summary>
        public override void Activate()
        {
            Refresh();
            _timer.Start();
        }

        public override void Refresh()
        {
            //if we are no longer in the list of volumes...
            if(_selectedVolume != null && VolumeHealthDetails.All(v => v.GUID != _selectedVolume.GUID))
            {
                // Falls back to the saved row, capped at the last row: a saved 4 with three
                // volumes picks row 2. With an empty list the index is -1, ElementAtOrDefault
                // gives null, the setter ignores null, and the old selection is kept.
                int rowIndex = _settings.SelectedVolumeRowIndex > VolumeHealthDetails.Count - 1 ? VolumeHealthDetails.Count - 1 : _settings.SelectedVolumeRowIndex;
                SelectedVolume = VolumeHealthDetails.ElementAtOrDefault(rowIndex);
                // Setting SelectedVolume already calls Refresh, so returning here avoids
                // requesting data and notifying the view twice.
                return; //Path of this subsequent is ok to call refresh as well
            }

            // Asks every volume in the collection for performance data, not only the selected one.
            _settingsManager.VolumeHealthDetails.RequestVolumePerformanceData();

            if(IsActive)
            {
                Execute.OnUIThread(UpdateView);
                NotifyAllPropertiesChange();
            }
        }

        //This is fine to break so as to avoid thinking about threading and let a model talk directly to the view...
        public string DefragmentToolTip
        {
            get { return SelectedVolume == null ? null : SelectedVolume.DefragmentToolTip; }
        }

        /// <summary>
        /// Notifies the view that processing of a volume has finished
        /// </summary>
        private void VolumeHealthDetailOnFinished()
        {
            if (IsActive)
                Execute.OnUIThread(Finished);
        }

        /// <summary>
        /// Updates the progress
        /// Done because I don't want to notify all properties when progress has changed - it would rerender the whole grid
        /// </summary>
        private void VolumeHealthDetailOnProgressUpdate()
        {
            if (!IsActive)
                return;

            Execute.OnUIThread(ProgressUpdate);
            NotifyAllPropertiesChange();
        }

        public VolumeCollectionViewModel VolumeHealthDetails
        {
            get { return _settingsManager.VolumeHealthDetails; }
        }

        public VolumeViewModel SelectedVolume
        {
            get { return _selectedVolume; }
            set
            {
                // Null and a re-selection of the same instance are ignored, so the work below runs
                // only on a real change.
                if (value == null || _selectedVolume == value)
                    return;

                _selectedVolume = value;

                int rowIndex = 0;
                foreach(var volume in VolumeHealthDetails)
                {
                    volume.IsSelected = (volume.GUID == _selectedVolume.GUID); //volume.IsSelected requires the selected volume be in the listing - a listing used to build VolumeHealthDetails when saveSelectedVol is false
                    // The row index is matched by reference while IsSelected is matched by GUID.
                    // This index is the value the constructor and Refresh fall back on.
                    if (volume == _selectedVolume) _settings.SelectedVolumeRowIndex = rowIndex; //Save the users selection
                    rowIndex++;
                }

                Refresh();
                // The first tick stops the timer, so it is restarted here to make one delayed
                // request for the new selection.
                if(!_timer.IsEnabled)
                    _timer.Start();
            }
        }

        public string ProcessMessage
        {
            get
            {
                // Empty with no selection. Otherwise it shows the message of the last processed
                // volume, which need not be the selected one, or a not-run text when no job has
                // been started.
                return SelectedVolume == null ? 
                    string.Empty :
                    _lastVolumeToBeProcessed == null ? 
                    Resources.ManualOperationsViewModel_NoManualJobHasBeenRun : 
                    _lastVolumeToBeProcessed.ProcessMessage;
            }
        }

        public bool ShouldShowRecordsProcessed
        {
            // Defaults to true when there is no volume to ask, so the records row stays shown.
            get { return SelectedVolume == null || _lastVolumeToBeProcessed == null || _lastVolumeToBeProcessed.ShouldShowRecordsProcessed; }
        }

        public void ReclaimSpace()
        {
            // Requires a selected volume. The GUID is stored in settings before the job starts so
            // the constructor can restore the last processed volume later.
            _lastVolumeToBeProcessed = SelectedVolume;
            _settings.ManualOperations_LastProcessedVolumeGuid = SelectedVolume.GUID;
            SelectedVolume.Start(VolumeViewModel.ProcessingState.ReclaimSpace);
            Refresh();
        }

        public void Defragment()
        {
            _lastVolumeToBeProcessed = SelectedVolume;
            _settings.ManualOperations_LastProcessedVolumeGuid = SelectedVolume.GUID;
            SelectedVolume.Start(VolumeViewModel.ProcessingState.Defragment);
            Refresh();
        }

        /// <summary>
        /// While the screen is inactive the tick returns without stopping the timer, so it keeps
        /// firing every two seconds until the screen is active again.
        /// </summary>
        private void HandleTimerTick()
        {
            if(!IsActive)
                return;
            _timer.Stop();
            SelectedVolume.RequestPerformanceData(); //This call must know to request everything the user could possibly want.. I dont want the user to have to wait for the 2 minute request all over again every time...
        }

        /// <summary>
        /// Stops the timer before the base class decides, so the timer is stopped even if the close
        /// is refused.
        /// </summary>
        public override bool CanClose()
        {
            _timer.Stop();
            return base.CanClose();
        }

        public bool IsDefragmentEnabled
        {
            get 
            {
                if (_selectedVolume == null)
                    return false;

                // Defragmenting needs both the product's defrag availability and the volume's own
                // readiness.
                return _selectedVolume.IsDefragAvailable && _selectedVolume.CanDefragment;
            }
        }

        public bool IsReclaimSpaceEnabled
        {
            get 
            {
                if (_selectedVolume == null)
                    return false;

                return _selectedVolume.IsReclaimSpaceEnabled;
            }
        }

        public bool IsReclaimSpaceGenerallyAvailable
        {
            get
            {
                if (_selectedVolume == null)
                    return false;

                return _selectedVolume.IsReclaimSpaceGenerallyAvailable;
            }
        }

        public bool IsProcessing
        {
            get 
            {
                if (_selectedVolume == null)
                    return false;

                return _selectedVolume.IsProcessing;
            }
        }

        public void StopProcessing()
        {
            // Requires a selected volume; Refresh then re-notifies the view of the new state.
            _selectedVolume.Stop();
            Refresh();
        }

        public void Pause()
        {
            _selectedVolume.Pause();
            Refresh();
        }

        public override string HelpTopic
        {
            get { return "Manual_Processes.htm"; }
        }

        public bool IsAnalysisOrDefragInProgress
        {
            get
            {
                if (_selectedVolume == null)
                    return false;

                return _selectedVolume.IsDefragOrReclaimSpaceInProgress;
            }
        }

        public bool IsSpaceReclamationInProgress
        {
            get { return SelectedVolume != null && SelectedVolume.IsReclaimingSpace; }
        }

        public bool IsStopEnabled
        {
            get { return SelectedVolume != null && SelectedVolume.CanStop; }
        }

        public bool IsPauseResumeEnabled
        {
            get { return SelectedVolume != null && (SelectedVolume.CanResume || SelectedVolume.CanPause); }
        }

        public string LastRunText
        {
            get
            {
                if (_lastVolumeToBeProcessed == null)
                    return Resources.ManualOperationsViewModel_NotRunIndicator;

                // A stopped job reports when it started; a completed job reports when it
                // completed.
                DateTime lastRun = _lastVolumeToBeProcessed.LastActionWasStopped ? _lastVolumeToBeProcessed.LastStarted : _lastVolumeToBeProcessed.LastCompleted;
                // DateTime.MinValue means no time was recorded and shows the not-run text. Any
                // other value uses the current culture's general date and long time pattern.
                return lastRun > DateTime.MinValue ?
                    lastRun.ToString("G") :
                    Resources.ManualOperationsViewModel_NotRunIndicator;
            }
        }

        public string RecordsProcessedLabel
        {
            // Until a manual job has run, the label and text fall back to resource strings.
            get { return _lastVolumeToBeProcessed == null ? Resources.ManualOperationsViewModel_ManualJobStats : _lastVolumeToBeProcessed.RecordsProcessedLabel; }
        }

        public string RecordsProcessedText
        {
            get {return _lastVolumeToBeProcessed == null ? Resources.ManualOperationsViewModel_NotRunIndicator : _lastVolumeToBeProcessed.RecordsProcessedText; }
        }
    }
}
