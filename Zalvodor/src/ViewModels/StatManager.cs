/*
 * Gathers statistics for the views and exposes them as the exported IStatManager: today's and this
 * week's StatList, today's defragmentation stats and a rolling resource-usage chart. The
 * constructor subscribes to the settings DataLoaded event and to native update events. Load runs
 * once, requests performance data and calls Refresh, which marks a read/write summary as wanted
 * and asks for it. Data callbacks are marshalled to the UI thread, update the matching objects and
 * raise this class's events. The exception is the resource-usage callback, which runs on the
 * raising thread and guards the shared series list with a lock.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DkUserCtrl;
using Zalvodor.Charts;
using Zalvodor.Contracts;
using Zalvodor.Core;
using Zalvodor.Framework;
using Zalvodor.Utils;

namespace Zalvodor.ViewModels
{
    [Export(typeof(IStatManager))]
    public class StatManager : ViewModelBase, IStatManager
    {
        /// <summary>
        /// Given to each usage series as its limit on stored values.
        /// </summary>
        private const int MAX_VALUES = 62;
        private readonly SettingsManager _settingsManager;
        private readonly PerformanceManager _performanceManager;
        private readonly VolumeDataManager _volumeDataManager;
        private readonly DefragmentationStats _todaysDefragmentationStats;
        private bool _isLoaded;
        /// <summary>
        /// Set by Refresh and cleared by the first summary callback after it, so summary updates
        /// not requested here are ignored.
        /// </summary>
        private bool _requestRWData;
        private readonly StatList _todaysStatList;
        private readonly StatList _thisWeeksStatList;

        private readonly List<DataSeries> _resourcesUsedDataSeries = new List<DataSeries>();
        private readonly LimitedDataSeries _usageZalvodor = new LimitedDataSeries(MAX_VALUES);
        private readonly LimitedDataSeries _usageOthers = new LimitedDataSeries(MAX_VALUES);
        private readonly LimitedDataSeries _usageExternal = new LimitedDataSeries(MAX_VALUES);

        /// <summary>
        /// Guards _resourcesUsedDataSeries, which is written on the callback thread and copied by
        /// ResourceUsageStatsData.
        /// </summary>
        private readonly object _resourcesUsedUpdateLock = new object();


        public StatManager()
        {
            _settingsManager = (SettingsManager)Container.Get<ISettingsManager>();
            _settingsManager.DataLoaded += Load;

            // cache this object off for the life of the app
            _performanceManager = PerformanceManager.GetInstance();
            _volumeDataManager = VolumeDataManager.GetInstance();

            _todaysDefragmentationStats = new DefragmentationStats(_volumeDataManager, StatTimeFrame.Today);

            // Only today's list gets defragmentation stats. The week list has none set here, so
            // its fragment fractions compute to zero.
            _todaysStatList = new StatList(StatTimeFrame.Today)
                                  {
                                      DefragmentationStats = _todaysDefragmentationStats,
                                  };
            _thisWeeksStatList = new StatList(StatTimeFrame.ThisWeek);  

            IntelliMemoryMgr.OnUpdatedIntelliMemoryData +=
                                        (sender, args) => Execute.OnUIThread(IntelliMemoryMgrOnOnUpdatedIntelliMemoryData);

            PerformanceManager.OnUpdatedIoData +=
                        (s, e) => Execute.OnUIThread(PerformanceManagerOnUpdatedIoData);
            VolumeDataManager.OnUpdatedRwSummaryData +=
                        (s, e) => Execute.OnUIThread(VolumeDataManagerOnUpdatedRwSummaryData);

            // Unlike the other callbacks, this one is not marshalled; OnResourcesUsedUpdate takes
            // the lock itself and posts only the event raise to the UI thread.
            PerformanceManager.OnUpdatedResUsedByDk +=
                        (s, e) => OnResourcesUsedUpdate();
        }

        private void IntelliMemoryMgrOnOnUpdatedIntelliMemoryData()
        {
            _todaysStatList.Update();
            _thisWeeksStatList.Update();
            // Raised after both lists have updated and notified.
            Execute.OnUIThread(IntelliMemoryDataUpdated);
        }

        private void VolumeDataManagerOnUpdatedRwSummaryData()
        {
            if (!_requestRWData)
                return;

            // Clearing the flag before updating means one Refresh yields at most one summary
            // update.
            _requestRWData = false;

            LogHelper.Log(LogLevel.Api, "<-- API Callback: VolumeDataManager.OnUpdatedRwSummaryData (StatManager)");
            UpdateSummaryData();                        
        }

        private void PerformanceManagerOnUpdatedIoData()
        {
            LogHelper.Log(LogLevel.Api, "<-- API Callback: PerformanceManager.OnUpdatedIoData");
            Execute.OnUIThread(IoDataUpdate);
        }

        private void OnResourcesUsedUpdate()
        {
                lock (_resourcesUsedUpdateLock)
                {
                    LogHelper.Log(LogLevel.Api,
                                  string.Format("<-- API Callback: Stats: Resources Used: {0}/{1}/{2}", _performanceManager.resUsageZalvodorPerCent, _performanceManager.uExternalResUsage, _performanceManager.resUsageOthersPerCent));
                    // The three percentages are pushed in one locked step, and the list is then
                    // rebuilt in the same order, others, Zalvodor, external, on every update.
                    _usageZalvodor.Push(_performanceManager.resUsageZalvodorPerCent);
                    _usageExternal.Push(_performanceManager.uExternalResUsage);
                    _usageOthers.Push(_performanceManager.resUsageOthersPerCent);
                    _resourcesUsedDataSeries.Clear();
                    _resourcesUsedDataSeries.Add(_usageOthers.DataSeries);
                    _resourcesUsedDataSeries.Add(_usageZalvodor.DataSeries);
                    _resourcesUsedDataSeries.Add(_usageExternal.DataSeries);
                }
            Execute.OnUIThread(ResourcesUsedUpdate);
        }

        private void UpdateSummaryData()
        {            
            _todaysDefragmentationStats.Update();
            Execute.OnUIThread(FragmentsHandledUpdate);
        }

        private void Load()
        {
            // Load removes its own handler and returns early on repeat calls, so data is requested
            // only once.
            if (_isLoaded)
                return;

            _isLoaded = true;
            _settingsManager.DataLoaded -= Load;
            ApiHelper.PerformanceManager_RequestData();
            ApiHelper.PerfReportDataManager_RequestHandleFragAverageTime();

            Refresh();
        }

        public void Refresh()
        {           
            // Set before the request is issued, so the resulting summary callback is accepted.
            _requestRWData = true;
            // IntelliMemory data is requested only for products other than Zalvodor.
            if (!ProductInfoHelper.IsZalvodor)
            {
                ApiHelper.IntelliMemoryMgr_RequestIntelliMemoryData();
            }
            ApiHelper.VolumeDataManager_RequestRwSummaryData(0);
        }
    #region "IStatManager Members"
        public DefragmentationStats TodaysDefragmentationStats
        {
            get { return _todaysDefragmentationStats; }
        }

        public event System.Action IntelliMemoryDataUpdated;
        public event System.Action FragmentsHandledUpdate;
        public event System.Action ResourcesUsedUpdate;
        public event System.Action IoDataUpdate;

        public double ResourcesUsedByZalvodorPercent
        {
            get { return _performanceManager.resUsageZalvodorPerCent; }
        }

        public double ResourcesUsedByOthersPercent
        {
            get { return _performanceManager.resUsageOthersPerCent; }
        }

        public double ResourcesUsedByExternalPercent
        {
            get { return _performanceManager.uExternalResUsage; }
        }

        public List<DataSeries> ResourceUsageStatsData
        {
            // Returns a copy taken under the lock, so callers never see the list while it is being
            // cleared and refilled.
            get { lock (_resourcesUsedUpdateLock) { return new List<DataSeries>(_resourcesUsedDataSeries); } }
        }

        public uint SystemReadWriteAccessTimeImprovement
        {
            // Read directly from the volume manager's current summary, not cached here.
            get { return _volumeDataManager.RWSummaryData.PctReadTimeImprovement; }
        }
        public StatList TodaysStatList
        {
            get
            {
                return _todaysStatList;
            }
        }

        public StatList ThisWeeksStatList
        {
            get
            {
                 return  _thisWeeksStatList;
            }
        }

    #endregion
    }
}
