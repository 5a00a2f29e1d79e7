/*
 * Backs the seven-day performance report screen and builds the parameters and chart bitmaps for
 * its exported report. The constructor subscribes the one shared instance to four sources: the
 * settings manager's volume change, the stat manager's data update, the timeframe list's
 * current-item change and the static read/write summary callback. Refresh, which Activate also
 * runs, sets a request flag and asks the native layer for data. The summary callback acts only
 * while that flag is set, then updates the shared DefragmentationStats. Most texts come from the
 * stat manager's ThisWeeksStatList, while chart points are read directly from the memory manager's
 * lists on each get.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using DkUserCtrl;
using Zalvodor.Core;
using Zalvodor.Reports;
using Zalvodor.UserControls;
using Zalvodor.Views;
using Microsoft.Reporting.WinForms;
using Zalvodor.Charts;
using Zalvodor.Contracts;
using Zalvodor.Framework;
using Zalvodor.Utils;

namespace Zalvodor.ViewModels
{
    [Export(typeof(ISystemReport))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class SystemReportViewModel : DkScreen, ISystemReport, ICommonStatsViewModel
    {
        // Number of days used in "History" and imrovements in relation to workload
        private const int NUMBER_OF_DAYS = 7;

        /// <summary>
        /// Built once from the install date and never replaced; its CurrentPosition selects which
        /// 24-entry block of read activity is charted.
        /// </summary>
        private readonly CollectionView _timeframes;
        public event Action TimeFrameUpdated;
        public event Action Updated;
        private readonly Properties.Settings _settings;
        private readonly SettingsManager _settingsManager;
        private readonly StatManager _statManager;
        private readonly VolumeDataManager _volumeDataManager;
        private readonly IntelliMemoryMgr _intelliMemoryManager;
        private readonly DefragmentationStats _defragmentationStats;
        /// <summary>
        /// Set by RequestData and cleared by the summary callback, so a callback that arrives
        /// without a pending request from this model does nothing.
        /// </summary>
        private bool _requestedRWSummaryData;
        private readonly ProductData _productData;

        public SystemReportViewModel()
        {
            _settings = Properties.Settings.Default;
            _intelliMemoryManager = IntelliMemoryMgr.GetInstance();
            _volumeDataManager = VolumeDataManager.GetInstance();
            
            // Both casts need the container to return these concrete types; any other
            // implementation makes the cast throw InvalidCastException.
            _settingsManager = (SettingsManager)Container.Get<ISettingsManager>();
            _statManager = (StatManager)Container.Get<IStatManager>();
            _settingsManager.VolumeChange += Refresh;
            _statManager.IntelliMemoryDataUpdated += OnIntelliMemoryDataUpdated;
            // The same instance is handed to the stat list, so updates made by the summary
            // callback are seen through both references.
            _defragmentationStats = new DefragmentationStats(_volumeDataManager, StatTimeFrame.ThisWeek);
            _statManager.ThisWeeksStatList.DefragmentationStats = _defragmentationStats;
            _productData = (ProductData)Container.Get<IProductData>();
            DateTime installDate = _productData.InstallationDate.Date;
            _timeframes = TimeframeHelper.GetPriorDays(installDate);
            _timeframes.CurrentChanged += TimeframesOnCurrentChanged;
            // The lambda moves the callback onto the UI thread; because it is added to a static
            // event and not removed here, the event keeps this instance reachable.
            DkUserCtrl.UpdateEventHandler handler = (sender, args) => { Execute.OnUIThread(VolumeDataManagerOnUpdatedRwSummaryData); };
            VolumeDataManager.OnUpdatedRwSummaryData += handler;
        }

        public event Action UpdateIntelliMemoryStats;
        
        /// <summary>
        /// Raises the memory-stats event on the UI thread, then refreshes bindings only if the
        /// screen is active.
        /// </summary>
        private void OnIntelliMemoryDataUpdated()
        {
            Execute.OnUIThread(UpdateIntelliMemoryStats);
            UpdateUI();
        }

        /// <summary>
        /// The chart getter recomputes its start index from the new position, so notifying it is
        /// enough to redraw the selected block.
        /// </summary>
        private void TimeframesOnCurrentChanged(object sender, EventArgs eventArgs)
        {
            NotifyOfPropertyChange(() => ReadActivityChartData);
            Execute.OnUIThread(TimeFrameUpdated);
        }

        public CollectionView TimeframeOptions
        {
            get
            {
                // Until the install date is before today, the view gets a placeholder list;
                // ReadActivityChartData then takes its start index from that placeholder's
                // position instead of _timeframes.
                if (!IsTimeframeOptionsEnabled)
                {
                    return TimeframeHelper.NoDataCollectionView;
                }

                return _timeframes;
            }
        }

        public override void Activate()
        {
            Refresh();
        }

        public override void Refresh()
        {
            // Data is requested before the active check, so an inactive screen still asks for data
            // and the callback still updates the stats; only the view refresh is skipped.
            RequestData();

            if (!IsActive)
                return; //if this view isn't active don't bother updating it

            base.Refresh();
            Execute.OnUIThread(Updated);
        }

        public bool IsIntelliMemoryVisible
        {
            get
            {
                return !ProductInfoHelper.IsZalvodor;
            }
        }

        public DefragmentationStats DefragmentationStats
        {
            get { return _defragmentationStats; }
        }

        protected void UpdateUI()
        {
            if (!IsActive)
                return;
            
            Execute.OnUIThread(Updated);

            NotifyAllPropertiesChange();
        }

        public string TimeframeText
        {
            get 
            {
                // Reads _timeframes directly rather than TimeframeOptions, so it does not depend
                // on whether timeframe options are enabled.
                return ((Timeframe)_timeframes.CurrentItem).TimeframeText;
            }
        }

        public bool IsReclaimSpaceAvailable
        {
            get 
            {
                return _productData.IsReclaimSpaceAvailable; 
            }
        }

        public string AxisTitleXLeft
        {
            get { return Properties.Resources.Common_Past; }
        }

        public string AxisTitleXRight
        {
            get { return Properties.Resources.Common_Present; }
        }

        private void VolumeDataManagerOnUpdatedRwSummaryData()
        {
            if (!_requestedRWSummaryData)
                return;

            // Clearing the flag before the update means one request yields at most one stats
            // update, however many callbacks follow.
            _requestedRWSummaryData = false; // prevent recursion

            LogHelper.Log(LogLevel.Performance, "<-- API Callback: VolumeDataManager.OnUpdatedRwSummaryData (SystemReportViewModel)");

            _defragmentationStats.Update();
            NotifyOfPropertyChange(() => FragmentationMitigationText);
        }

        /// <summary>
        /// Must run before any summary callback is expected, because the callback ignores data
        /// unless this flag is set.
        /// </summary>
        private void RequestData()
        {
            _requestedRWSummaryData = true;

            if (!ProductInfoHelper.IsZalvodor)     // SDK:91343
            {
                // Memory data is requested only when IsZalvodor is false, matching the sections
                // shown in that case.
                ApiHelper.IntelliMemoryMgr_RequestIntelliMemoryData();
            }

            ApiHelper.VolumeDataManager_RequestRwSummaryData(NUMBER_OF_DAYS);
        }

        public bool IsPerformanceHistoryAvail
        {
            // True only if there is at least one prior-day timeframe and the stat list reports
            // seven days of data.
            get { return _timeframes.Count > 0 && StatList.Has7DayDataAvailable; }
        }

        public bool IsSystemPerformanceImprovementsExpanded
        {
            get { return _settings.SystemReport_IsSystemPerformanceImprovementsExpanded; }
            set
            {
                _settings.SystemReport_IsSystemPerformanceImprovementsExpanded = value;
                NotifyOfPropertyChange(() => IsSystemPerformanceImprovementsExpanded);
            }
        }

        public bool IsIntelliMemoryExpanded
        {
            get { return _settings.SystemReport_IsIntelliMemoryExpanded; }
            set
            {
                _settings.SystemReport_IsIntelliMemoryExpanded = value;
                NotifyOfPropertyChange(() => IsIntelliMemoryExpanded);
            }
        }

        public bool IsFragmentationMitigationExpanded
        {
            get { return _settings.SystemReport_IsFragmentationMitigationExpanded; }
            set
            {
                _settings.SystemReport_IsFragmentationMitigationExpanded = value;
                NotifyOfPropertyChange(() => IsFragmentationMitigationExpanded);
            }
        }

        public bool IsIOAveragesExpanded
        {
            get { return _settings.SystemReport_IsIOAveragesExpanded; }
            set
            {
                _settings.SystemReport_IsIOAveragesExpanded = value;
                NotifyOfPropertyChange(() => IsIOAveragesExpanded);
            }
        }

        public bool IsTimeframeOptionsEnabled
        {
            // Compares a full date and time with today's midnight: an install earlier today at
            // 09:00 is not before 00:00 today, so this stays false until the next day.
            get { return _settingsManager.ProductData.InstallationDate < DateTime.Today; }
        }

        // Accessed from the view - but hides the underlying resx file "unused" warning.
        public bool IsSystemReadActvityExpanded
        {
            // Unlike the four properties above, these two setters write the setting without
            // raising a property change.
            get { return Properties.Settings.Default.SystemReport_IsSystemReadActvityExpanded; }
            set { Properties.Settings.Default.SystemReport_IsSystemReadActvityExpanded = value; }
        }

        public bool IsWorkloadCapacityExpanded
        {
            get { return Properties.Settings.Default.SystemReport_IsWorkloadCapacityExpanded; }
            set { Properties.Settings.Default.SystemReport_IsWorkloadCapacityExpanded = value; }
        }

        public override string HelpTopic
        {
            get { return "7_Day_Performance_History_Report.htm"; }
        }

        public override string ReportName
        {
            get
            {
                // Selects the report definition name; the IsZalvodor variant receives fewer
                // parameters below.
                return (!ProductInfoHelper.IsZalvodor) ? "SystemReport" : "SystemReport_Zalvodor";
            }
        }

        public override string ReportSaveName
        {
            get
            {
                // Localized support - added {PRODUCT}
                return string.Format(Properties.Resources.Reports_SystemPerformance_FileName, ProductInfoHelper.Product);
            }
        }

        /// <summary>
        /// Built fresh on each get: the product, title and performance texts are added first, the
        /// memory and average-IO set only when IsZalvodor is false, then the fragmentation set,
        /// then the read period. Several keys receive the same text, such as AverageIOTime and
        /// AverageIOTimeText.
        /// </summary>
        public override List<ReportParameter> ReportParameters
        {
            get
            {
                List<ReportParameter> reportParameters = new List<ReportParameter>();
                reportParameters.AddParameter("Product", ProductInfoHelper.Product);
                reportParameters.AddParameter("ReportTitle", Properties.Resources.SystemPerformanceReport7Day_PageTitle);
                reportParameters.AddParameter("SystemPerformanceImprovementHeader", SystemPerformanceImprovementHeader);
                reportParameters.AddParameter("FragmentsPreventedOrEliminatedImprovementText", StatList.FragmentsPreventedOrEliminatedImprovementText);
                reportParameters.AddParameter("SystemPerformanceImprovementDescription", StatList.SystemPerformanceImprovementDescription);

                if (!ProductInfoHelper.IsZalvodor)
                {
                    reportParameters.AddParameter("IntelliMemoryCachingText", IntelliMemoryStats.IntelliMemoryCachingText);
                    reportParameters.AddParameter("ImprovedDriveLifespan", StatList.ImprovedDriveLifeSpanText);
                }

                if (!ProductInfoHelper.IsZalvodor)
                {
                    reportParameters.AddParameter("IntelliMemoryCachingHeader", IntelliMemoryHeader);
                    reportParameters.AddParameter("IntelliMemoryTechnologyDescription", StatList.IntelliMemoryTechnologyReportDescription);
                    reportParameters.AddParameter("IOReadsFromCacheText", StatList.IntelliMemoryStats.IOReadsFromCacheText);
                    reportParameters.AddParameter("IOReadsFromDiskText", StatList.IntelliMemoryStats.IOReadsFromDriveText);
                    reportParameters.AddParameter("IOReadsFromCachePercentText", StatList.IntelliMemoryStats.IOReadsFromCachePercentText);
                    reportParameters.AddParameter("IOReadsFromDiskPercentText", StatList.IntelliMemoryStats.IOReadsFromDrivePercentText);
                    reportParameters.AddParameter("TotalIOReadsText", StatList.IntelliMemoryStats.TotalIOReadsText);
                    reportParameters.AddParameter("AverageIOStatsDescription", StatList.AverageIOStats.Description);
                    reportParameters.AddParameter("AverageIOTimeImprovement", StatList.AverageIOStats.AverageIOTimeImprovementText);
                    reportParameters.AddParameter("AverageIOTimeImprovementPercentText", StatList.AverageIOStats.AverageIOTimeImprovementPercentText);
                    reportParameters.AddParameter("AverageIOTime", StatList.AverageIOStats.AverageIOTimeText);
                    reportParameters.AddParameter("AverageIOTimeText", StatList.AverageIOStats.AverageIOTimeText);
                    reportParameters.AddParameter("AverageIOTimeUnit", StatList.AverageIOStats.AverageIOTimeUnit);
                    reportParameters.AddParameter("AverageIOPerSecondImprovement", StatList.AverageIOStats.AverageIOPerSecondImprovementText);
                    reportParameters.AddParameter("AverageIOPerSecondImprovementText", StatList.AverageIOStats.AverageIOPerSecondImprovementText);
                    reportParameters.AddParameter("AverageIOPerSecond", StatList.AverageIOStats.AverageIOPerSecondText);
                    reportParameters.AddParameter("AverageIOPerSecondText", StatList.AverageIOStats.AverageIOPerSecondText);
                    reportParameters.AddParameter("AverageIOThroughputImprovement", StatList.AverageIOStats.AverageIOThroughputImprovementText);
                    reportParameters.AddParameter("AverageIOThroughputImprovementPercentText", StatList.AverageIOStats.AverageIOThroughputImprovementPercentText);
                    reportParameters.AddParameter("AverageIOThroughput", StatList.AverageIOStats.AverageIOThroughputText);
                    reportParameters.AddParameter("AverageIOThroughputText", StatList.AverageIOStats.AverageIOThroughputText);
                    reportParameters.AddParameter("AverageIOThroughputUnit", StatList.AverageIOStats.AverageIOThroughputUnit);
                }

                // Uses the same formatted header as the screen, so it reflects whatever
                // DefragmentationStats held at its last update.
                reportParameters.AddParameter("FragmentationEliminatedHeader", FragmentationMitigationText);
                reportParameters.AddParameter("FragmentationEliminatedDescription", DefragmentationStats.FragmentationEliminationDescription);
                reportParameters.AddParameter("PreventedByIntelliWrite", DefragmentationStats.PreventedByIntelliWrite);
                reportParameters.AddParameter("PreventedByIntelliWritePercent", DefragmentationStats.PreventedByIntelliWritePercent);
                reportParameters.AddParameter("EliminatedByInstantDefrag", DefragmentationStats.EliminatedByInstantDefragmentation);
                reportParameters.AddParameter("EliminatedByInstantDefragPercent", DefragmentationStats.EliminatedByInstantDefragmentationPercent);
                reportParameters.AddParameter("EliminatedByDefragmentation", DefragmentationStats.EliminatedByDefragmentation);
                reportParameters.AddParameter("EliminatedByDefragmentationPercent", DefragmentationStats.EliminatedByDefragmentationPercent);
                reportParameters.AddParameter("TotalFragmentationHandled", DefragmentationStats.TotalFragmentationHandled);

                if (!ProductInfoHelper.IsZalvodor)
                {
                    // Reads the current timeframe's text; this needs _timeframes to have a current
                    // item of type Timeframe.
                    reportParameters.AddParameter("SystemReadActivityPeriod", TimeframeText);
                }


                return reportParameters;
            }
        }

        public override List<ReportDataSource> ReportDataSources
        {
            get
            {
                List<ReportDataSource> reportDataSources = new List<ReportDataSource>();

                // Generates the bitmaps for the charts
                // Adds the bitmaps to the report data source
                AddChartsDataSource(reportDataSources);

                return reportDataSources;
            }
        }

        /// <summary>
        /// Renders new, unshown chart controls from the current chart data, with this model passed
        /// alongside, and stores both images in a single row. The data source is named "Charts".
        /// </summary>
        private void AddChartsDataSource(List<ReportDataSource> dataSources)
        {
            SystemReadActivityChartControl systemReadActivityChart = new SystemReadActivityChartControl();
            byte[] systemReadActivityChartBitmap = PrintHelper.GenerateBitmapForReport(systemReadActivityChart, ReadActivityChartData, this);

            WorkloadCapacityChartControl workloadCapacityChart = new WorkloadCapacityChartControl();
            byte[] workloadCapacityChartBitmap = PrintHelper.GenerateBitmapForReport(workloadCapacityChart, WorkloadChartData, this);

            SystemReportDataSet.ChartsDataTable charts = new SystemReportDataSet.ChartsDataTable();
            charts.AddChartsRow(systemReadActivityChartBitmap, workloadCapacityChartBitmap);
            dataSources.AddDataSource("Charts", charts);
        }

        public StatManager StatManager
        {
            get { return _statManager; }
        }

        public string SystemPerformanceImprovementHeader
        {
            get
            {
                return StatList.SystemPerformanceImprovementHeader;
            }
        }

        public string IntelliMemoryHeader
        {
            get
            {
                return StatList.IntelliMemoryTechnologyHeader;
            }
        }

        public string FragmentationMitigationText
        {
            // The header is the resource format string filled with the total handled count, so it
            // changes only after DefragmentationStats.Update.
            get { return String.Format(Properties.Resources.FragmentationEliminationHeader, _defragmentationStats.TotalFragmentationHandled); }
        }

        public StatList StatList
        {
            get { return _statManager.ThisWeeksStatList; }
        }

        public IAverageIOStats AverageIOStats
        {
            get { return StatList.AverageIOStats; }
        }

        public IIntelliMemoryStats IntelliMemoryStats
        {
            get { return StatList.IntelliMemoryStats; }
        }

        public List<DataSeries> ReadActivityChartData
        {
            get
            {
                // Each timeframe covers 24 consecutive list entries: position 2 reads entries 48
                // to 71, and a position of -1 (no current item) falls back to 0.
                int startingIndex = TimeframeOptions.CurrentPosition >= 0 ? (TimeframeOptions.CurrentPosition * 24) : 0;
                List<IMSysReadActData> list = _intelliMemoryManager.ReadActivityList;
                List<DataSeries> ret = new List<DataSeries>();
                DataSeries driveSeries = new DataSeries();
                DataSeries cacheSeries = new DataSeries();

                LogHelper.Log(LogLevel.Performance,
                              string.Format("ReadActivityChartData TimeFrame={0} Start Index={1} List Count={2}",
                                            TimeframeOptions.CurrentPosition, startingIndex, list.Count));

                for (int i = 0; i < 24; ++i)
                {
                    int listIndex = i + startingIndex;
                    // An index beyond the list gives 0, so a short list still yields 24 points per
                    // series, labelled "0" to "23".
                    ulong driveValue = (ulong) ((list.Count > listIndex) ? (long) list[listIndex].numIOsFromDrive : 0);
                    ulong cacheValue = (ulong) ((list.Count > listIndex) ? (long) list[listIndex].numIOsFromCache : 0);

                    driveSeries.Add(new DataPoint(i.ToString(CultureInfo.InvariantCulture), driveValue));
                    cacheSeries.Add(new DataPoint(i.ToString(CultureInfo.InvariantCulture), cacheValue));
                }

                // The drive series is always first and the cache series second.
                ret.Add(driveSeries);
                ret.Add(cacheSeries);

                return ret;
            }
        }

        public DataSeries WorkloadChartData
        {
            get
            {
                // With seven days this is 6, the last index read.
                const int arrayBound = NUMBER_OF_DAYS - 1; // zero based index.

                List<IMWorkloadCap> list = _intelliMemoryManager.WorkloadCapacityList;
                DataSeries dataSeries = new DataSeries();    

                for (int i = 0; i <= arrayBound; ++i)
                {
                    // Add data from last day to first.
                    ulong value = (ulong) ((list.Count > arrayBound - i) ? (long) list[arrayBound - i].inceasedCap : 0);

                    dataSeries.Add(new DataPoint((NUMBER_OF_DAYS - i).ToString(CultureInfo.InvariantCulture), value));
                }

                return dataSeries;
            }
        }

        public string getSystemReportViewNoDataText
        {
            get
            {
                // Chooses the no-data message for the IsZalvodor variant or the default one.
                return ProductInfoHelper.IsZalvodor ? Properties.Resources.SystemReportView_NoData_Zalvodor : Properties.Resources.SystemReportView_NoData;
            }
        }
    } // class
} // namespace
