/*
 * Keeps the UI state for one volume's manual defragment or space-reclamation run, plus that
 * volume's schedule exclusion spans. Start, Pause, Resume and Stop send commands through ApiHelper
 * and move a ProcessingState machine. Engine callbacks arrive as static VolumeDataManager events,
 * which every instance receives. Each handler drops callbacks for other GUIDs and hands the work
 * to the UI thread, where the counters are updated and the view is told through the Action events
 * and NotifyAllPropertiesChange. The last run's action, times and counter are copied into
 * Settings.Default and read back at construction, but only when the stored GUID matches this
 * volume.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using Zalvodor.Contracts;
using Zalvodor.Core;
using Zalvodor.Framework;
using Zalvodor.Properties;
using Zalvodor.Utils;
using DkUserCtrl;
using Action = System.Action;
using Settings = Zalvodor.Properties.Settings;

namespace Zalvodor.ViewModels
{
    /// <summary>
    /// One instance exists per VolumeData. Most property getters read _volume, _processingStatus or
    /// _lastStartAction directly, so any change to these fields is followed by
    /// NotifyAllPropertiesChange.
    /// </summary>
    public class VolumeViewModel : ViewModelBase
    {
        /// <summary>
        /// Start moves NoProcessing to Starting. OnStart then sets the running state from
        /// _lastStartAction. Pause/Resume and OnPaused toggle the paused variants, and Stop, end of
        /// scan or a failed start return to NoProcessing.
        /// </summary>
        public enum ProcessingState { NoProcessing, Starting, Defragment, DefragmentPaused, ReclaimSpace, ReclaimSpacePaused }
        
        /// <summary>
        /// Job type passed to ScheduleManager both when exclusion spans are read and when their
        /// triggers are written back, so reads and writes address the same job.
        /// </summary>
        private const DkJobType JOB_TYPE = DkJobType.DKTYPE_IDLE;
        /// <summary>
        /// Free-space change, in the units of VolumeData.FreeSpace, below which
        /// HasVolumeUsedPropertiesChanged ignores the difference.
        /// </summary>
        private const ulong MAX_FREESPACE_DELTA = 10000000; // 10 MB

        public event Action SelectionChanged;
        public event Action ProgressUpdate;
        public event Action Finished;
        public event Action FailedToStart;
        public event Action ProcessingStatusChanged;

        private readonly ScheduleManager _scheduleManager;
        private VolumeData _volume;
        private readonly VolumeDataManager _volumeDataManager;
        private readonly string _guid;
        private bool _isSelected;
        /// <summary>
        /// Remembers which operation was started last. It picks the engine call in Stop, the
        /// progress source, the counter slot in settings and the wording of messages, even after
        /// the run has ended.
        /// </summary>
        private ProcessingState _lastStartAction;
        private DateTime _lastCompleted;
        private DateTime _lastStarted;
        private DateTime _lastStopped;
        /// <summary>
        /// Holds clusters marked when _lastStartAction is ReclaimSpace, and files moved or
        /// fragments eliminated otherwise.
        /// </summary>
        private ulong _recordsProcessed;
        /// <summary>
        /// Stays unset until LoadExclusionSpans runs. The exclusion query and update methods read
        /// it directly.
        /// </summary>
        private List<ExclusionSpan> _exclusionSpans;
        private readonly ProductData _productData;
        private readonly Settings _settings;
        private ProcessingState _processingStatus;

        public ProcessingState ProcessingStatus { get { return _processingStatus; } }

        /// <summary>
        /// Subscribes to the static VolumeDataManager events before restoring saved state.
        /// Callbacks for every volume then reach this instance and are filtered by _guid in each
        /// handler.
        /// </summary>
        public VolumeViewModel(VolumeData volume, ScheduleManager scheduleManager)
        {
            _guid = volume.VolGUID;
            _volume = volume;
            _productData = (ProductData)Container.Get<IProductData>();
            _settings = Settings.Default;
            _scheduleManager = scheduleManager;
            _volumeDataManager = VolumeDataManager.GetInstance();
            VolumeDataManager.OnUpdatedEngineStartFail += VolumeDataManagerOnUpdatedEngineStartFail;
            VolumeDataManager.OnUpdatedEndScan += VolumeDataManagerOnUpdatedEndScan;
            VolumeDataManager.OnUpdatedEngineStatusData += VolumeDataManagerOnUpdatedEngineStatusData;
            VolumeDataManager.OnUpdatedSpaceReclamData += VolumeDataManagerOnUpdatedSpaceReclamData;
            LoadSettings();
        }

        /// <summary>
        /// Logs the callback with an "(Ignored)" marker when the GUID belongs to another volume,
        /// and does nothing further.
        /// </summary>
        private void VolumeDataManagerOnUpdatedTveData(object sender, VolumeEventArgs args)
        {
            var ignored = args.VolumeGuid != _guid ? "(Ignored)" : string.Empty;
            LogHelper.Log(LogLevel.Debug, string.Format("<-- API Callback {0}: VolumeDataManager.OnUpdatedTveData GUID: {1} Volume: {2} {3}", ignored, _guid, _volume.DriveLetter, _volume.VolumeLabel));
#pragma warning disable 642
            if (args.VolumeGuid != _guid) { return; }
#pragma warning restore 642
        }

        /// <summary>
        /// Settings hold the state of a single volume, tagged by
        /// ManualOperations_LastProcessedVolumeGuid. Any other volume keeps default field values,
        /// that is DateTime.MinValue times, NoProcessing and a zero counter.
        /// </summary>
        private void LoadSettings()
        {
            // Make sure we are not loading some other volume's settings.
            if (string.IsNullOrEmpty(_settings.ManualOperations_LastProcessedVolumeGuid) || _settings.ManualOperations_LastProcessedVolumeGuid != _guid)
                return;

            try
            {
                _lastStopped = _settings.ManualOperations_LastTimeStopped;
                // The stored int is cast straight to ProcessingState.
                _lastStartAction = (ProcessingState)_settings.ManualOperations_LastStartAction;
                _lastStarted = _settings.ManualOperations_LastTimeStarted;
                _lastCompleted = _settings.ManualOperations_LastTimeCompleted;
                // The counter is read from the same slot SaveSettings writes for that action:
                // ClustersMarked for reclamation, FragmentsEliminated for anything else.
                _recordsProcessed = _lastStartAction == ProcessingState.ReclaimSpace ? _settings.ManualOperations_ClustersMarked : _settings.ManualOperations_FragmentsEliminated;
            }
            catch (Exception e)
            {
                // A failing read is only logged. Fields assigned before the failure keep their
                // loaded values, and the rest keep their defaults.
                LogHelper.Log(LogLevel.Info, "Could not load settings for volume " + DriveLetter + "\nError message: " + e);
            }
        }

        /// <summary>
        /// Reclamation progress callback: it refreshes the counter with isFinished false and raises
        /// ProgressUpdate on the UI thread.
        /// </summary>
        private void VolumeDataManagerOnUpdatedSpaceReclamData(object sender, VolumeEventArgs args)
        {
            var ignored = args.VolumeGuid != _guid ? "(Ignored)" : string.Empty;
            LogHelper.Log(LogLevel.Debug, string.Format("<-- API Callback {0}: VolumeDataManager.OnUpdatedSpaceReclamData GUID: {1} Volume: {2} {3}", ignored, _guid, _volume.DriveLetter, _volume.VolumeLabel));
            #pragma warning disable 642
            if (args.VolumeGuid != _guid) { return; }
            #pragma warning restore 642

            UpdateRecordsProcessed(false);
            Execute.OnUIThread(ProgressUpdate);
        }

        public uint DiskId { get { return _volume.dwPhysicalDiskNum; } }
        /// <summary>
        /// DiskId is formatted with "0", so disk 2 gives "2" in the resource text.
        /// </summary>
        public string DiskIdName { get { return string.Format(Resources.Disk_TextMessage, DiskId.ToString("0")); } }
        public string DiskGuid { get { return ""; } }
        public bool IsDetectedAsSSD { get { return _volume.bIsSSDRegardlessLicense; } }
        public bool IsDetectedAsRASD { get { return _volume.bIsRASD; } }

        /// <summary>
        /// Engine status callbacks for this volume are passed to the UI thread, where the counter
        /// is refreshed and ProgressUpdate is raised.
        /// </summary>
        private void VolumeDataManagerOnUpdatedEngineStatusData(object sender, VolumeEventArgs args)
        {
            var ignored = args.VolumeGuid != _guid ? "(Ignored)" : string.Empty;
            LogHelper.Log(LogLevel.Debug, string.Format("<-- API Callback {0}: VolumeDataManager.OnUpdatedEngineStatusData GUID: {1} Volume: {2} {3}", ignored, _guid, _volume.DriveLetter, _volume.VolumeLabel));
            #pragma warning disable 642
            if (args.VolumeGuid != _guid) { return; }
            #pragma warning restore 642
            
            Execute.OnUIThread(VolumeDataManager_OnOnUpdatedEngineStatusData);
        }

        /// <summary>
        /// End-of-scan callbacks for this volume run VolumeDataManager_OnOnUpdatedEndScan on the UI
        /// thread.
        /// </summary>
        private void VolumeDataManagerOnUpdatedEndScan(object sender, VolumeEventArgs args) 
        {
            var ignored = args.VolumeGuid != _guid ? "(Ignored)" : string.Empty;
            LogHelper.Log(LogLevel.Debug, string.Format("<-- API Callback {0}: VolumeDataManager.OnUpdatedEndScan GUID: {1} Volume: {2} {3}", ignored, _guid, _volume.DriveLetter, _volume.VolumeLabel));
            #pragma warning disable 642
            if (args.VolumeGuid != _guid) { return; }
            #pragma warning restore 642

            Execute.OnUIThread(VolumeDataManager_OnOnUpdatedEndScan);
        }

        /// <summary>
        /// Start-failure callbacks for this volume run OnStartFailed on the UI thread.
        /// </summary>
        private void VolumeDataManagerOnUpdatedEngineStartFail(object sender, VolumeEventArgs args)
        {
            var ignored = args.VolumeGuid != _guid ? "(Ignored)" : string.Empty;
            LogHelper.Log(LogLevel.Debug, string.Format("<-- API Callback {0}: VolumeDataManager.OnUpdatedEngineStartFail GUID: {1} Volume: {2} {3}", ignored, _guid, _volume.DriveLetter, _volume.VolumeLabel));
            #pragma warning disable 642
            if (args.VolumeGuid != _guid) { return; }
            #pragma warning restore 642

            Execute.OnUIThread(OnStartFailed);
        }

        /// <summary>
        /// Moves Starting, or a paused state, into the running state named by _lastStartAction. It
        /// is skipped when already running. If nothing was ever started, _lastStartAction is
        /// NoProcessing and the status stays idle.
        /// </summary>
        public void OnStart()
        {
            if (_processingStatus == ProcessingState.Defragment || _processingStatus == ProcessingState.ReclaimSpace)
                return;

            _processingStatus = _lastStartAction;
            NotifyAllPropertiesChange();
            Execute.OnUIThread(ProcessingStatusChanged);
        }

        /// <summary>
        /// Swaps in the new snapshot only when a property this view uses has changed. Only a
        /// selected view is refreshed; an unselected one refreshes when IsSelected turns true.
        /// </summary>
        public bool CheckForChangesAndUpdateVolumeData(VolumeData volume)
        {
            if (!HasVolumeUsedPropertiesChanged(volume, _volume))
            {
                return false;
            }

            _volume = volume;
            if (_isSelected)
            {
                NotifyAllPropertiesChange();
            }

            return true;
        }


        /// <summary>
        /// An idle volume ignores the failure. Otherwise the state goes back to NoProcessing, and
        /// an error dialog appears when VolumeDataManager holds an error entry for this GUID.
        /// </summary>
        public void OnStartFailed()
        {
            if (_processingStatus == ProcessingState.NoProcessing)
                return;

            _processingStatus = ProcessingState.NoProcessing;

            if (_volumeDataManager.engineStartError.ContainsKey(_guid))
            {
                var error = _volumeDataManager.engineStartError[_guid];
                var message = GetStartErrorMessage(error.dwErrorCode);
                ErrorHandler.ShowError(message, null);
            }

            // FailedToStart and the property refresh reach only the selected view.
            // ProcessingStatusChanged is raised for every volume.
            if (IsSelected)
            {
                Execute.OnUIThread(FailedToStart);
                NotifyAllPropertiesChange();
            }
            Execute.OnUIThread(ProcessingStatusChanged);
        }

        /// <summary>
        /// The action word comes from _lastStartAction, with anything other than Defragment or
        /// ReclaimSpace falling back to the analysis text. Two specific codes each get their own
        /// message naming the product, and any other code gets the generic message naming the
        /// action and the volume.
        /// </summary>
        private string GetStartErrorMessage(uint dwErrorCode)
        {
            string action;
            switch (_lastStartAction)
            {
                case ProcessingState.Defragment:
                    action = Resources.Common_defragmentation;
                    break;
                case ProcessingState.ReclaimSpace:
                    action = Resources.Common_reclaiming_space;
                    break;
                default:
                    action = Resources.Common_analysis;
                    break;
            }
            switch (dwErrorCode)
            {
                case 23:
                    return string.Format(Resources.Error_EngineStart_CRC, ProductInfoHelper.Product, Volume);
                case 0x70000008:
                    return string.Format(Resources.Error_EngineStart_VssShadowCopyEnabled, ProductInfoHelper.Product, Volume);
            }
            
            return string.Format(Resources.Error_EngineStart_Unknown, action, Volume);
        }

        /// <summary>
        /// Returns true when any listed identity field differs, or when free space moved by at
        /// least MAX_FREESPACE_DELTA. For example, going from 5,000,000,000 to 4,995,000,000 is a
        /// delta of 5,000,000, which on its own does not count as a change.
        /// </summary>
        private bool HasVolumeUsedPropertiesChanged(VolumeData original, VolumeData updated)
        {
            // Subtracts the smaller value from the larger so the unsigned difference cannot wrap
            // around.
            var freeSpaceDelta = original.FreeSpace > updated.FreeSpace ? original.FreeSpace - updated.FreeSpace : updated.FreeSpace - original.FreeSpace;
            var lesserFreeSpace = freeSpaceDelta < MAX_FREESPACE_DELTA;

            return original.DiskSize != updated.DiskSize ||
                   original.DriveLetter != updated.DriveLetter ||
                   original.FileSystem != updated.FileSystem ||
                   original.MountPoint != updated.MountPoint ||
                   original.Name != updated.Name ||
                   original.VolumeLabel != updated.VolumeLabel ||
                   original.VolumeName != updated.VolumeName ||
                   original.bIsVSSEnabledVol != updated.bIsVSSEnabledVol ||
                   !lesserFreeSpace;
        }

        /// <summary>
        /// Drive letter "C" with label "Data" gives "(C:) Data". With no letter the result keeps a
        /// leading space, " Data", which ProcessMessage trims. With neither, it is empty.
        /// </summary>
        public string Volume
        {
            get
            {
                var volumeLetter = string.IsNullOrEmpty(_volume.DriveLetter) ? string.Empty : string.Format("({0}:)", _volume.DriveLetter);
                var label = string.IsNullOrEmpty(_volume.VolumeLabel) ? string.Empty : " " + _volume.VolumeLabel;
                return string.Format("{0}{1}", volumeLetter, label);
            }
        }

        public string DriveName
        {
            get
            {
                return string.IsNullOrEmpty(DriveLetter) ? _volume.VolumeLabel : Drive;
            }
        }

        public string Drive { get { return DriveLetter + ":\\"; } }
        public string DriveLetter { get { return _volume.DriveLetter; } }
        public string FileSystem { get { return _volume.FileSystem; } }
        public string GUID { get { return _guid; } }

        /// <summary>
        /// Runs when the engine reports the scan finished. The counter is first taken as fragments
        /// eliminated, the completion time is stamped and the state is reset. Performance data is
        /// then requested and the state saved, all before the selected-only refresh and the
        /// Finished event.
        /// </summary>
        private void VolumeDataManager_OnOnUpdatedEndScan()
        {
            UpdateRecordsProcessed(true);
            _lastCompleted = DateTime.Now;
            _processingStatus = ProcessingState.NoProcessing;
            RequestPerformanceData();
            Execute.OnUIThread(ProcessingStatusChanged);
            SaveSettings();

            if (!_isSelected)
                return;

            NotifyAllPropertiesChange();
            Execute.OnUIThread(Finished);
        }

        /// <summary>
        /// Sends the request with both the GUID and the display name from Volume.
        /// </summary>
        public void RequestPerformanceData()
        {
            ApiHelper.PerfRelDataManager_RequestPerfRelVolumesData(_guid, Volume);
        }

        /// <summary>
        /// Must run before any exclusion query or UpdateExclusions, because those read
        /// _exclusionSpans without loading it.
        /// </summary>
        public void LoadExclusionSpans()
        {
            _exclusionSpans = _scheduleManager.GetExclusionSpans(_guid, JOB_TYPE);
        }

        /// <summary>
        /// True when a weekly span covers this weekday and time.
        /// </summary>
        internal bool HasWeekdayExclusion(WeekDayEnum weekDay, DateTime time)
        {
            return _exclusionSpans.Count != 0 && _exclusionSpans.Any(exclusionSpan => exclusionSpan.IsInWeeklyRange(weekDay, time));
        }

        /// <summary>
        /// True when a span tied to a specific date covers the given date and time.
        /// </summary>
        internal bool HasSpecificDateExclusion(DateTime selectedDate, DateTime time)
        {
            return _exclusionSpans.Any(exclusionSpan => exclusionSpan.IsInSpecificDateRange(selectedDate, time));
        }

        /// <summary>
        /// Edits happen in a fixed order. Old spans for the affected mode or dates are removed, new
        /// ones are built from the slot grid, and the whole span list is then written back as the
        /// job's triggers. An empty or null date list changes nothing, including the stored
        /// triggers.
        /// </summary>
        internal void UpdateExclusions(bool isWeekly, List<DateTime> dates, byte[,] timeSlotsStatus)
        {
            if (dates == null || dates.Count == 0) return;

            RemoveMatchingDates(isWeekly, dates);
            AddUpdatedExclusion(isWeekly, dates, timeSlotsStatus);

            ReplaceTriggersInXml();
        }

        private void ReplaceTriggersInXml()
        {
            // Rebuilds the full Triggers element from every span in the list, not just the edited
            // ones, and hands it to ScheduleManager to replace the existing triggers.
            var triggers = new XElement("Triggers", _exclusionSpans.Select(e => e.AddXmlTrigger()));
            _scheduleManager.ReplaceTriggers(_guid, JOB_TYPE, triggers);
        }

        /// <summary>
        /// Row n of timeSlotsStatus belongs to the n-th date, and each row has 48 half-hour slots.
        /// A 1 opens a range and a 0 closes it. For example, slots 2 and 3 set to 1 give a span
        /// from 01:00:00 to 01:59:59.
        /// </summary>
        private void AddUpdatedExclusion(bool isWeekly, IEnumerable<DateTime> dates, byte[,] timeSlotsStatus)
        {
            const int slotsInDay = 48;
            var rowIndex = 0;

            foreach (var date in dates)
            {
                // Add new exclusions for each date
                DateTime? rangeStart = null;
                for (var i = 0; i < slotsInDay; i++)
                {
                    // A range opens at the first 1 after a gap, at date plus 30 minutes times the
                    // slot index. A value other than 0 or 1 neither opens nor closes a range.
                    if (timeSlotsStatus[rowIndex, i] == 1 && !rangeStart.HasValue)
                    {
                        rangeStart = date.AddMinutes(30 * i);
                    }

                    // The last slot also closes any open range, so a run reaching midnight is
                    // still recorded.
                    if (timeSlotsStatus[rowIndex, i] == 0 || i == slotsInDay - 1)
                    {
                        if (rangeStart.HasValue)
                        {
                            // The end is one second before the closing slot starts, so consecutive
                            // spans never share a boundary second.
                            var rangeEnd = date.AddMinutes(30 * i).AddSeconds(-1);
                            // When the last slot itself is set, the range must include it. For
                            // example, a range reaching slot 47 gets 23:29:59 plus 30 minutes,
                            // which is 23:59:59.
                            if (i == slotsInDay - 1 && timeSlotsStatus[rowIndex, i] == 1)
                            {
                                rangeEnd = rangeEnd.AddMinutes(30);
                            }

                            if (isWeekly)
                            {
                                // Weekly spans keep only the weekday, taken from the date through
                                // a cast of DayOfWeek to WeekDayEnum.
                                _exclusionSpans.Add(new ExclusionSpan { IsWeekly = true, StartTime = rangeStart.Value, EndTime = rangeEnd, WeekDay = (WeekDayEnum)date.DayOfWeek });
                            }
                            else
                            {
                                _exclusionSpans.Add(new ExclusionSpan { IsWeekly = false, StartTime = rangeStart.Value, SelectedDate = date, EndTime = rangeEnd });
                            }
                            rangeStart = null;
                        }
                    }
                }

                rowIndex++;
            }
        }

        public string DefragmentToolTip { get { return Resources.Command_Defragment_ToolTip; } }

        /// <summary>
        /// In weekly mode every weekly span is removed, whatever dates were passed. In date mode
        /// only spans whose SelectedDate equals one of the dates are removed.
        /// </summary>
        private void RemoveMatchingDates(bool isWeekly, List<DateTime> dates)
        {
            var originalLength = _exclusionSpans.Count;

            // Walks backwards so that RemoveAt does not shift the indexes still to be visited.
            for (var i = originalLength - 1; i >= 0; i--)
            {
                if (isWeekly && _exclusionSpans[i].IsWeekly)
                {
                    _exclusionSpans.RemoveAt(i);
                }
                else if (!isWeekly && dates.Contains(_exclusionSpans[i].SelectedDate))
                {
                    _exclusionSpans.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Pause and Stop are blocked while Starting. Paused states count as processing, so
        /// CanPause stays true while paused, and Pause itself then returns early.
        /// </summary>
        public bool CanDefragment { get { return IsDefragAvailable && _processingStatus == ProcessingState.NoProcessing; } }
        public bool CanPause { get { return IsProcessing && !IsStarting; } }
        public bool CanResume { get { return IsPaused && !IsStarting; } }
        public bool CanStop { get { return IsProcessing && !IsStarting; } }

        /// <summary>
        /// All product variants require reclamation to be licensed and the volume idle. For the
        /// three variants named in the check, the disk must also be designated as HDD through
        /// ScheduleManager.
        /// </summary>
        public bool IsReclaimSpaceEnabled
        {
            get
            {
                if (ProductInfoHelper.IsVlocityServer ||
                    ProductInfoHelper.IsVlocityEndpoint ||
                    ProductInfoHelper.IsZalvodor)
                {
                    var diskType = _scheduleManager.GetDiskUserDesignatedType((int) DiskId);
                    return IsReclaimSpaceGenerallyAvailable && _processingStatus == ProcessingState.NoProcessing &&
                           diskType == DISK_TYPE.DKDISK_TYPE_HDD;
                }
                return IsReclaimSpaceGenerallyAvailable && _processingStatus == ProcessingState.NoProcessing;
            }
        }

        public bool IsReclaimSpaceGenerallyAvailable { get { return _productData.IsReclaimSpaceAvailable; } }

        /// <summary>
        /// Does nothing unless the volume is idle. It resets the counter, records the action and
        /// start time, and saves them before issuing the engine command. The state then stays
        /// Starting until OnStart, OnStartFailed or Stop changes it.
        /// </summary>
        public void Start(ProcessingState processingState)
        {
            if (_processingStatus != ProcessingState.NoProcessing) return;
            _recordsProcessed = 0;

            _lastStartAction = processingState;
            _lastStarted = DateTime.Now;
            SaveSettings();
            _processingStatus = ProcessingState.Starting;
            // Only Defragment and ReclaimSpace issue an engine call. Any other state passed in
            // still moves to Starting.
            if (processingState == ProcessingState.Defragment)
                ApiHelper.VolumeDataManager_StartDefragVolume(_guid);
            else if (processingState == ProcessingState.ReclaimSpace)
                ApiHelper.VolumeDataManager_StartReclamationVolume(_guid);
            NotifyAllPropertiesChange();
            Execute.OnUIThread(ProcessingStatusChanged);
        }

        /// <summary>
        /// Progress for a defragment run: it refreshes the counter as a running total and raises
        /// ProgressUpdate.
        /// </summary>
        private void VolumeDataManager_OnOnUpdatedEngineStatusData()
        {
            UpdateRecordsProcessed(false);
            Execute.OnUIThread(ProgressUpdate);
        }

        public string CurrentProgressPercentText { get { return CurrentProgressPercent + "%"; } }

        /// <summary>
        /// Reclamation reads uPercentReclaiming as is. Defragment progress reads dwPercentDone,
        /// reports 0 while Starting, and is capped at 100, so 130 is shown as 100. A missing entry
        /// for this GUID gives 0.
        /// </summary>
        public int CurrentProgressPercent
        {
            get
            {
                int progress;
                if (_lastStartAction == ProcessingState.ReclaimSpace)
                {
                    if (!_volumeDataManager._spaceReclamData.ContainsKey(_guid))
                        return 0;
                    progress = (int) _volumeDataManager._spaceReclamData[_guid].uPercentReclaiming;
                    return progress;
                }
                else
                {
                    if (!_volumeDataManager.statusData.ContainsKey(_guid))
                        return 0;
                    if (_processingStatus == ProcessingState.Starting)
                        return 0;
                    progress = _volumeDataManager.statusData[_guid].dwPercentDone;
                }
                return progress <= 100 ? progress : 100;
            }
        }        

        /// <summary>
        /// True only for a non-reclamation action that is not idle, including Starting and the
        /// paused states.
        /// </summary>
        public bool IsDefragOrReclaimSpaceInProgress
        {
            get { return _lastStartAction != ProcessingState.ReclaimSpace && _processingStatus != ProcessingState.NoProcessing; }
        }

        /// <summary>
        /// The stop time is saved even when nothing runs, which makes LastActionWasStopped true.
        /// Only then does the method return if idle. The engine command follows _lastStartAction,
        /// so a run in Starting or a paused state is stopped too.
        /// </summary>
        public void Stop()
        {
            _lastStopped = DateTime.Now;            
            SaveSettings();

            if (!IsProcessing) return;
            switch (_lastStartAction)
            {
                case ProcessingState.Defragment:
                    ApiHelper.VolumeDataManager_StopDefragVolume(_guid);
                    break;
                case ProcessingState.ReclaimSpace:
                    ApiHelper.VolumeDataManager_StopReclamationVolume(_guid);
                    break;
            }
            _processingStatus = ProcessingState.NoProcessing;
            NotifyAllPropertiesChange();
            Execute.OnUIThread(ProcessingStatusChanged);
        }

        /// <summary>
        /// Only the two running states pause. While Starting, no case matches, so the state is
        /// unchanged but notifications still fire.
        /// </summary>
        public void Pause()
        {
            if (!IsProcessing || IsPaused) return;
            switch (_processingStatus)
            {
                case ProcessingState.Defragment:
                    ApiHelper.VolumeDataManager_PauseDefragVolume(_guid);
                    _processingStatus = ProcessingState.DefragmentPaused;
                    break;
                case ProcessingState.ReclaimSpace:
                    ApiHelper.VolumeDataManager_PauseReclamationVolume(_guid);
                    _processingStatus = ProcessingState.ReclaimSpacePaused;
                    break;
            }
            NotifyAllPropertiesChange();
            Execute.OnUIThread(ProcessingStatusChanged);
        }

        public bool IsStarting { get { return _processingStatus == ProcessingState.Starting; } }
        public bool IsProcessing { get { return _processingStatus != ProcessingState.NoProcessing; } }
        public bool IsReclaimingSpace { get { return _lastStartAction == ProcessingState.ReclaimSpace && _processingStatus != ProcessingState.NoProcessing; } }
        public bool IsPaused { get { return _processingStatus == ProcessingState.DefragmentPaused || _processingStatus == ProcessingState.ReclaimSpacePaused; } }

        /// <summary>
        /// Only the two paused states resume. In any other state the notifications fire with no
        /// change.
        /// </summary>
        internal void Resume()
        {
            switch (_processingStatus)
            {
                case ProcessingState.DefragmentPaused:
                    ApiHelper.VolumeDataManager_ContinueDefragVolume(_guid);
                    _processingStatus = ProcessingState.Defragment;
                    break;
                case ProcessingState.ReclaimSpacePaused:
                    ApiHelper.VolumeDataManager_ContinueReclamationVolume(_guid);
                    _processingStatus = ProcessingState.ReclaimSpace;
                    break;
            }
            NotifyAllPropertiesChange();
            Execute.OnUIThread(ProcessingStatusChanged);
        }

        /// <summary>
        /// Turning selection on pushes every property to the view. This is how an unselected
        /// instance catches up on changes it did not announce while unselected.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value == _isSelected) return;
                _isSelected = value;
                Execute.OnUIThread(SelectionChanged);
                if (value)
                    NotifyAllPropertiesChange();
            }
        }

        public string PauseResumeText { get { return !IsPaused ? Resources.Command_Pause : Resources.Command_Resume; } }
        public string PauseResumeToolTip { get { return !IsPaused ? Resources.Command_Pause_ToolTip : Resources.Command_Resume_ToolTip; } }

        /// <summary>
        /// The unsigned size is cast to long before ToFileSize formats it.
        /// </summary>
        public string VolumeSize { get { return ((long)_volume.DiskSize).ToFileSize(); } }
        public string FreeSpace { get { return ((long)_volume.FreeSpace).ToFileSize(); } }
        public bool IsDefragAvailable { get { return _productData.IsDefragAvailable; } }
        
        public override string ToString()
        {
            return string.Format(Resources.Volume_TextReaderMessage, Volume, string.Empty);
        }

        /// <summary>
        /// Case-insensitive prefix test, so "FAT32" and "fat" both match. It assumes FileSystem is
        /// not null.
        /// </summary>
        public bool IsFAT { get { return FileSystem.StartsWith("FAT", StringComparison.InvariantCultureIgnoreCase); } }

        /// <summary>
        /// Drive letter "D" gives "D:\". Without a letter, the result is the \\?\Volume prefix,
        /// followed by the stored GUID and a trailing backslash.
        /// </summary>
        public string GetVolumeDriveLetterId()
        {
            if (!string.IsNullOrEmpty(_volume.DriveLetter))
                return _volume.DriveLetter + ":\\";

            // no assigned drive letter; so GUID indicated
            return "\\\\?\\Volume" + GUID + "\\";
        }

        /// <summary>
        /// Sets the paused state from _lastStartAction whatever the current state is. Any other
        /// action leaves the state alone but still notifies.
        /// </summary>
        internal void OnPaused()
        {
            if (_lastStartAction == ProcessingState.ReclaimSpace)
                _processingStatus = ProcessingState.ReclaimSpacePaused;
            else if (_lastStartAction == ProcessingState.Defragment)
                _processingStatus = ProcessingState.DefragmentPaused;
            NotifyAllPropertiesChange();
            Execute.OnUIThread(ProcessingStatusChanged);
        }

        /// <summary>
        /// The checks run in priority order: Starting first, then the running or paused states,
        /// then a stopped last run, then a completed one. Empty text means no action has been
        /// recorded.
        /// </summary>
        public string ProcessMessage
        {
            get
            {
                var volumeName = string.IsNullOrEmpty(DriveLetter) ? Volume.Trim() : DriveLetter;
                if (_processingStatus == ProcessingState.Starting)
                    return Resources.VolumeViewModel_Starting;
                if (_processingStatus == ProcessingState.Defragment || _processingStatus == ProcessingState.DefragmentPaused)
                    return string.Format(Resources.VolumeViewModel_DefragmentingVolume, volumeName);
                if (_processingStatus == ProcessingState.ReclaimSpace || _processingStatus == ProcessingState.ReclaimSpacePaused)
                    return string.Format(Resources.VolumeViewModel_ReclaimingSpaceFromVolume, volumeName);

                if (LastActionWasStopped)
                {
                    if (_lastStartAction == ProcessingState.ReclaimSpace)
                        return string.Format(Resources.VolumeViewModel_SpaceReclamationStopped, volumeName);
                    return string.Format(Resources.VolumeViewModel_DefragmentationVolumeStopped, volumeName);
                }
                if (_lastStartAction == ProcessingState.ReclaimSpace)
                    return string.Format(Resources.VolumeViewModel_SpaceReclamationCompleted, volumeName);
                if (_lastStartAction == ProcessingState.Defragment)
                    return string.Format(Resources.VolumeViewModel_DefragmentationCompleted, volumeName);

                return string.Empty;
            }
        }

        public DateTime LastCompleted { get { return _lastCompleted; } }
        public DateTime LastStarted { get { return _lastStarted; } }

        /// <summary>
        /// Reclamation always shows clusters marked. A defragment run shows files processed while
        /// active and fragments eliminated once idle, matching what UpdateRecordsProcessed stores.
        /// </summary>
        public string RecordsProcessedLabel
        {
            get
            {
                if (_lastStartAction == ProcessingState.ReclaimSpace)
                    return Resources.VolumeViewModel_ClustersMarkedFoReclamation;
                if (IsProcessing)
                    return Resources.VolumeViewModel_FileRecordsProcessed;
                return Resources.VolumeViewModel_FragmentsEliminated;
            }
        }

        /// <summary>
        /// A missing entry for this GUID leaves the previous count in place. When _lastStartAction
        /// is neither operation, the count is not touched.
        /// </summary>
        private void UpdateRecordsProcessed(bool isFinished)
        {            
            if (_lastStartAction == ProcessingState.ReclaimSpace)
            {
                if (_volumeDataManager._spaceReclamData.ContainsKey(_guid))
                    _recordsProcessed = _volumeDataManager._spaceReclamData[_guid].llClusterProcessed;
            }
            else if (_lastStartAction == ProcessingState.Defragment)
            {
                if (_volumeDataManager.tveData.ContainsKey(_guid))
                {
                    // Use FragsEliminated when finished to avoid overcounting since the counter is cumulative.
                    _recordsProcessed = isFinished ? _volumeDataManager.tveData[_guid].ullFragsEliminated : _volumeDataManager.tveData[_guid].ullTotalFilesMoved;
                }
            }
        }

        /// <summary>
        /// Formatted with group separators, so 1234567 becomes "1,234,567" in an English culture.
        /// </summary>
        public string RecordsProcessedText { get { return _recordsProcessed.ToString("n0"); } }

        /// <summary>
        /// Hidden only for a defragment run on a disk the user designated as SSD.
        /// </summary>
        public bool ShouldShowRecordsProcessed
        {
            get
            {
                var diskType = _scheduleManager.GetDiskUserDesignatedType((int)DiskId);
                if (_lastStartAction == ProcessingState.Defragment && diskType == DISK_TYPE.DKDISK_TYPE_SSD)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Before any start or stop, both times are DateTime.MinValue, so this reads as true. An
        /// equal start and stop time also counts as stopped.
        /// </summary>
        public bool LastActionWasStopped { get { return _lastStopped >= _lastStarted; } }

        /// <summary>
        /// Writes the counter into the slot LoadSettings reads for the same action, then copies the
        /// action and the three times into Settings.Default.
        /// </summary>
        private void SaveSettings()
        {
            if (_lastStartAction == ProcessingState.ReclaimSpace)
                _settings.ManualOperations_ClustersMarked = _recordsProcessed;
            else
                _settings.ManualOperations_FragmentsEliminated = _recordsProcessed;
            _settings.ManualOperations_LastTimeCompleted = _lastCompleted;
            _settings.ManualOperations_LastStartAction = (int)_lastStartAction;
            _settings.ManualOperations_LastTimeStarted = _lastStarted;
            _settings.ManualOperations_LastTimeStopped = _lastStopped;
        }
    }
}
