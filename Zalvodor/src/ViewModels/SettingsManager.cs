/*
 * Gathers the startup data for the settings screens from a set of singleton managers and turns it
 * into view models for volumes, disk health, schedules and exclusions. The constructor subscribes
 * to each manager's update event and queues every handler onto the UI thread. RequestData then
 * sends the requests, and each first reply sets its own flag and calls LoadData. LoadData returns
 * early until every required flag is set, then builds the view models once and raises DataLoaded.
 * Replies after that take incremental paths that update what is already shown, and Save writes the
 * edited settings back through the same managers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel.Composition;
using Zalvodor.Contracts;
using DkUserCtrl;
using Zalvodor.Core;
using Zalvodor.Core.Interop;
using Zalvodor.Properties;
using Zalvodor.Utils;
using Zalvodor.Framework;

namespace Zalvodor.ViewModels
{
    /// <summary>
    /// Exported to MEF as ISettingsManager, so composition can supply this instance wherever that
    /// contract is imported.
    /// </summary>
    [Export(typeof(ISettingsManager))]
    public class SettingsManager : ISettingsManager
    {
        #region Lifecycle & Events

        /// <summary>
        /// The constructor only wires up handlers; nothing is requested from the managers until
        /// RequestData runs.
        /// </summary>
        public SettingsManager()
        {
            _scheduleManager = ScheduleManager.GetInstance();
            _fileExclusionManager = FileExclusionManager.GetInstance();
            _registryData = new RegistryData();

            // The container result is cast to the concrete ProductData, so any other IProductData
            // implementation makes this throw InvalidCastException.
            _productData = (ProductData)Container.Get<IProductData>();

            // The registry event is attached without UI-thread wrapping; RegistryManager_OnLoaded
            // queues LoadData onto the UI thread itself.
            _registryData.Loaded += RegistryManager_OnLoaded;
            _productData.ProductDataLoaded += () => Execute.OnUIThread(ProductData_OnLoaded);

            // The manager events are static, so these lambdas keep this instance reachable for as
            // long as the manager types hold them.
            ConfigManager.OnUpdatedData += (sender, args) => Execute.OnUIThread(ConfigManager_OnUpdatedData);
            ScheduleManager.OnUpdatedScheduleData += (sender, args) => Execute.OnUIThread(ScheduleManager_OnUpdatedScheduleData);
            FileExclusionManager.OnUpdatedExclData += (sender, args) => Execute.OnUIThread(FileExclusionManager_OnUpdatedExclData);
            VolumeListManager.OnUpdatedDriveData += (sender, args) => Execute.OnUIThread(VolumeListManagerUpdatedDriveData);
            ProxyDataManager.OnUpdatedProxyData += (sender, args) => Execute.OnUIThread(ProxyDataManager_OnUpdatedProxyData);
            ServiceManager.OnUpdatedRebootData += (sender, data) => Execute.OnUIThread(ServiceManager_OnUpdatedRebootData);
            IntelliMemoryMgr.OnUpdatedIntelliMemoryData += (sender, data) => Execute.OnUIThread(IntelliMemoryMgr_OnUpdatedIntelliMemoryData);

            DiskHealthManager.OnUpdatedHealthConfigData += (sender, args) => Execute.OnUIThread(DiskHealthManager_OnUpdatedHealthConfigData);
            DiskHealthManager.OnUpdatedDiskHealthData += (sender, args) => Execute.OnUIThread(DiskHealthManagerOnOnUpdatedDiskHealthData);
        }

        /// <summary>
        /// Only the first reboot reply counts toward the LoadData gate, and later replies are
        /// dropped before logging.
        /// </summary>
        private void ServiceManager_OnUpdatedRebootData()
        {
            if (_isRebootDataLoaded)
            {
                return;
            }

            LogHelper.Log(LogLevel.Debug, "<-- API Callback: ServiceManager_OnUpdatedRebootData");

            _isRebootDataLoaded = true;
            Execute.OnUIThread(LoadData);
        }

        /// <summary>
        /// Only needed for the gate when IsZalvodor is false, which is the only case in which
        /// RequestData asks for this data.
        /// </summary>
        private void IntelliMemoryMgr_OnUpdatedIntelliMemoryData()
        {
            if (_isIntelliMemoryLoaded)
            {
                return;
            }

            LogHelper.Log(LogLevel.Debug, "<-- API Callback: IntelliMemoryMgr_OnUpdatedIntelliMemoryData");

            _isIntelliMemoryLoaded = true;
            Execute.OnUIThread(LoadData);
        }

        /// <summary>
        /// Logs before the guard, so every reply is logged. The flag set here is not part of the
        /// LoadData gate, so the LoadData call only re-checks the other flags.
        /// </summary>
        private void DiskHealthManager_OnUpdatedHealthConfigData()
        {
            LogHelper.Log(LogLevel.Debug, "<-- API Callback: DiskHealthManager.OnUpdatedHealthConfigData");

            if (_isDiskHealthConfigLoaded)
            {
                return;
            }

            _isDiskHealthConfigLoaded = true;
            Execute.OnUIThread(LoadData);
        }

        /// <summary>
        /// Each disk-health data reply also asks for the health config. Before the first full load,
        /// the first reply re-runs the LoadData gate, which builds the disk list itself. In every
        /// other case the list is rebuilt when a disk's volumes changed or the counts differ (for
        /// example 2 shown against 3 in the manager), is otherwise refreshed in place, and
        /// VolumeChange is then raised.
        /// </summary>
        public void DiskHealthManagerOnOnUpdatedDiskHealthData()
        {
            LogHelper.Log(LogLevel.Debug, "<-- API Callback: DiskHealthManager.OnUpdatedDiskHealthData (SettingsManager)");

            bool isFirstTimeLoaded = !_isDiskHealthDataLoaded;
            _isDiskHealthDataLoaded = true;

            ApiHelper.DiskHealthManager_RequestDiskHealthConfigData();

            // A reply that arrives after LoadData has already run with no disk data takes the else
            // branch. An empty shown list against a non-empty manager list then triggers a full
            // rebuild.
            if (isFirstTimeLoaded && !_isLoadedOnce)
            {
                Execute.OnUIThread(LoadData);
            }
            else
            {
                if (CheckForVolumeChanges() || _diskHealthConfigurations.Count != DiskHealthManager.GetInstance().diskHealthDataList.Count)
                {
                    LoadDiskHealthData();
                }
                else
                {
                    UpdateDiskHealthData();
                }

                Execute.OnUIThread(VolumeChange);
            }
        }

        /// <summary>
        /// When the product lacks the feature, nothing is requested and the disk list keeps
        /// whatever it held.
        /// </summary>
        public void RequestDiskHealthDataIfSupported()
        {
            if (_productData.HasDiskHealthFeature)
            {
                ApiHelper.DiskHealthManager_RequestDiskHealthData();
            }
        }

        #endregion

        #region Disk Health

        /// <summary>
        /// Stops at the first disk that reports a change. An empty list returns false, so the
        /// caller then relies on the count comparison alone.
        /// </summary>
        public bool CheckForVolumeChanges()
        {
            foreach (DiskViewModel diskHealthConfig in _diskHealthConfigurations)
            {
                if (diskHealthConfig.CheckForVolumeChanges())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Rebuilds the disk list from the manager's dictionary while holding DiskHealthDataLock,
        /// and records the manager's last update time in the same locked step.
        /// </summary>
        private void LoadDiskHealthData()
        {
            DiskHealthManager diskHealthMgr = DiskHealthManager.GetInstance();

            // An empty manager list clears the shown disks but leaves _lastDiskHealthUpdateTime at
            // its previous value.
            if (diskHealthMgr.diskHealthDataList.Count == 0)
            {
                _diskHealthConfigurations.Clear();
                return;
            }

            // The list is built separately and swapped in after sorting, so the shared list
            // changes only in the final Clear and AddRange.
            List<DiskViewModel> diskHealthConfigurations = new List<DiskViewModel>();
            DkUserCtrl.MonitorDisk currentDisk;

            LogHelper.Log("Before: SettingsManager.LoadDiskData(): DiskHealthManager.DiskHealthDataLock");
            lock (diskHealthMgr.DiskHealthDataLock)
            {
                LogHelper.Log("In:     SettingsManager.LoadDiskData(): DiskHealthManager.DiskHealthDataLock");
                foreach (DkUserCtrl.DiskHealthData diskHealthData in diskHealthMgr.diskHealthDataList.Values)
                {
                    // When no monitor entry exists for the GUID, TryGetValue leaves currentDisk at
                    // its default, and the view model receives that default.
                    diskHealthMgr.diskMonitorDiskList.TryGetValue(diskHealthData.DiskGuid, out currentDisk);
                    diskHealthConfigurations.Add(new DiskViewModel(diskHealthData, currentDisk, this));
                }

                _lastDiskHealthUpdateTime = diskHealthMgr.lastUpdateTime;
            }
            LogHelper.Log("After:  SettingsManager.LoadDiskData(): DiskHealthManager.DiskHealthDataLock");

            // Orders the disks by ascending DiskId, for example ids 2, 0, 1 become 0, 1, 2.
            diskHealthConfigurations.Sort((a, b) => CompareInt(a.DiskId, b.DiskId));

            _diskHealthConfigurations.Clear();
            _diskHealthConfigurations.AddRange(diskHealthConfigurations);
        }

        /// <summary>
        /// Refreshes the shown disks in place. Each disk whose Guid is still a key gets the new
        /// health data. Disks missing from the dictionary keep their old data, and no disks are
        /// added or removed.
        /// </summary>
        private void UpdateDiskHealthData()
        {
            DiskHealthManager diskHealthMgr = DiskHealthManager.GetInstance();
            Dictionary<string, DkUserCtrl.DiskHealthData> diskHealthDataList;

            lock (diskHealthMgr.DiskHealthDataLock)
            {
                diskHealthDataList = diskHealthMgr.diskHealthDataList;

                // Copies the manager's availability state onto the product data in the same locked
                // step as the health values.
                _productData.DiskHealthNotAvailable = diskHealthMgr.NotAvailable;

                foreach (DiskViewModel diskHealthConfig in _diskHealthConfigurations)
                {
                    if (diskHealthDataList.ContainsKey(diskHealthConfig.Guid))
                    {
                        diskHealthConfig.DiskHealthInfo = diskHealthDataList[diskHealthConfig.Guid];
                    }
                }
            }
        }

        /// <summary>
        /// Uses an explicit three-way comparison because subtraction would wrap on uint. For
        /// example, 0 minus 3,000,000,000 wraps to 1,294,967,296, a positive result that would sort
        /// 0 after the larger id.
        /// </summary>
        private static int CompareInt(uint a, uint b)
        {
            if (a < b)
            {
                return -1;
            }
            if (a > b)
            {
                return 1;
            }

            return 0;
        }
        #endregion

        // Supported Interface
        public VlocitySettingsViewModel ConfigurationSettings { get { return _configurationSettings; } }

        #region Manager Data Request
        /// <summary>
        /// Does nothing once the full load has run. It clears the configuration and schedule flags
        /// so their next replies count toward the gate again, then sends every manager request; the
        /// replies arrive through the constructor's handlers.
        /// </summary>
        public void RequestData()
        {
            if (_isLoadedOnce)
            {
                return;
            }

            _isConfigurationLoaded = false;
            _isSchedulesLoaded = false;

            // The settings view model is resolved here, and LoadData later depends on it, so this
            // call has to come before the gate can pass.
            _configurationSettings = (VlocitySettingsViewModel)Container.Get<IVlocitySettings>();
            _registryData.RequestData();
            ApiHelper.ProductManager_RequestData();
            ApiHelper.VolumeListManager_RequestData();
            ApiHelper.ConfigManager_RequestData();
            ApiHelper.ScheduleManager_RequestScheduleData();
            ApiHelper.ProxyDataManager_RequestData();
            ApiHelper.TelemetryManager_RequestConfigData();
            ApiHelper.ServiceManager_RequestRebootRequired();
            // This condition matches the one in LoadData, so the gate never waits for data that
            // was not requested.
            if (!ProductInfoHelper.IsZalvodor)
            {
                ApiHelper.IntelliMemoryMgr_RequestIntelliMemoryData();
            }
        }
        #endregion Manager Data Request

        /// <summary>
        /// Captured during field initialization, so this holds whatever object ConfigManager's
        /// DKConfigData returned when this instance was built.
        /// </summary>
        public DKConfig Configuration { get { return _configuration; } }

        public VolumeCollectionViewModel VolumeHealthDetails { get { return _volumeHealthDetails; } }

        /// <summary>
        /// Returns the live list, which LoadDiskHealthData clears and refills in place.
        /// </summary>
        public List<DiskViewModel> DiskHealthConfigurations { get { return _diskHealthConfigurations; } }

        public DateTime LastDiskHealthUpdateTime { get { return _lastDiskHealthUpdateTime; } }

        public ProductData ProductData { get { return _productData; } }

        #region Volume Update Methods

        /// <summary>
        /// Callback handler when volume list manager has updated data.
        /// </summary>
        private void VolumeListManagerUpdatedDriveData()
        {
            // Before the first full load, a drive reply only counts toward the gate. After that,
            // each reply is diffed against the shown volumes.
            LogHelper.Log(LogLevel.Debug, "<-- API Callback: VolumeListManager.OnUpdatedDriveData");

            if (_isLoadedOnce)
            {
                HandleUpdatedDriveData();
            }
            else
            {
                VolumeListManager_OnUpdatedDriveData();
            }
        }

        /// <summary>
        /// Unlike the gate flags, this flag is reset by RequestExclusionData, so each requested
        /// refresh loads exactly once and replies nobody asked for are dropped.
        /// </summary>
        private void FileExclusionManager_OnUpdatedExclData()
        {
            LogHelper.Log(LogLevel.Debug, "<-- API Callback: FileExclusionManager.OnUpdatedExclData");

            if (_isFileExclusionListLoaded)
            {
                return;
            }

            _isFileExclusionListLoaded = true;
            Execute.OnUIThread(LoadExclusionData);
        }
        #endregion

        #region Callbacks

        private void RegistryManager_OnLoaded()
        {
            if(_isRegistryLoaded)
                return;

            _isRegistryLoaded = true;
            // The loaded registry data is handed to the product data before the gate is checked
            // again.
            _productData.RegistryData = _registryData;
            Execute.OnUIThread(LoadData);
        }

        private void ProxyDataManager_OnUpdatedProxyData()
        {
            LogHelper.Log(LogLevel.Debug, "<-- API Callback: ProxyDataManager.OnUpdatedProxyData");

            if (_isProxyDataLoaded)
            {
                return;
            }

            _isProxyDataLoaded = true;
            Execute.OnUIThread(LoadData);
        }

        /// <summary>
        /// Reached only before the first full load. It marks drive data as available for the gate.
        /// </summary>
        private void VolumeListManager_OnUpdatedDriveData()
        {
            if (_isDriveDataAvailable)
            {
                return;
            }

            _isDriveDataAvailable = true;
            Execute.OnUIThread(LoadData);
        }

        /// <summary>
        /// After the first reply, each schedule update re-notifies the volume view models instead
        /// of reloading anything.
        /// </summary>
        private void ScheduleManager_OnUpdatedScheduleData()
        {
            LogHelper.Log(LogLevel.Debug, "<-- API Callback: ScheduleManager.OnUpdatedScheduleData");

            if (_isSchedulesLoaded)
            {
                NotifyVolumeChanges();
                return;
            }

            _isSchedulesLoaded = true;
            Execute.OnUIThread(LoadData);
        }

        /// <summary>
        /// Returns early when no volumes are shown, for example before the first load.
        /// </summary>
        private void NotifyVolumeChanges()
        {
            if (VolumeHealthDetails == null || VolumeHealthDetails.Count == 0)
            {
                return;
            }

            // ScheduleStatus icons depend on the current state of scheduling. Notify those changes
            foreach (var volume in VolumeHealthDetails)
            {
                volume.NotifyAllPropertiesChange();
            }
        }

        /// <summary>
        /// RequestData clears this flag, but only before the first full load, so after that the
        /// handler always returns here.
        /// </summary>
        private void ConfigManager_OnUpdatedData()
        {
            LogHelper.Log(LogLevel.Debug, "<-- API Callback: ConfigManager.OnUpdatedData");

            if (_isConfigurationLoaded)
            {
                return;
            }

            _isConfigurationLoaded = true;
            Execute.OnUIThread(LoadData);
        }

        /// <summary>
        /// The flag is set before the product code check, so a repeated reply neither throws again
        /// nor re-runs LoadData.
        /// </summary>
        private void ProductData_OnLoaded()
        {
            if (_isProductDataLoaded)
            {
                return;
            }
            _isProductDataLoaded = true;

            // The exception is thrown from a UI-thread callback, so it stops loading before the
            // gate can pass.
            if (ProductInfoHelper.ProductCode != _productData.ProductCode)
                throw new Exception("Product code returned from service does not match the UI's assembly attributes");

            Execute.OnUIThread(LoadData);
        }

        /// <summary>
        /// Called by every first-time reply and by itself does nothing until the gate passes. The
        /// disk-health request goes out as soon as product data is known, because the feature flag
        /// lives in the product data.
        /// </summary>
        private void LoadData()
        {
            if (_isProductDataLoaded && !_isDiskHealthDataRequested)
            {
                _isDiskHealthDataRequested = true;
                RequestDiskHealthDataIfSupported();
            }

            // These seven flags make up the gate. The disk-health, disk-health-config and
            // exclusion flags are not part of it.
            if (!_isConfigurationLoaded
                || !_isProductDataLoaded
                || !_isSchedulesLoaded
                || !_isDriveDataAvailable
                || !_isProxyDataLoaded
                || !_isRegistryLoaded
                || !_isRebootDataLoaded)
            {
                return;
            }

            // Don't do anything until we know what product we are and that IntelliMemoryData has been received
            if (!ProductInfoHelper.IsZalvodor && !_isIntelliMemoryLoaded)
            {
                return;
            }
            
            // Makes the body below run at most once, even though every callback keeps calling this
            // method.
            if (_isLoadedOnce)
            {
                return;
            }

            _isLoadedOnce = true;

            // API to retrieve Engine data once all the manager properties are loaded
            ApiHelper.VolumeDataManager_RequestEngineData();

            // If disk data has not arrived yet, this leaves the list empty. The later disk-health
            // reply then sees a count mismatch and rebuilds it.
            if (_productData.HasDiskHealthFeature)
            {
                LoadDiskHealthData();
            }

            // LoadVolumeHealthData initializes the settings view model, and it runs before that
            // view model's schedule loads its exclusions.
            LoadVolumeHealthData();
            _configurationSettings.Schedule.LoadExclusions();
            Execute.OnUIThread(DataLoaded);
        }

        /// <summary>
        /// Diffs the manager's volume list against the shown volumes by GUID while holding
        /// VolumeListLock. Shown volumes with no match are removed, unmatched manager volumes are
        /// added, and matched ones update themselves. The collection changes are queued to the UI
        /// thread, and VolumeChange is raised when anything changed.
        /// </summary>
        internal void HandleUpdatedDriveData()
        {
            var removedVolumes = new List<VolumeViewModel>();
            var newVolumes = new List<VolumeData>();
            bool changesMade = false;
            
            LogHelper.Log("Before: SettingsManager.HandleUpdatedDriveData(): VolumeListManager.VolumeListLock");
            lock (_volumeListManager.VolumeListLock)
            {
                LogHelper.Log("In:     SettingsManager.HandleUpdatedDriveData(): VolumeListManager.VolumeListLock");
                List<VolumeData> volumes = _volumeListManager.volumeList;
                foreach (var uiVolume in VolumeHealthDetails)
                {
                    if (!volumes.Any(v => v.VolGUID == uiVolume.GUID))
                    {
                        removedVolumes.Add(uiVolume);
                    }
                }

                // Notify about new drives
                foreach (var volume in volumes)
                {
                    bool volGuidExist = false;
                    foreach (var uiVolume in VolumeHealthDetails)
                    {
                        if (uiVolume.GUID == volume.VolGUID)
                        {
                            volGuidExist = true;
                            // The inner loop is left only after a change is reported. A match that
                            // reports no change keeps scanning the remaining shown volumes.
                            if (uiVolume.CheckForChangesAndUpdateVolumeData(volume))
                            {
                                changesMade = true;
                                break;
                            }
                        }
                    }
                    if (!volGuidExist)
                    {
                        newVolumes.Add(volume);
                    }
                }
                
                // Folds additions and removals into the flag that already records in-place
                // changes.
                changesMade |= ((newVolumes.Count > 0 || removedVolumes.Count > 0) ? true : false);
                if (changesMade)
                {
                    LogHelper.Log(LogLevel.Debug, "*** Volume has changed ***");
                }

                if (removedVolumes.Count > 0)
                {
                    // The removal is queued rather than run here, so the collection changes after
                    // this pass over VolumeHealthDetails has finished.
                    Execute.OnUIThread(() => RemoveDeletedVolumes(removedVolumes));
                }

                if (newVolumes.Count > 0)
                {
                    // Current settings are saved and the schedules requested again before the new
                    // volumes are added, all while the lock is still held.
                    Save();
                    ApiHelper.ScheduleManager_RequestScheduleData();
                    
                    Execute.OnUIThread(() => AddNewVolumes(newVolumes));
                   
                       ApiHelper.VolumeDataManager_RequestEngineData();

                   }

                if (removedVolumes.Count > 0 || newVolumes.Count > 0)
                {
                    // Any addition or removal re-requests the exclusion list; passing false keeps
                    // the existing exclusion view model.
                    RequestExclusionData(false);
                }

                if (changesMade)
                {
                    Execute.OnUIThread(VolumeChange);
                }
            }
            LogHelper.Log("After:  SettingsManager.HandleUpdatedDriveData(): VolumeListManager.VolumeListLock");
            
        }

        /// <summary>
        /// After inserting the volumes, it rebuilds the disk list from the whole collection and
        /// replaces the settings' disk list, so the disk list matches the shown volumes.
        /// </summary>
        private void AddNewVolumes(IEnumerable<VolumeData> volumes)
        {
            foreach (var volume in volumes)
            {
                AddNewVolume(volume);
            }

            VolumeDiskList volumeDiskList = new VolumeDiskList();
            foreach (var volume in _volumeHealthDetails)
            {
                volumeDiskList.AddVolume(volume);
            }
            _configurationSettings.VolumeDiskList = volumeDiskList;
        }

        /// <summary>
        /// The index is computed before the FAT check. FAT volumes are then dropped without being
        /// logged, inserted or announced.
        /// </summary>
        private void AddNewVolume(VolumeData volume)
        {
            int index = GetInsertionIndex(volume.DriveLetter, _volumeHealthDetails.Select(v => v.DriveLetter).ToList());
            VolumeViewModel newVolume = new VolumeViewModel(volume, _scheduleManager);
            if (newVolume.IsFAT)
            {
                return;
            }

            LogHelper.Log(LogLevel.Debug, "Adding Volume: " + newVolume.Volume);

            _volumeHealthDetails.Insert(index, newVolume);

            _configurationSettings.ExcludeFileSelectionViewModel.AddDrive(newVolume.Drive);

            if (NewVolume != null)
            {
                // Subscribers are notified only after the volume is in the collection and in the
                // exclusion drive list.
                NewVolume(newVolume);
            }

			VolumeDataManager.GetInstance().AddRequestMostRecFragFilesVolume(newVolume.GUID);
        }

        /// <summary>
        /// Returns the position of the first drive that sorts after newDrive, using ordinal
        /// comparison that ignores case. For ["C:", "E:"] and "d:", "C:" does not sort after it but
        /// "E:" does, so the result is 1. An equal entry does not stop the scan, so a duplicate
        /// goes after it. A null or empty letter appends at the end, and the result is only ordered
        /// if the list is.
        /// </summary>
        public static int GetInsertionIndex(string newDrive, List<string> drives)
        {
            if (string.IsNullOrEmpty(newDrive))
            {
                return drives.Count;
            }

            int index = 0;
            foreach (var drive in drives)
            {
                if (string.Compare(drive, newDrive, StringComparison.OrdinalIgnoreCase) > 0)
                {
                    return index;
                }

                index++;
            }
            return index;
        }

        /// <summary>
        /// Each volume is taken out of the collection and the exclusion drive list, and its GUID is
        /// unregistered from VolumeDataManager.
        /// </summary>
        private void RemoveDeletedVolumes(List<VolumeViewModel> volumes)
        {
            for (int i = volumes.Count - 1; i >= 0; i--)
            {
                VolumeViewModel volume = volumes[i];
                LogHelper.Log(LogLevel.Debug, "Removing Volume: " + volume.Volume);

                _volumeHealthDetails.Remove(volume);
                _configurationSettings.ExcludeFileSelectionViewModel.RemoveDrive(volume);

				VolumeDataManager.GetInstance().RemoveRequestMostRecFragFilesVolume(volume.GUID);
            }
        }

        /// <summary>
        /// On the first call it builds the exclusion file browser from the shown volumes' drive
        /// names, so it has to follow volume loading. On every call it clears the exclusion flag so
        /// that the next reply is loaded.
        /// </summary>
        private void RequestExclusionData(bool isFirstTime)
        {
            if (isFirstTime)
            {
                List<string> drives = _volumeHealthDetails.Select(v => v.DriveName).ToList();
                FileBrowser fileBrowser = new FileBrowser(drives);

                _configurationSettings.ExcludeFileSelectionViewModel = new FileSelectionViewModel(FileSelectionType.Exclude, fileBrowser);
                _configurationSettings.ExcludeFileSelectionViewModel.IsActive = true;
            }

            _isFileExclusionListLoaded = false;
            ApiHelper.FileExclusionManager_RequestExclusionData();
        }

        #endregion

        /// <summary>
        /// Reports only the gate flags, for diagnosing a startup that never passed LoadData; the
        /// disk-health and exclusion flags are left out.
        /// </summary>
        public string GetLoadedEventsInfo()
        {
            StringBuilder strBldr = new StringBuilder(1024);
            strBldr.Append("Status of loaded events at startup: ").Append(Environment.NewLine)
                .Append("    Configuration Settings Loaded: ").Append(_isConfigurationLoaded).Append(Environment.NewLine)
                .Append("    Product Manager Loaded: ").Append(_isProductDataLoaded).Append(Environment.NewLine)
                .Append("    Schedule Data Loaded: ").Append(_isSchedulesLoaded).Append(Environment.NewLine)
                .Append("    Volume List Drive Data Loaded: ").Append(_isDriveDataAvailable).Append(Environment.NewLine)
                .Append("    Proxy Data Loaded: ").Append(_isProxyDataLoaded).Append(Environment.NewLine)
                .Append("    Registry Loaded: ").Append(_isRegistryLoaded).Append(Environment.NewLine)
                .Append("    Reboot Loaded: ").Append(_isRebootDataLoaded).Append(Environment.NewLine)
                .Append("    IntelliMemoryData Loaded: ").Append(_isIntelliMemoryLoaded).Append(Environment.NewLine);

            return strBldr.ToString();
        }

        public bool IsLoaded { get { return _isLoadedOnce; } }

        #region Private Members

        /// <summary>
        /// Copies the exclusion entries while holding the manager's lock and loads them into the
        /// view model after releasing it. Directory entries become Folder objects and all other
        /// entries become File objects.
        /// </summary>
        private void LoadExclusionData()
        {
            List<FileSystemObject> fileList;

            LogHelper.Log("Before: SettingsManager.LoadExclusionData(): FileExclusionManager.FileExclusionLock");
            lock (_fileExclusionManager.FileExclusionLock)
            {
                LogHelper.Log("In:     SettingsManager.LoadExclusionData(): FileExclusionManager.FileExclusionLock");
                fileList = new List<FileSystemObject>(_fileExclusionManager.excList.Count * 2);

                fileList.AddRange(
                    _fileExclusionManager.excList.Select(item =>
                        new FileSystemObject(item.IsDirectory
                                                ? FileSystemObjectType.Folder
                                                : FileSystemObjectType.File,
                                            item.Name)));
            }
            LogHelper.Log("After:  SettingsManager.LoadExclusionData(): FileExclusionManager.FileExclusionLock");

            _configurationSettings.ExcludeFileSelectionViewModel.Load(fileList);
        }

        /// <summary>
        /// Writes back only when the exclusion view model exists and reports edits. It replaces the
        /// manager's whole list while holding its lock and sends the data after releasing it.
        /// </summary>
        private void SaveExclusionData()
        {
            FileSelectionViewModel exclusionViewModel = _configurationSettings.ExcludeFileSelectionViewModel;
            if (exclusionViewModel == null || !exclusionViewModel.IsModified)
            {
                return;
            }

            LogHelper.Log("Before: SettingsManager.SaveExclusionData(): FileExclusionManager.FileExclusionLock");
            lock (_fileExclusionManager.FileExclusionLock)
            {
                LogHelper.Log("In:     SettingsManager.SaveExclusionData(): FileExclusionManager.FileExclusionLock");
                var excList = _fileExclusionManager.excList;
                // Returning here leaves IsModified set, so a later Save tries again.
                if (excList == null)
                {
                    return;
                }

                excList.Clear();

                foreach (var item in exclusionViewModel.FileSelections)
                {
                    var excData = new ExcData
                                      {
                                          Name = item.FullPath,
                                          IsDirectory =
                                              (item.NodeType == FileSystemObjectType.File ? false : true)
                                      };
                    excList.Add(excData);
                }
            }
            LogHelper.Log("After:  SettingsManager.SaveExclusionData(): FileExclusionManager.FileExclusionLock");

            _fileExclusionManager.SendExclusionData();
            // The modified flag is cleared only after the data has been handed to the manager.
            exclusionViewModel.IsModified = false;
        }

        /// <summary>
        /// Initializes the settings view model with the proxy settings and hooks its schedule saves
        /// to SaveSchedule. It then builds the volume view models, in drive-letter order, from a
        /// locked read of the manager's list, and afterwards requests performance data and the
        /// first exclusion load.
        /// </summary>
        private void LoadVolumeHealthData()
        {
            ProxySettings proxySettings = ProxyDataManager.GetInstance().proxySettings;
            _configurationSettings.Initialize(this, proxySettings);

            _configurationSettings.Schedule.SaveRequested += SaveSchedule;

            _diskHealthConfiguration = (DiskHealthSettingsViewModel)Container.Get<IDiskHealthSettings>();
            _diskHealthConfiguration.Initialize();

            List<VolumeViewModel> volumeList = new List<VolumeViewModel>();
            try
            {
                LogHelper.Log("Before: SettingsManager.LoadVolumeHealthData(): VolumeListManager.VolumeListLock");
                lock (_volumeListManager.VolumeListLock)
                {
                    LogHelper.Log("In:     SettingsManager.LoadVolumeHealthData(): VolumeListManager.VolumeListLock");
                    volumeList.AddRange(_volumeListManager.volumeList
                                                  .Select(volume => new VolumeViewModel(volume, _scheduleManager))
                                                  .OrderBy(vol => vol.DriveLetter));

                    VolumeDiskList volumeDiskList = new VolumeDiskList();
                    // FAT volumes are kept out of both the shown collection and the disk list.
                    foreach (var volume in volumeList)            // Exclude FAT volumes
                    {
                        if (volume.IsFAT)
                        {
                            continue;
                        }
                        _volumeHealthDetails.Add(volume);
                        volumeDiskList.AddVolume(volume);
                    }
                    _configurationSettings.VolumeDiskList = volumeDiskList;
                }
                LogHelper.Log("After:  SettingsManager.LoadVolumeHealthData(): VolumeListManager.VolumeListLock");

                // Exclusion spans are loaded after the lock is released.
                foreach (var volume in _volumeHealthDetails)
                {
                    volume.LoadExclusionSpans();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ShowException(ex, Resources.Error_FailedToLoadVolumeHealthDetails);
            }

            _volumeHealthDetails.RequestVolumePerformanceData();

            RequestExclusionData(true);
        }

        /// <summary>
        /// The view model's state is pushed to the API before ScheduleManager saves, so the save
        /// carries the edits.
        /// </summary>
        private void SaveSchedule()
        {
            _configurationSettings.Schedule.SaveStateToAPI();
            _scheduleManager.SaveSchedule();
        }

        /// <summary>
        /// Saves each manager's settings in turn. The disk-type follow-up runs last, so its refresh
        /// requests go out after the disk-health config has been saved.
        /// </summary>
        public void Save()
        {
            SaveSchedule();
            ConfigManager.GetInstance().SaveData();
            DiskHealthManager.GetInstance().SaveDiskHealthConfigData();
            ProxyDataManager.GetInstance().SendData();
            SaveExclusionData();
            TelemetryManager.GetInstance().SaveConfigData();
            CompleteDiskTypeChangeEvent();
        }
        /// <summary>
        /// Returns an empty string for a GUID that is not shown, which includes FAT volumes because
        /// they are never added to the collection.
        /// </summary>
        public string GetVolumeName(string guid)
        {
            foreach (VolumeViewModel volumeViewModel in VolumeHealthDetails)
            {
                if (volumeViewModel.GUID == guid)
                {
                    return volumeViewModel.Volume;
                }
            }

            return string.Empty;
        }
        #endregion

        public RegistryData RegistryData { get { return _registryData; } }

        /// <summary>
        /// Readonly so that the list exposed by DiskHealthConfigurations stays the same object
        /// across rebuilds.
        /// </summary>
        private readonly List<DiskViewModel> _diskHealthConfigurations = new List<DiskViewModel>();
        private readonly DKConfig _configuration = ConfigManager.GetInstance().DKConfigData;
        private readonly VolumeCollectionViewModel _volumeHealthDetails = new VolumeCollectionViewModel();
        private readonly VolumeListManager _volumeListManager = VolumeListManager.GetInstance();

        /// <summary>
        /// Set once by LoadData; it switches the callbacks from feeding the startup gate to making
        /// incremental updates.
        /// </summary>
        private bool _isLoadedOnce;
        private bool _isConfigurationLoaded;
        private bool _isProductDataLoaded;
        private bool _isSchedulesLoaded;
        private bool _isFileExclusionListLoaded;
        private bool _isProxyDataLoaded;
        private bool _isRegistryLoaded;
        private bool _isRebootDataLoaded;
        private bool _isIntelliMemoryLoaded;

        private readonly ScheduleManager _scheduleManager;
        private readonly RegistryData _registryData;
        private readonly FileExclusionManager _fileExclusionManager;
        private readonly ProductData _productData;
        private DiskHealthSettingsViewModel _diskHealthConfiguration;
        private VlocitySettingsViewModel _configurationSettings;
        private bool _isDiskHealthConfigLoaded;
        private bool _isDiskHealthDataLoaded;
        private bool _isDiskHealthDataRequested;
        /// <summary>
        /// Set by OnUserDesignatedDiskTypeChange and consumed by the next Save.
        /// </summary>
        private bool _diskTypeHasChanged;
        private DateTime _lastDiskHealthUpdateTime;

        private bool _isDriveDataAvailable;

        /// <summary>
        /// After a save that follows a disk-type change, it re-requests disk health and the volume
        /// list. Because loading has finished by then, the volume reply goes through
        /// HandleUpdatedDriveData.
        /// </summary>
        private void CompleteDiskTypeChangeEvent()
        {
            if (!_diskTypeHasChanged)
            {
                return;
            }

            _diskTypeHasChanged = false;
            RequestDiskHealthDataIfSupported();
            ApiHelper.VolumeListManager_RequestData();
        }
        #region ISettingsManager Members

        /// <summary>
        /// Raised at most once, at the end of the first successful LoadData.
        /// </summary>
        public event Action DataLoaded;

        /// <summary>
        /// Raised after disk-health updates, after drive changes and after a user disk-type change.
        /// </summary>
        public event Action VolumeChange;

        /// <summary>
        /// Raised for each added non-FAT volume after it has been inserted into the collection.
        /// </summary>
        public event Action<VolumeViewModel> NewVolume;

        /// <summary>
        /// Only marks the change and raises VolumeChange; the refresh requests wait until Save
        /// runs.
        /// </summary>
        public void OnUserDesignatedDiskTypeChange(uint diskId, string diskGuid, List<string> guidList)
        {
            _diskTypeHasChanged = true;
            Execute.OnUIThread(VolumeChange);
        }

        #endregion
    }
}
