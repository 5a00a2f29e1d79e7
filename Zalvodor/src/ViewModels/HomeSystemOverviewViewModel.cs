/*
 * Presents dashboard summary figures, hourly chart series and a printable report for the home
 * screen, and draws every number from the DashboardDataMgr singleton. The constructor and
 * DayHourSelectionChanged ask the manager for data for a day range and an hour window, then set
 * _requestedDashboardData. The manager's static OnUpdatedDashboardData event runs
 * DashboardMgrOnUpdatedDashboardData, which takes a reply only while that flag is set; it then
 * clears _firstTime, rebuilds _HourDataDictionary and re-notifies every binding. Until that first
 * reply, most string getters return the not-available resource instead of reading the manager. A
 * DispatcherTimer calls AutoRefresh, which re-sends the stored selection. ReportParameters and
 * ReportDataSources reuse the same getters and series to fill the report named by ReportName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Threading;
using Zalvodor.Framework;
using Zalvodor.Contracts;
using Zalvodor.Core;
using DkUserCtrl;
using Microsoft.Reporting.WinForms;
using Zalvodor.Properties;
using Zalvodor.Utils;
using Zalvodor.Charts;
using Zalvodor.Reports;
using Zalvodor.UserControls;
using System.Windows.Controls;

namespace Zalvodor.ViewModels
{
    /// <summary>
    /// The MEF Shared policy gives one instance per container, exported under the IZalvodorHome
    /// contract, so consumers import it through that interface rather than by class.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IZalvodorHome))]
    public class HomeSystemOverviewViewModel : DkScreen, IZalvodorHome
    {
        private const double MEM_WARNING_THRESHOLD = 3.0 * 1024;
        private const double MEM_ERROR_THRESHOLD = 2.0 * 1024;
        /// <summary>
        /// Step size for GetMemChangedStatus: both memory sizes are integer-divided by 256 before
        /// they are compared. For example, 8192 and 8200 (both 32) count as equal, while 8192 and
        /// 8448 (32 and 33) count as changed.
        /// </summary>
        private const ulong MEM_COMPARE_UNIT = 256;
        /// <summary>
        /// Static, so every instance shares it. It starts true, only
        /// DashboardMgrOnUpdatedDashboardData sets it false, and nothing here sets it back. While
        /// it is true, most string getters return Resources.Common_NA and IOSAVE_Time_DDHHMMSS
        /// returns a zero duration.
        /// </summary>
        private static bool _firstTime = true;

        /// <summary>
        /// Drives AutoRefresh. StartTimer sets its interval and starts it, and leaves it stopped
        /// when the configured refresh interval is zero.
        /// </summary>
        private readonly DispatcherTimer _timer = new DispatcherTimer();
        /// <summary>
        /// Trial and install data. The constructor casts the container's IProductData to the
        /// concrete ProductData, which throws InvalidCastException if another implementation is
        /// registered.
        /// </summary>
        private readonly ProductData _productData;
        /// <summary>
        /// Set after each RequestDashboardData call and cleared by the first update handled after
        /// it. Updates that arrive while it is false are ignored, so one request produces at most
        /// one repopulation of series and bindings.
        /// </summary>
        bool _requestedDashboardData = false;
        /// <summary>
        /// Hourly chart series keyed by metric, empty until the first accepted update.
        /// PopulateSummaryDataSeries rebuilds every entry, and GetDataSeris hands them to the chart
        /// and report code.
        /// </summary>
        private Dictionary<Dashboard24HrDataType, DataSeries> _HourDataDictionary = new Dictionary<Dashboard24HrDataType, DataSeries>();
        /// <summary>
        /// Singleton source of every figure, hourly list and status flag shown by this view model.
        /// </summary>
        private DashboardDataMgr _dashboardManager;

        /// <summary>
        /// Queried afresh by IsIntelliMemoryEnabled and IsIntelliWriteEnabled on every binding
        /// read. The defrag settings singleton in the next field plays the same role for
        /// IsFilePerformanceOptimizationEnabled.
        /// </summary>
        private readonly ScheduleManager _scheduleManager;
        private AutoDefragSettingsViewModel _defragSettings;
        /// <summary>
        /// Raised through Execute.OnUIThread at the end of Refresh, once the new request has been
        /// issued.
        /// </summary>
        public event Action Updated;
        /// <summary>
        /// Raised after PopulateSummaryDataSeries has rebuilt the hourly series, so handlers can
        /// fetch the new series objects with GetDataSeris.
        /// </summary>
        public event Action HourlyDataUpdate;

        /// <summary>
        /// Wires the update handler, requests the default selection (last 7 days, full day) and
        /// starts the timer. The indices set here match entry 0 of _dayFilterValues and
        /// _hourFilterValues, so a later Refresh re-sends the same selection.
        /// </summary>
        public HomeSystemOverviewViewModel()
        {
            _dashboardManager = DashboardDataMgr.GetInstance();

            _productData = (ProductData) Container.Get<IProductData>();

            _scheduleManager = ScheduleManager.GetInstance();

            _defragSettings = AutoDefragSettingsViewModel.GetInstance();

            // Enable the UpdatedDashboardData callback only 
            DashboardDataMgr.OnUpdatedDashboardData += ((sender, args) => Execute.OnUIThread(DashboardMgrOnUpdatedDashboardData));

            // setup default to Last 7 Days and full day
            int dayType = (int)DashboardDayType.DASHBOARD_7_DAYS;
            int hourType = (int)DashboardHourType.DASHBOARD_FULL_DAY;
            int peakType = (int)DashboardPeakType.DASHBOARD_START_DATE;

            // Start and end times are 0 because only the custom range uses them. The load
            // percentage and RAM arguments are 0, as in DayHourSelectionChanged.
            _dashboardManager.RequestDashboardData(dayType, 0, 0, hourType, 0, 0, peakType);
            _daySelectionIndex = 0;
            _hourSelectionIndex = 0;
            // Arms the gate so that the next update raised by the manager is accepted and
            // repopulates the view.
            _requestedDashboardData = true;
            StartTimer();
        }

        /// <summary>
        /// Rebuilds the chart series from the manager's HourlyDataList. First it creates one empty
        /// series for every enum value from _24HR_TOTAL_IO_ELIM_COUNT through _24HR_IOSAVED_SEC.
        /// Then each hourly record adds one point to each of the fifteen series. If the list is
        /// empty, the dictionary still holds empty series, so GetDataSeris returns those rather
        /// than a detached new one.
        /// </summary>
        private void PopulateSummaryDataSeries()
        {
            // Series handed out earlier are left untouched: new DataSeries objects replace them,
            // so callers must fetch again after HourlyDataUpdate to see new points.
            _HourDataDictionary.Clear();

            Dashboard24HrDataType dType = Dashboard24HrDataType._24HR_TOTAL_IO_ELIM_COUNT;
            // Walks the enum by its integer values, so every key used in the Add calls below must
            // fall inside this range; otherwise the indexer throws KeyNotFoundException.
            for (int iType = (int)Dashboard24HrDataType._24HR_TOTAL_IO_ELIM_COUNT; iType <= (int)Dashboard24HrDataType._24HR_IOSAVED_SEC; iType++)
            {
                DataSeries ds = new DataSeries();
                dType = (Dashboard24HrDataType)iType;
                _HourDataDictionary[dType] = ds;
            }
            // The point label is the record's position as a string, so records are labelled "0",
            // "1", "2" and so on, in list order.
            int index_count = 0;
            foreach (HourlyData hd in _dashboardManager.HourlyDataList)
            {
                _HourDataDictionary[Dashboard24HrDataType._24HR_TOTAL_IO_ELIM_COUNT].Add(new DataPoint(index_count.ToString(), hd.IOEliminatedTotal));
                _HourDataDictionary[Dashboard24HrDataType._24HR_READ_IO_PCT].Add(new DataPoint(index_count.ToString(), hd.readIOEliminatedPercent));
                _HourDataDictionary[Dashboard24HrDataType._24HR_READ_IO_ELIM_COUNT].Add(new DataPoint(index_count.ToString(), hd.ioEliminatedRead));
                _HourDataDictionary[Dashboard24HrDataType._24HR_WRITE_IO_PCT].Add(new DataPoint(index_count.ToString(), hd.writeIOEliminatedPercent));
                _HourDataDictionary[Dashboard24HrDataType._24HR_WRITE_IO_ELIM_COUNT].Add(new DataPoint(index_count.ToString(), hd.ioEliminatedWrite));
                _HourDataDictionary[Dashboard24HrDataType._24HR_AVAIL_MEM_GB].Add(new DataPoint(index_count.ToString(), hd.AvailMemGB));
                _HourDataDictionary[Dashboard24HrDataType._24HR_USED_MEM_GB].Add(new DataPoint(index_count.ToString(), hd.UsedMemGB));
                _HourDataDictionary[Dashboard24HrDataType._24HR_FRAG_PREVENTED].Add(new DataPoint(index_count.ToString(), hd.fragPreventedbyIntelliWrite));
                _HourDataDictionary[Dashboard24HrDataType._24HR_POCT_READ].Add(new DataPoint(index_count.ToString(), hd.percentIOReads));
                _HourDataDictionary[Dashboard24HrDataType._24HR_IORT].Add(new DataPoint(index_count.ToString(), hd.ioResponseTime));
                _HourDataDictionary[Dashboard24HrDataType._24HR_THROUGHPUT_GB].Add(new DataPoint(index_count.ToString(), hd.ThroughputTotalGB));
                _HourDataDictionary[Dashboard24HrDataType._24HR_THROUGHPUT_MB].Add(new DataPoint(index_count.ToString(), hd.ThroughputMBPerSec));
                _HourDataDictionary[Dashboard24HrDataType._24HR_CACHE_HIT_SIZE_GB].Add(new DataPoint(index_count.ToString(), hd.CacheHitIOSizeGB));
                _HourDataDictionary[Dashboard24HrDataType._24HR_IOPS].Add(new DataPoint(index_count.ToString(), hd.iops));
                _HourDataDictionary[Dashboard24HrDataType._24HR_IOSAVED_SEC].Add(new DataPoint(index_count.ToString(), hd.IOSavedSec));
                index_count++;
            }
        }

        /// <summary>
        /// Refreshes the Trialware button State when activated
        /// </summary>
        public override void Activate()
        {
            base.Activate();

            // Only trial builds change the shell: menus are enabled unless the trial has expired,
            // navigation buttons are shown, and NotifyAllPropertiesChange pushes both changes to
            // the shell's bindings. Non-trial builds leave the shell state as it is.
            if (_productData.IsTrialware)
            {
                Shell.AreMenusEnabled = !_productData.IsExpired;
                Shell.DisplayNavigationButtons = true;
                Shell.NotifyAllPropertiesChange();
            }
        } 

        /// <summary>
        /// Reads the refresh interval in seconds; for example, 30 gives a tick every 30 seconds.
        /// Must run only once per instance, because each call attaches another Tick handler to the
        /// same timer.
        /// </summary>
        private void StartTimer()
        {
            double refreshIntervalSec = ProductManager.GetInstance().DashboardRefreshIntervalSec;

            // An interval of 0 turns automatic refresh off entirely, because the timer is never
            // started.
            if (0 == refreshIntervalSec)
                return;
            _timer.Interval = TimeSpan.FromSeconds(refreshIntervalSec);
            // A DispatcherTimer raises Tick on the thread of the Dispatcher it was created with,
            // which is the thread that constructed this view model.
            _timer.Tick += ((sender, args) => AutoRefresh());
            _timer.Start();
        }

        /// <summary>
        /// Timer path into Refresh. Inactive screens are skipped both here and inside Refresh, so a
        /// hidden dashboard sends no requests to the manager.
        /// </summary>
        public override void AutoRefresh()
        {
            if (IsActive)
            {
                //Do not Auto refresh for custom choice
                if (_daySelectionType == DashboardDayType.DASHBOARD_CUSTOM_RNG_DYS)
                    return;
                Refresh();
            }
        }

        #region Local Event Handlers

        /// <summary>
        /// These handlers only forward to Shell navigation. They hold no state and do not touch the
        /// dashboard request cycle.
        /// </summary>
        public void ShowSystemConfigurationSettings()
        {
            Shell.ShowBasicVlocitySettings();
        }

        public void ShowDiskHealthConfigurationSettings()
        {
            Shell.ShowBasicDiskConfiguration();
        }

        public void ShowRecentActivityReport()
        {
            Shell.ShowActivityMonitorControl();
        }

        public void Show7DayHistoryReport()
        {
            Shell.ShowSystemReport();
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Runs through Execute.OnUIThread each time the manager raises OnUpdatedDashboardData,
        /// whatever caused the update. The gate makes only the first update after this instance's
        /// own request count.
        /// </summary>
        private void DashboardMgrOnUpdatedDashboardData()
        {
            if (!_requestedDashboardData)
                return;

            // Cleared at once, so later updates are ignored until the constructor or
            // DayHourSelectionChanged asks again.
            _requestedDashboardData = false;
            LogHelper.Log(LogLevel.Debug, "<-- API Callback: DashboardDataMgr.OnUpdatedDashboardData");
            // From here on, the getters read live manager values instead of returning the
            // not-available text. Because the field is static, this also applies to any other
            // instance.
            _firstTime = false;

            // Series are rebuilt before HourlyDataUpdate is raised, so chart handlers that fetch
            // through GetDataSeris get the new points.
            PopulateSummaryDataSeries();
            Execute.OnUIThread(HourlyDataUpdate);

            // Update our bindings
            NotifyAllPropertiesChange();
        }

        #endregion

        #region IMemento Members

        /// <summary>
        /// Help page opened for this screen.
        /// </summary>
        public override string HelpTopic
        {
            get { return "System_Overview.htm"; }
        }

        #endregion

        #region Bindings

        public bool IsExpired
        {
            get { return _productData.IsExpired; } 
        }

        public DateTime InstallDate
        {
            get { return _productData.InstallationDate; }
        }

        /// <summary>
        /// True only for a trial that has not expired. A full licence, or a trial whose IsExpired
        /// is true, gives false.
        /// </summary>
        public bool IsInIdleState
        {
            get { return _productData.IsTrialware && !_productData.IsExpired; }
        }

        public bool ShouldShowTrialwareBannerOnStart
        {
            get { return _productData.IsTrialware; }
        }
	
        public uint TrialDaysLeft
        {
            get { return _productData.TrialDaysLeft; }
        }

        public string DaysUntilTrialwareExpiresMessageText
        {
            get
            {
                // Exactly one day left picks the singular resource. Every other count, including
                // 0, uses the plural one, with the count filled into the format.
                return TrialDaysLeft == 1
                           ? string.Format(Resources.Trialware_Message_WillExpireOneDay, TrialDaysLeft)
                           : string.Format(Resources.Trialware_Message_WillExpire, TrialDaysLeft);
            }
        }

        /// <summary>
        /// Re-sends the stored day and hour selection, with the stored custom dates, to the
        /// manager; then it runs the base refresh and raises Updated. It returns at once when
        /// inactive, so CollapseAll, ExpandAll and AutoRefresh request nothing while the screen is
        /// hidden.
        /// </summary>
        public override void Refresh()
        {
            if (!IsActive)
                return;

            // Going through DayHourSelectionChanged re-arms _requestedDashboardData, so the
            // manager's next update repopulates the series and bindings.
            DayHourSelectionChanged(_daySelectionIndex, _hourSelectionIndex, _startDate, _endDate);
            base.Refresh();
            Execute.OnUIThread(Updated);
        }

        #region Total IO Elimited
        /// <summary>
        /// Total IO Elimited (%)
        /// </summary>
        public string TotalIOEliminatedPercent
        {
            get
            {
                // Until the first accepted update, this getter and the similar ones below show
                // Resources.Common_NA. After that, the result is the manager's value followed by
                // the percent resource; for example, 42 becomes "42" plus that suffix.
                if (_firstTime)
                    return Resources.Common_NA;
                return _dashboardManager.totalIOEliminatedPercent.ToString() + Resources.Common_Percent;
            }
        }
        /// <summary>
        /// Total IO Elimited (#)
        /// </summary>
        public string NumofTotalIOEliminated
        {
            get
            {
                if (_firstTime)
                    return Resources.Common_NA;
                return FormatNumbers.format3DigitsNumber(_dashboardManager.ioEliminatedTotal);
            }
        }
        #endregion

        #region Read IO Count
        /// <summary>
        /// Read IO Elimited (%)
        /// </summary>
        public string ReadIOEliminatedPercent
        {
            get
            {
                if (_firstTime)
                    return Resources.Common_NA;
                return _dashboardManager.readIOEliminatedPercent.ToString() + Resources.Common_Percent;             
            }
        }
        /// <summary>
        /// Read IO Elimited (#)
        /// </summary>
        public string NumofReadIOEliminated
        {
            get
            {
                if (_firstTime)
                    return Resources.Common_NA;
                return FormatNumbers.format3DigitsNumber(_dashboardManager.ioEliminatedRead);
            }
        }
        #endregion

        #region Write IO Count
        /// <summary>
        /// Write IO Elimited (%)
        /// </summary>
        public string WriteIOEliminatedPercent
        {
            get
            {

                if (_firstTime)
                    return Resources.Common_NA;
                return _dashboardManager.writeIOEliminatedPercent.ToString() + Resources.Common_Percent;                          
            }
        }
        /// <summary>
        /// Write IO Elimited (#)
        /// </summary>
        public string NumofWriteIOEliminated
        {
            get
            {
                if (_firstTime)
                    return Resources.Common_NA;
                return FormatNumbers.format3DigitsNumber(_dashboardManager.ioEliminatedWrite);
            }
        }
        #endregion

        #region Memory Availablity
        public string TotalRam
        {
            get
            {
                // Uses the current system memory size when the manager reports one above 0, and
                // otherwise falls back to totalMemorySize. For example, a total of 8192 with a
                // current size of 16384 formats 16384, and a current size of 0 formats 8192. Both
                // values are read before the not-available check but are only formatted after data
                // has arrived.
                ulong memorySize = _dashboardManager.totalMemorySize;
                if (_dashboardManager.current_SystemMemSize > 0)
                    memorySize = _dashboardManager.current_SystemMemSize;
                if (_firstTime)
                    return Resources.Common_NA;
                return FormatNumbers.format3DigitsBytes(memorySize, 2);
            }
        }

        /// <summary>
        /// The three available-memory getters skip the _firstTime check, so they format the
        /// manager's values even before the first update. They wrap the text in square brackets;
        /// the used-memory getters below format the same way without brackets.
        /// </summary>
        public string AvaiMemAvg
        {
            get
            {
                string str = FormatNumbers.format3DigitsBytes(_dashboardManager.avaiMemAvg, 2);
                return "[" + str + "]";
            }
        }

        public string AvaiMemMin
        {
            get
            {
                string str = FormatNumbers.format3DigitsBytes(_dashboardManager.avaiMemMin, 2);
                return "[" + str + "]";
            }
        }

        public string AvaiMemMax
        {
            get
            {
                string str = FormatNumbers.format3DigitsBytes(_dashboardManager.avaiMemMax, 2);
                return "[" + str + "]";
            }
        }

        public string UsedMemAvg
        {
            get { return FormatNumbers.format3DigitsBytes(_dashboardManager.usedMemAvg, 2); }
        }

        public string UsedMemMin
        {
            get
            {
                return FormatNumbers.format3DigitsBytes(_dashboardManager.usedMemMin, 2);
            }
        }

        public string UsedMemMax
        {
            get
            {
                return FormatNumbers.format3DigitsBytes(_dashboardManager.usedMemMax, 2);
            }
        }
        #endregion

        #region Read Write Percentage
        /// <summary>
        /// Builds a read/write split; for example, 70 percent reads gives "70/30". When
        /// percentIOReads is 0, the second number also stays 0, giving "0/0".
        /// </summary>
        public string PercentIOReads
        {
            get
            {
                int iRead = 0;
                if (_dashboardManager.percentIOReads > 0)
                    iRead = 100 - _dashboardManager.percentIOReads;
                if (_firstTime)
                    return Resources.Common_NA;
                return _dashboardManager.percentIOReads.ToString() + "/" + iRead.ToString();
            }
        }
        #endregion

        #region IO Response Time
        /// <summary>
        /// Response time, IOPS and their min and max values go through getDecimalNum, so zero shows
        /// as "0" and any other value shows with three decimals.
        /// </summary>
        public string IOResponseTime
        {
            get
            {
                if (_firstTime)
                    return Resources.Common_NA; 
                return getDecimalNum(_dashboardManager.ioResponseTime);
            }
        }

        public string IOResponseTimeMin
        {
            get
            {
                if (_firstTime)
                    return Resources.Common_NA; 
                return getDecimalNum(_dashboardManager.ioResponseTimeMin);
            }
        }

        public string IOResponseTimeMax
        {
            get
            {
                if (_firstTime)
                    return Resources.Common_NA;
                return getDecimalNum(_dashboardManager.ioResponseTimeMax);
            }
        }
        #endregion

        #region Throughput and Cache
        public string ThroughputTotal
        {
            get
            {
                if (_firstTime)
                    return Resources.Common_NA;
                // Total workload and cached data pass 0 as the second format3DigitsBytes argument,
                // where the memory figures pass 2.
                return FormatNumbers.format3DigitsBytes(_dashboardManager.throughputTotal, 0);
            }
        }

        public string  DataFromCacheInGB
        {
            get
            {
                if (_firstTime)
                    return Resources.Common_NA; 
                return FormatNumbers.format3DigitsBytes(_dashboardManager.cacheHitIOSize, 0);
            }
        }

        public string CacheHitPercent
        {
            get
            {
                if (_firstTime)
                    return Resources.Common_NA;
                return _dashboardManager.cacheHitPercent.ToString() + Resources.Common_Percent;            
            }
        }
        #endregion

        #region Throughput MB/s
        /// <summary>
        /// Divides the manager's rate by 1,048,576 (1024 × 1024) and prints three decimals; for
        /// example, 3,145,728 gives "3.000". The zero test is made on the raw value, so a small
        /// nonzero rate such as 500 prints "0.000", while exactly 0 prints "0". The Min and Max
        /// getters below repeat the same steps.
        /// </summary>
        public string ThroughputPerSec
        {
            get
            {
                string fmt = "0.000";
                if (_dashboardManager.throughputPerSec == 0)
                    fmt = "0";
                double mB = _dashboardManager.throughputPerSec / (1024.0 * 1024);
                if (_firstTime)
                    return Resources.Common_NA;
                return mB.ToString(fmt);
            }
        }

        public string ThroughputPerSecMin
        {
            get
            {
                string fmt = "0.000";
                if (_dashboardManager.throughputPerSecMin == 0)
                    fmt = "0";
                double mB = _dashboardManager.throughputPerSecMin / (1024.0 * 1024);
                if (_firstTime)
                    return Resources.Common_NA;
                return mB.ToString(fmt);
            }
        }

        public string ThroughputPerSecMax
        {
            get
            {
                string fmt = "0.000";
                if (_dashboardManager.throughputPerSecMax == 0)
                    fmt = "0";
                double mB = _dashboardManager.throughputPerSecMax / (1024.0 * 1024);
                if (_firstTime)
                    return Resources.Common_NA;
                return mB.ToString(fmt);
            }
        }
        #endregion

        #region IOPS
        public string IOPS
        {
            get
            {
                if (_firstTime)
                    return Resources.Common_NA;
                return getDecimalNum(_dashboardManager.Iops);
            }
        }

        public string IOPSMin
        {
            get
            {
                if (_firstTime)
                    return Resources.Common_NA;
                return getDecimalNum(_dashboardManager.IopsMin);
            }
        }

        public string IOPSMax
        {
            get
            {
                if (_firstTime)
                    return Resources.Common_NA;
                return getDecimalNum(_dashboardManager.IopsMax);
            }
        }
        #endregion

        #region Fragmentation Performance
        public string FragmentsPreventedAndElim
        {
            get
            {
                if (_firstTime)
                    return Resources.Common_NA;
                // Shows the sum of fragments prevented and critical fragments eliminated; for
                // example, 120 prevented plus 30 eliminated shows 150. FragmentsEliminated shows
                // the second term alone.
                return FormatNumbers.format3DigitsNumber(_dashboardManager.fragPreventedbyIntelliWrite + _dashboardManager.criticalFragEliminated);
            }
        }

        public string FragmentsEliminated
        {
            get
            {
                if (_firstTime)
                    return Resources.Common_NA;
                return FormatNumbers.format3DigitsNumber(_dashboardManager.criticalFragEliminated);
            }
        }

        public string FreeSpaceConsolidated
        {
            get
            {
                if (_firstTime)
                    return Resources.Common_NA;
                return FormatNumbers.format3DigitsNumber(_dashboardManager.freeSpaceConsolidated);

            }
        }
        #endregion

        #region IO Time Saved
        public string IOSAVE_Count
        {
            get
            {
                if (_firstTime)
                    return Resources.Common_NA;
                return FormatNumbers.format3DigitsNumber(_dashboardManager.IOSavedCount);
            }
        }

        public string IOSAVE_Percent
        {
            get
            {
                if (_firstTime)
                    return Resources.Common_NA;
                return _dashboardManager.IOSavedPct.ToString() + Resources.Common_Percent;
            }
        }

        /// <summary>
        /// To display dashboard IO saved time percent eg 99.98%
        /// </summary>
        public string IOSAVE_Time_Percent
        {
            get
            {
                if (_firstTime)
                    return Resources.Common_NA;
                return _dashboardManager.IOSavedTimePct.ToString() + Resources.Common_Percent;
            }
        }

        /// <summary>
        /// Divides the USec value by 1000 with integer division, then prints days, hours, minutes
        /// and seconds. For example, 90,061,000,000 becomes 90,061,000 ms, which prints "001
        /// 01:01:01". Before the first update it returns "00:00:00", with no day part, rather than
        /// the not-available text.
        /// </summary>
        public string IOSAVE_Time_DDHHMMSS
        {
            get
            {
                string durationString = "00:00:00";
                if (!_firstTime)
                {
                    ulong milliSec = _dashboardManager.IOSavedTimeUSec / 1000;
                    TimeSpan duration = TimeSpan.FromMilliseconds((double)milliSec);
                    // The "ddd" specifier pads days to at least three digits. Literal spaces and
                    // colons must be escaped in a custom TimeSpan format, or ToString throws
                    // FormatException.
                    durationString = duration.ToString(@"ddd\ hh\:mm\:ss");
                }
                return durationString;
            }
        }
        #endregion

        //-----------------------------------------------------------
        public DateTime DBInitTime
        {
            get
            {
                // Both locals start at the install date, so every failure path returns it. The
                // manager's value is a FILETIME (100-ns ticks since 1601 UTC), and it is converted
                // to local time.
                DateTime formatTime = InstallDate;
                DateTime resultTime = InstallDate;

                try // SpyDuh parameter is uint64_t so this should never fail, but just to be sure..
                {
                    // The ulong is cast to long without a range check, so a value above
                    // long.MaxValue turns negative; FromFileTimeUtc then throws, and control lands
                    // in the catch.
                    resultTime = DateTime.FromFileTimeUtc((Int64)(_dashboardManager.DBInitTimeGMT));
                    formatTime = resultTime.ToLocalTime(); //convert the time from GMT to local

                    // A zero or tiny value converts to about the year 1601, so any year before
                    // 1699 is treated as unset and replaced by the install date.
                    if (formatTime.Year < 1699)
                        formatTime = InstallDate;

                    //Exception check - MSDN says:
                    //Return Value
                    //Type: System.DateTime
                    //A DateTime representing the converted fileTime. The Kind property of the returned DateTime is DateTimeKind.Utc.
                    //
                    //Exceptions
                    //ArgumentOutOfRangeException		 fileTime is less than 0 or represents a time greater than DateTime.MaxValue.
                }
                catch
                {
                    // Any exception from the conversion falls back to the install date instead of
                    // reaching the binding.
                    formatTime = InstallDate;
                }

                return formatTime;
            }
        }
        //-----------------------------------------------------------
        public string DBInitTimeText
        {
            get
            {
                // DBInitTime is passed as a DateTime, so how it renders depends on the format item
                // in the resource and on the current culture.
                return string.Format(Resources.DSHBRD_CTBDT_StartDate, DBInitTime);
            }
        }

        /// <summary>
        /// Asks the schedule manager on each read. Nothing here raises a change notification when
        /// the setting changes, so the view only sees a new value after NotifyAllPropertiesChange
        /// runs.
        /// </summary>
        public bool IsIntelliMemoryEnabled
        {
            get
            {
                return _scheduleManager.IsIntelliMemoryEnabled();
            }
        }

        public bool IsIntelliWriteEnabled
        {
            get 
            {
                return _scheduleManager.IsIntelliWritEnabled();
            }
        }

        /// <summary>
        /// Reads the auto-defrag switch from the AutoDefragSettingsViewModel singleton on each
        /// access.
        /// </summary>
        public bool IsFilePerformanceOptimizationEnabled
        {
            get
            {
                return _defragSettings.IsAutoDefragmentationTurnedOn;
            }

        }

        /// <summary>
        /// The item order is the index contract with DayHourSelectionChanged and
        /// PrintableDateSelection: entry i here is case i of the day switch.
        /// </summary>
        public List<string> DayFilterValues
        {
            get { return _dayFilterValues; }
        }
        
        public List<string> HourFilterValues
        {
            get { return _hourFilterValues; }
        }


        #region Helper methods

        /// <summary>
        /// Formats with three decimals unless the value is exactly 0. For example, 2.5 gives
        /// "2.500", 0.0004 gives "0.000" and 0 gives "0"; ToString uses the current culture's
        /// decimal separator.
        /// </summary>
        private string getDecimalNum(double numDec)
        {
            string fmt = "0.000";
            if (numDec == 0)
                fmt = "0";
            return numDec.ToString(fmt);
        }
        #endregion

        /// <summary>
        /// Position in _dayFilterValues of the last selection. PrintableDateSelection indexes that
        /// list with it, so it must stay within 0–7.
        /// </summary>
        private int _daySelectionIndex;
        /// <summary>
        /// Enum form of the last day selection. AutoRefresh reads it to skip custom ranges, and
        /// PrintableDateSelection reads it to pick the start date.
        /// </summary>
        private DashboardDayType _daySelectionType = DashboardDayType.DASHBOARD_7_DAYS;
        private int _hourSelectionIndex;
        /// <summary>
        /// Last custom range, updated only when the custom entry is chosen. Refresh passes these
        /// dates back, and all other day types ignore them.
        /// </summary>
        private DateTime _startDate;
        private DateTime _endDate;

        /// <summary>
        /// Built once when the type initializes, so the strings come from the resource culture in
        /// effect at that moment. The order must match the day switch cases 0–7.
        /// </summary>
        private static readonly List<string> _dayFilterValues = new List<string>
                                                             {
                                                                 Resources.SystemOverviewView_Last_7_Days//"Last 7 Days" Last7Days
                                                                 ,Resources.SystemOverviewView_Since_Installation//"Since Install" SinceInstall
                                                                 ,Resources.SystemOverviewView_Last_24_Hours//"Last 24 Hours" Last24Hours
                                                                 ,Resources.SystemOverviewView_Last_30_Days//"Last 30 Days" Last30Days
                                                                 ,Resources.SystemOverviewView_Last_60_Days// "Last 60 Days" 
                                                                 ,Resources.SystemOverviewView_Last_3_Months// "Last 3 Months" 
                                                                 ,Resources.SystemOverviewView_Last_6_Months// "Last 6 Months" 
                                                                 ,Resources.SystemOverviewView_Custom_Range  // "Custom Filter Range"
                                                             };

        /// <summary>
        /// Same contract for hours: entry i matches case i of the hour switch, 0–4.
        /// </summary>
        private static readonly List<string> _hourFilterValues = new List<string>
                                                             {
                                                                 Resources.SystemOverviewView_Full_Day,//"Full Day" Full24Hour
                                                                 Resources.SystemOverviewView_Peak_1Hour,//"Peak 1 Hour" PkOne
                                                                 Resources.SystemOverviewView_Peak_2Hour,//"Peak 2 Hours" PkTwo
                                                                 Resources.SystemOverviewView_Peak_4Hour,//"Peak 4 Hours" PkFour
                                                                 Resources.SystemOverviewView_Peak_8Hour,//"Peak 8 Hours" PkEight
                                                             };

        // First set of Date selection values:
        // "Last 7 Days" Last7Days
        // "Since Install" SinceInstall
        // "Last 24 Hours" Last24Hours
        // "Last 30 Days" Last30Days
        // "Last 60 Days" 
        // "Last 3 Months" 
        // "Last 6 Months" 
        // "Custom Filter Range"

        //Second set of "Hours" selection values: 
        // Full Day Full24Hour
        // Peak 1 Hour PkOne
        // Peak 2 Hours PkTwo
        // Peak 4 Hours PkFour
        // Peak 8 Hours PkEight

        public void DayHourSelectionChanged(int dayIndex, int hourIndex, DateTime startDate, DateTime endDate)
        {
            // Maps the two combo indices to manager enums, stores them for Refresh and printing,
            // and sends a new request. An unknown index falls to the default case, which means 7
            // days and full day. Load percentage and RAM stay 0, and the peak type is always the
            // start-date value.
            ulong startTime = 0;
            ulong endTime = 0;
            int sysLoadPct = 0;
            int totalRamMB = 0;
            DashboardDayType day = DashboardDayType.DASHBOARD_7_DAYS;
            DashboardHourType hour = DashboardHourType.DASHBOARD_FULL_DAY;
            DashboardPeakType peak = DashboardPeakType.DASHBOARD_START_DATE;
            _daySelectionIndex = dayIndex;
            _hourSelectionIndex = hourIndex;

            switch (dayIndex)
            {
                default:
                case 0:
                    day = DashboardDayType.DASHBOARD_7_DAYS;
                    break;
                case 1:
                    day = DashboardDayType.DASHBOARD_SINCE_INSTALL;
                    break;
                case 2:
                    day = DashboardDayType.DASHBOARD_24_HOURS;
                    break;
                case 3:
                    day = DashboardDayType.DASHBOARD_30_DAYS;
                    break;
                case 4:
                    day = DashboardDayType.DASHBOARD_60_DAYS;
                    break;
                case 5:
                    day = DashboardDayType.DASHBOARD_90_DAYS;
                    break;
                case 6:
                    day = DashboardDayType.DASHBOARD_180_DAYS;
                    break;
                case 7:
                    // Only the custom range sends times. The dates are kept for Refresh and
                    // converted to UTC FILETIME values; ToFileTimeUtc throws
                    // ArgumentOutOfRangeException for dates before 1601 UTC, such as
                    // default(DateTime).
                    day = DashboardDayType.DASHBOARD_CUSTOM_RNG_DYS;
                    _startDate = startDate;
                    _endDate = endDate;
                    startTime = (ulong)startDate.ToFileTimeUtc();
                    endTime = (ulong)endDate.ToFileTimeUtc();
                    break;
            }
            // Stored before the request, so AutoRefresh and PrintableDateSelection reflect the new
            // choice at once.
            _daySelectionType = day;

            switch (hourIndex)
            {
                default:
                case 0:
                    hour = DashboardHourType.DASHBOARD_FULL_DAY;
                    break;
                case 1:
                    hour = DashboardHourType.DASHBOARD_PEAK_1HR;
                    break;
                case 2:
                    hour = DashboardHourType.DASHBOARD_PEAK_2HRS;
                    break;
                case 3:
                    hour = DashboardHourType.DASHBOARD_PEAK_4HRS;
                    break;
                case 4:
                    hour = DashboardHourType.DASHBOARD_PEAK_8HRS;
                    break;
            }
            // Every request is followed by arming _requestedDashboardData, so its update is
            // accepted by DashboardMgrOnUpdatedDashboardData.
            _dashboardManager.RequestDashboardData((int)day, startTime, endTime, (int)hour, sysLoadPct, totalRamMB, (int)peak);
            _requestedDashboardData = true;
        }

        /// <summary>
        /// Maps a data selector position to its enum by adding 1; for example, position 0 gives the
        /// member whose value is 1. The selector's item order must therefore follow the enum order.
        /// </summary>
        internal Dashboard24HrDataType DataSelectorSelectionChanged(int dataIndex)
        {
            return GetDataType(dataIndex);
        }

        private Dashboard24HrDataType GetDataType(int dataIndex)
        {
            return (Dashboard24HrDataType)(dataIndex + 1);
        }

        /// <summary>
        /// Returns a detached empty series before the first update. After that, the indexer throws
        /// KeyNotFoundException for a type outside the populated range.
        /// </summary>
        internal DataSeries GetDataSeris(Dashboard24HrDataType dataType)
        {
            if (_HourDataDictionary.Count == 0)
            {
                return new DataSeries();
            }
            return _HourDataDictionary[dataType];
        }

        internal string GetYFormater(Dashboard24HrDataType dataType)
        {
            // The default is a whole-number format. Memory, total throughput and response time use
            // one decimal, while MB rate, cache size, IOPS and saved seconds use two. For example,
            // 1234.567 with "{0:n2}" prints "1,234.57" under an English culture.
            string formatter = "{0:n0}";
            switch (dataType)
            {
                case Dashboard24HrDataType._24HR_AVAIL_MEM_GB:
                    formatter = "{0:n1}";
                    break;
                case Dashboard24HrDataType._24HR_USED_MEM_GB:
                    formatter = "{0:n1}";
                    break;
                case Dashboard24HrDataType._24HR_THROUGHPUT_GB:
                    formatter = "{0:n1}";
                    break;
                case Dashboard24HrDataType._24HR_THROUGHPUT_MB:
                    formatter = "{0:n2}";
                    break;
                case Dashboard24HrDataType._24HR_CACHE_HIT_SIZE_GB:
                    formatter = "{0:n2}";
                    break;
                case Dashboard24HrDataType._24HR_IOPS:
                    formatter = "{0:n2}";
                    break;
                case Dashboard24HrDataType._24HR_IOSAVED_SEC:
                    formatter = "{0:n2}";
                    break;
                case Dashboard24HrDataType._24HR_IORT:
                    formatter = "{0:n1}";
                    break;
            }
            return formatter;
        }

        internal DSHBrdMemoryStatus GetMemoryStatus()
        {
            // Tests two bits of ProductStatus. The constrained test runs second, so when both bits
            // are set the result is CONSTRAINED_USAGE; with neither bit set it stays NORMAL.
            DSHBrdMemoryStatus memUsage = DSHBrdMemoryStatus.NORMAL;
            if (((uint)Product_Status.DASHBOARD_PD_STATUS_LOW_MEM) == (_dashboardManager.ProductStatus & (uint)Product_Status.DASHBOARD_PD_STATUS_LOW_MEM))
            {
                memUsage = DSHBrdMemoryStatus.LOW_USAGE;
            }
            if (((uint)Product_Status.DASHBOARD_PD_STATUS_CONSTRAINED_MEM) == (_dashboardManager.ProductStatus & (uint)Product_Status.DASHBOARD_PD_STATUS_CONSTRAINED_MEM))
            {
                memUsage = DSHBrdMemoryStatus.CONSTRAINED_USAGE;

            }
            return memUsage;
        }

        internal bool IsSQLMemUsageFlagSet()
        {
            // True only when every bit of the IMDU flag is present in ProductStatus.
            if (((uint)Product_Status.DASHBOARD_PD_STATUS_IMDU) == (_dashboardManager.ProductStatus & (uint)Product_Status.DASHBOARD_PD_STATUS_IMDU))
            {
                return true;
            }
            return false;
        }

        internal bool GetMemChangedStatus()
        {
            // Reports a change only when both sizes are known (above 0) and differ after integer
            // division by MEM_COMPARE_UNIT. A 0 on either side counts as unchanged.
            bool memChanged = false;
            ulong totalMemorySize = _dashboardManager.totalMemorySize;
            ulong current_SystemMemSize = _dashboardManager.current_SystemMemSize;
            // display the information for the dashboard when the total memory size has changed
            if (totalMemorySize > 0 &&
                current_SystemMemSize > 0 &&
                (totalMemorySize / MEM_COMPARE_UNIT != current_SystemMemSize / MEM_COMPARE_UNIT))
            {
                memChanged = true;
            }
            return memChanged;
        }

        #region IO TimeSaved
        /// <summary>
        /// Shows the saved-time panel only after data has arrived, when the saved time is nonzero
        /// and exceeds a configured share of the time since DBInitTime. For example, with
        /// IOSavedPctThresholdPct at 1 and a database started 10 days ago (864,000,000 ms), the
        /// saved time must exceed 8,640,000 ms.
        /// </summary>
        public bool BShowIOTSInfo
        {
            get
            {
                bool bRetVal = false;
                if (_firstTime == false)
                {
                    if (0 != _dashboardManager.IOSavedTimeUSec)
                    {
                        // DBInitTime is local time, matching DateTime.Now. When it has fallen back
                        // to the install date, elapsed time is measured from the install date
                        // instead.
                        TimeSpan tElapsed = DateTime.Now - DBInitTime;
                        double DB_installMSec = tElapsed.TotalMilliseconds; // install activation msec
                        ulong OptAnalysisMSec = _dashboardManager.IOSavedTimeUSec / 1000; // opt time msec

                        if (OptAnalysisMSec > DB_installMSec * Settings.Default.IOSavedPctThresholdPct / 100.0)
                            bRetVal = true;
                    }
                }
                return bRetVal;
            }
        }
        #endregion

        #region Summary Group Expander
        /// <summary>
        /// Expander flags for the summary groups. They are plain fields whose setters raise no
        /// change notification, and CollapseAll and ExpandAll set them in bulk.
        /// </summary>
        private bool _TotIOElimCountExpanded;
        
        public bool TotIOElimCountExpanded
        {
            get { return _TotIOElimCountExpanded; }
            set { _TotIOElimCountExpanded = value; }
        }

        private bool _ReadIOElimPctExpanded;

        public bool ReadIOElimPctExpanded
        {
            get { return _ReadIOElimPctExpanded; }
            set { _ReadIOElimPctExpanded = value; }
        }

        private bool _ReadIOElimCountExpanded;

        public bool ReadIOElimCountExpanded
        {
            get { return _ReadIOElimCountExpanded; }
            set { _ReadIOElimCountExpanded = value; }
        }

        private bool _WriteIOElimPctExpanded;

        public bool WriteIOElimPctExpanded
        {
            get { return _WriteIOElimPctExpanded; }
            set { _WriteIOElimPctExpanded = value; }
        }

        private bool _WriteIOElimCountExpanded;

        public bool WriteIOElimCountExpanded
        {
            get { return _WriteIOElimCountExpanded; }
            set { _WriteIOElimCountExpanded = value; }
        }

        private bool _AvgAvailMemExpanded;

        public bool AvgAvailMemExpanded
        {
            get { return _AvgAvailMemExpanded; }
            set { _AvgAvailMemExpanded = value; }
        }

        private bool _AvgMemUsedByIMExpanded;

        public bool AvgMemUsedByIMExpanded
        {
            get { return _AvgMemUsedByIMExpanded; }
            set { _AvgMemUsedByIMExpanded = value; }
        }

        private bool _CacheHitIOSizeGBExpanded;

        public bool CacheHitIOSizeGBExpanded
        {
            get { return _CacheHitIOSizeGBExpanded; }
            set { _CacheHitIOSizeGBExpanded = value; }
        }

        private bool _ReadWritePctExpanded;

        public bool ReadWritePctExpanded
        {
            get { return _ReadWritePctExpanded; }
            set { _ReadWritePctExpanded = value; }
        }

        private bool _IOResponseTimeExpanded;

        public bool IOResponseTimeExpanded
        {
            get { return _IOResponseTimeExpanded; }
            set { _IOResponseTimeExpanded = value; }
        }

        private bool _ThroughputExpanded;

        public bool ThroughputExpanded
        {
            get { return _ThroughputExpanded; }
            set { _ThroughputExpanded = value; }
        }

        private bool _ThroughputMBpsExpanded;

        public bool ThroughputMBpsExpanded
        {
            get { return _ThroughputMBpsExpanded; }
            set { _ThroughputMBpsExpanded = value; }
        }

        private bool _FragsPreventedByIWExpanded;

        public bool FragsPreventedByIWExpanded
        {
            get { return _FragsPreventedByIWExpanded; }
            set { _FragsPreventedByIWExpanded = value; }
        }

        private bool _IOPSExpanded;

        public bool IOPSExpanded
        {
            get { return _IOPSExpanded; }
            set { _IOPSExpanded = value; }
        }

        private bool _IOTimeSavedExpanded;

        public bool IOTimeSavedExpanded
        {
            get { return _IOTimeSavedExpanded; }
            set { _IOTimeSavedExpanded = value; }
        }
        /// <summary>
        /// collapse all the expander, update binding to hide data display
        /// </summary>
        internal void CollapseAll()
        {
            // All fifteen flags are cleared before Refresh, which only re-requests data when the
            // screen is active.
            TotIOElimCountExpanded = false;
            ReadIOElimPctExpanded = false;
            ReadIOElimCountExpanded = false;
            WriteIOElimPctExpanded = false;
            WriteIOElimCountExpanded = false;
            AvgAvailMemExpanded = false;
            AvgMemUsedByIMExpanded = false;
            CacheHitIOSizeGBExpanded = false;
            ReadWritePctExpanded = false;
            IOResponseTimeExpanded = false;
            ThroughputExpanded = false;
            ThroughputMBpsExpanded = false;
            FragsPreventedByIWExpanded = false;
            IOTimeSavedExpanded = false;
            IOPSExpanded = false;
            Refresh(); //To refresh report for print
        }
        /// <summary>
        /// expand all the Expander, update binding to show data display
        /// </summary>
        internal void ExpandAll()
        {
            // Mirror of CollapseAll: all fifteen flags are set, then Refresh runs under the same
            // active-only rule.
            TotIOElimCountExpanded = true;
            ReadIOElimPctExpanded = true;
            ReadIOElimCountExpanded = true;
            WriteIOElimPctExpanded = true;
            WriteIOElimCountExpanded = true;
            AvgAvailMemExpanded = true;
            AvgMemUsedByIMExpanded = true;
            CacheHitIOSizeGBExpanded = true;
            ReadWritePctExpanded = true;
            IOResponseTimeExpanded = true;
            ThroughputExpanded = true;
            ThroughputMBpsExpanded = true;
            FragsPreventedByIWExpanded = true;
            IOTimeSavedExpanded = true;
            IOPSExpanded = true;
            Refresh(); //To refresh report for print
        }

        #endregion

        #endregion

        #region for Report
        /// <summary>
        /// Name of the report definition the base class prints. The parameter and data source names
        /// below must match what that definition declares.
        /// </summary>
        public override string ReportName
        {
            get { return "DashboardReport"; }
        }

        /// <summary>
        /// Default file name for saving: the product name, a space, and the summary file name
        /// resource.
        /// </summary>
        public override string ReportSaveName
        {
            get { return ProductInfoHelper.Product + " " + Resources.Reports_DshBrd_Summary_FileName; }
        }

        public override List<ReportParameter> ReportParameters
        {
            get
            {
                // Parameter values come from the same getters as the screen. Before the first
                // update, most values print as the not-available text, while the available- and
                // used-memory figures print formatted manager values.
                var prms = new List<ReportParameter>();

                #region Common
                prms.AddParameter("Product", ProductInfoHelper.Product);
                prms.AddParameter("IOEliminatedTitle", Resources.SystemOverviewView_IOEliminated_Title);
                prms.AddParameter("BenefitsTitle", Resources.SystemOverviewView_Benefits_Title_Print);
                // PrintableDateSelection reads the current selection and DBInitTime at the moment
                // the parameters are built.
                prms.AddParameter("DateRangeString", PrintableDateSelection);
                #endregion

                #region Page One
                prms.AddParameter("TotalIOTitle", Resources.SystemOverviewView_TotalIOEliminated);
                prms.AddParameter("ReadIOTitle", Resources.SystemOverviewView_ReadIOEliminated);
                prms.AddParameter("WriteIOTitle", Resources.SystemOverviewView_WriteIOEliminated);
                prms.AddParameter("TotalIOCount", NumofTotalIOEliminated);
                prms.AddParameter("ReadIOCount", NumofReadIOEliminated);
                prms.AddParameter("ReadIOPct", ReadIOEliminatedPercent);
                prms.AddParameter("WriteIOCount", NumofWriteIOEliminated);
                prms.AddParameter("WriteIOPct", WriteIOEliminatedPercent);

                // IO Time Saved
                prms.AddParameter("IOTimeSavedTitle", Resources.SystemOverviewView_IOTime_Saved);
                prms.AddParameter("IOTimeSaved", IOSAVE_Time_DDHHMMSS);

                // File System Optimized
                prms.AddParameter("FSOPTTitle", Resources.SystemOverviewView_FileSysOptimization_Title);
                prms.AddParameter("FragsPrevTitle", Resources.SystemOverviewView_FragmentsPrevented);
                prms.AddParameter("FragsPrevented", FragmentsPreventedAndElim);
                prms.AddParameter("FSConsolidatedTitle", Resources.SystemOverviewView_FreeSpaceConsolidated);
                prms.AddParameter("FSConsolidated", FreeSpaceConsolidated);

                // IO Performance
                prms.AddParameter("T1_IOPerfTitle", Resources.SystemOverviewView_IOPerformance_Title_Print);
                prms.AddParameter("T1_IOPS_Title", Resources.SystemOverviewView_Perf_IOPS);
                prms.AddParameter("T1_IOPS_Avg", IOPS);
                prms.AddParameter("T1_IOPS_Min", IOPSMin);
                prms.AddParameter("T1_IOPS_Max", IOPSMax);
                prms.AddParameter("T1_MBPS_Title", Resources.SystemOverviewView_Perf_mb_Per_Sec);
                prms.AddParameter("T1_MBPS_Avg", ThroughputPerSec);
                prms.AddParameter("T1_MBPS_Min", ThroughputPerSecMin);
                prms.AddParameter("T1_MBPS_Max", ThroughputPerSecMax);
                prms.AddParameter("T1_IORT_Title", Resources.SystemOverviewView_IORT);
                prms.AddParameter("T1_IORT_Avg", IOResponseTime);
                prms.AddParameter("T1_IORT_Min", IOResponseTimeMin);
                prms.AddParameter("T1_IORT_Max", IOResponseTimeMax);
                // The leading space is part of the title text as passed to the report.
                prms.AddParameter("T1_RD_WRT_Title", " " + Resources.SystemOverviewView_PCT_READ_TOTAL);
                prms.AddParameter("T1_RD_WRT_PCT", PercentIOReads);

                // Total Workload
                prms.AddParameter("T1_TotalWrkLd_Title", Resources.SystemOverviewView_TotalWrkLoad_Section_Title);
                prms.AddParameter("T1_TotalWrkLd", ThroughputTotal);

                // Memory Usage
                prms.AddParameter("T1_MEM_USAGE_Title", Resources.SystemOverviewView_MemoryUsage_Title);
                prms.AddParameter("T1_MEM_Total_Title", Resources.SystemOverviewView_Memory);
                prms.AddParameter("T1_MEM_Total", TotalRam);
                prms.AddParameter("T1_DATA_FRM_CSH_Title", Resources.SystemOverviewView_ReadSizeFromCache);
                prms.AddParameter("T1_DATA_FRM_CSH", DataFromCacheInGB);
                prms.AddParameter("T1_AVAIL_MEM_Title", Resources.SystemOverviewView_AVAIL_MEM_TITLE);
                prms.AddParameter("T1_AVAIL_MEM_Avg", AvaiMemAvg);
                prms.AddParameter("T1_AVAIL_MEM_Min", AvaiMemMin);
                prms.AddParameter("T1_AVAIL_MEM_Max", AvaiMemMax);
                prms.AddParameter("T1_USED_MEM_Title", Resources.SystemOverviewView_USED_MEM_TITLE);
                prms.AddParameter("T1_USED_MEM_Avg", UsedMemAvg);
                prms.AddParameter("T1_USED_MEM_Min", UsedMemMin);
                prms.AddParameter("T1_USED_MEM_Max", UsedMemMax);
                #endregion

                #region Page Two
                prms.AddParameter("T2_ANALT_Title", Resources.SystemOverviewView_Analytics_Title_Print);

                prms.AddParameter("T2_TotalIOElimChart_Title", Resources.SystemOverviewView_TotalIOEliminated);
                prms.AddParameter("T3_ReadUIElimTitle", Resources.SystemOverviewView_ReadIOEliminated);
                prms.AddParameter("T3_ReadIOElimPctTitle", Resources.SystemOverviewView_PctReadIOEliminated);
                prms.AddParameter("T3_WriteIOElimTitle", Resources.SystemOverviewView_WriteIOEliminated);
                prms.AddParameter("T3_WriteIOElimPctTitle", Resources.SystemOverviewView_PctWriteIOEliminated);
                prms.AddParameter("T3_IOTimeSavedTitle", Resources.SystemOverviewView_ChartIOTimeSaved);
                prms.AddParameter("T3_FragsPreventedTitle", Resources.SystemOverviewView_FragsPreventedIW);
                prms.AddParameter("T3_IOPSTitle", Resources.SystemOverviewView_Perf_IOPS);
                prms.AddParameter("T3_ThroughputMBPS", Resources.SystemOverviewView_ThroughputMBPerSec);
                prms.AddParameter("T3_IORTTitle", Resources.SystemOverviewView_IORespTime);
                prms.AddParameter("T3_RDWRTTitle", Resources.SystemOverviewView_ReadWritePct);
                prms.AddParameter("T3_ThroughputGBTitle", Resources.SystemOverviewView_ThroughPutGBTotal);
                prms.AddParameter("T3_DataFromCshTitle", Resources.SystemOverviewView_DataSatisfiedFromCache);

                prms.AddParameter("LABEL_AVG", Resources.SystemOverviewView_AVG);
                prms.AddParameter("LABEL_MIN", Resources.SystemOverviewView_MIN);
                prms.AddParameter("LABEL_MAX", Resources.SystemOverviewView_Max);
                #endregion

                return prms;
            }
        }

        /// <summary>
        /// Renders thirteen chart controls to report images, one per hourly series, each with the
        /// y-axis format from GetYFormater. It puts them into a single row of the charts table
        /// under the data source name "ChartsDataSet".
        /// </summary>
        public override List<ReportDataSource> ReportDataSources
        {
            get
            {
                var dss = new List<ReportDataSource>();
                // Each chart gets its own new control, so formats and series do not carry over
                // between images. Before the first update, GetDataSeris hands back empty series.
                DashBoard24HourChartControl control = new DashBoard24HourChartControl();
                control.chartControl.DisplayFormatY = GetYFormater(Dashboard24HrDataType._24HR_TOTAL_IO_ELIM_COUNT);
                var _24HourTotalIOBits = PrintHelper.GenerateNarrowBitmapForReport(control, GetDataSeris(Dashboard24HrDataType._24HR_TOTAL_IO_ELIM_COUNT), this);

                DashBoard24HourChartControl control2 = new DashBoard24HourChartControl();
                control2.chartControl.DisplayFormatY = GetYFormater(Dashboard24HrDataType._24HR_READ_IO_ELIM_COUNT);
                var _24HourReadIOElimBits = PrintHelper.GenerateNarrowBitmapForReport(control2, GetDataSeris(Dashboard24HrDataType._24HR_READ_IO_ELIM_COUNT), this);

                DashBoard24HourChartControl control3 = new DashBoard24HourChartControl();
                control3.chartControl.DisplayFormatY = GetYFormater(Dashboard24HrDataType._24HR_READ_IO_PCT);
                var _24HourReadIOPctBits = PrintHelper.GenerateNarrowBitmapForReport(control3, GetDataSeris(Dashboard24HrDataType._24HR_READ_IO_PCT), this);

                DashBoard24HourChartControl control4 = new DashBoard24HourChartControl();
                control4.chartControl.DisplayFormatY = GetYFormater(Dashboard24HrDataType._24HR_WRITE_IO_ELIM_COUNT);
                var _24HourWriteIOElimBits = PrintHelper.GenerateNarrowBitmapForReport(control4, GetDataSeris(Dashboard24HrDataType._24HR_WRITE_IO_ELIM_COUNT), this);

                DashBoard24HourChartControl control5 = new DashBoard24HourChartControl();
                control5.chartControl.DisplayFormatY = GetYFormater(Dashboard24HrDataType._24HR_WRITE_IO_PCT);
                var _24HourWriteIOPctBits = PrintHelper.GenerateNarrowBitmapForReport(control5, GetDataSeris(Dashboard24HrDataType._24HR_WRITE_IO_PCT), this);

                DashBoard24HourChartControl control6 = new DashBoard24HourChartControl();
                control6.chartControl.DisplayFormatY = GetYFormater(Dashboard24HrDataType._24HR_IOSAVED_SEC);
                var _24HourIOSavedBits = PrintHelper.GenerateNarrowBitmapForReport(control6, GetDataSeris(Dashboard24HrDataType._24HR_IOSAVED_SEC), this);

                DashBoard24HourChartControl control7 = new DashBoard24HourChartControl();
                control7.chartControl.DisplayFormatY = GetYFormater(Dashboard24HrDataType._24HR_FRAG_PREVENTED);
                var _24HourFragmentPreventedBits = PrintHelper.GenerateNarrowBitmapForReport(control7, GetDataSeris(Dashboard24HrDataType._24HR_FRAG_PREVENTED), this);

                DashBoard24HourChartControl control8 = new DashBoard24HourChartControl();
                control8.chartControl.DisplayFormatY = GetYFormater(Dashboard24HrDataType._24HR_IOPS);
                var _24HourIOPSBits = PrintHelper.GenerateNarrowBitmapForReport(control8, GetDataSeris(Dashboard24HrDataType._24HR_IOPS), this);

                DashBoard24HourChartControl control9 = new DashBoard24HourChartControl();
                control9.chartControl.DisplayFormatY = GetYFormater(Dashboard24HrDataType._24HR_THROUGHPUT_MB);
                var _24HourThroughputMBPerSecBits = PrintHelper.GenerateNarrowBitmapForReport(control9, GetDataSeris(Dashboard24HrDataType._24HR_THROUGHPUT_MB), this);

                DashBoard24HourChartControl control10 = new DashBoard24HourChartControl();
                control10.chartControl.DisplayFormatY = GetYFormater(Dashboard24HrDataType._24HR_IORT);
                var _24HourIORTBits = PrintHelper.GenerateNarrowBitmapForReport(control10, GetDataSeris(Dashboard24HrDataType._24HR_IORT), this);

                DashBoard24HourChartControl control11 = new DashBoard24HourChartControl();
                control11.chartControl.DisplayFormatY = GetYFormater(Dashboard24HrDataType._24HR_POCT_READ);
                var _24HourReadWritePctBits = PrintHelper.GenerateNarrowBitmapForReport(control11, GetDataSeris(Dashboard24HrDataType._24HR_POCT_READ), this);

                DashBoard24HourChartControl control12 = new DashBoard24HourChartControl();
                control12.chartControl.DisplayFormatY = GetYFormater(Dashboard24HrDataType._24HR_THROUGHPUT_GB);
                var _24HourThrouphputTotalGBBits = PrintHelper.GenerateNarrowBitmapForReport(control12, GetDataSeris(Dashboard24HrDataType._24HR_THROUGHPUT_GB), this);

                DashBoard24HourChartControl control13 = new DashBoard24HourChartControl();
                control13.chartControl.DisplayFormatY = GetYFormater(Dashboard24HrDataType._24HR_CACHE_HIT_SIZE_GB);
                var _24HourDataFrmCSHBits = PrintHelper.GenerateNarrowBitmapForReport(control13, GetDataSeris(Dashboard24HrDataType._24HR_CACHE_HIT_SIZE_GB), this);


                var ds = new DashBoardReportDataSet.ChartsDataTable();
                // Arguments are positional: a typed DataSet's AddChartsRow takes columns in table
                // order, so reordering these variables swaps images between report slots.
                ds.AddChartsRow(
                    _24HourTotalIOBits
                    , _24HourReadIOElimBits
                    , _24HourReadIOPctBits
                    , _24HourWriteIOElimBits
                    , _24HourWriteIOPctBits
                    , _24HourIOSavedBits
                    , _24HourFragmentPreventedBits
                    , _24HourIOPSBits
                    , _24HourThroughputMBPerSecBits
                    , _24HourIORTBits
                    , _24HourReadWritePctBits
                    , _24HourThrouphputTotalGBBits
                    , _24HourDataFrmCSHBits
                    );
                dss.AddDataSource("ChartsDataSet", ds);

                return dss;
            }
        }

        /// <summary>
        /// Builds the printed date text from the frame resource, the selected list entry, and a
        /// start–end range in short date format. The end date is today except for a custom range.
        /// The start date goes back from now by the chosen period, defaults to DBInitTime for
        /// since-install, and is raised to DBInitTime's date if it falls earlier.
        /// </summary>
        public string PrintableDateSelection
        {
            get
            {
                string CrntDtRng = Resources.Reports_DshBrd_Print_DayFrame;  //Dates reported on: 
                CrntDtRng += _dayFilterValues[_daySelectionIndex];
                //default timespan for All resorutions is since install:
                DateTime dtStart = DBInitTime.Date;
                DateTime dtEnd = DateTime.Now.Date;

                // For example, 7 days printed on day 10 starts on day 3, but if the database began
                // on day 5 the clamp below moves the start to day 5.
                switch ((int)_daySelectionType)
                {
                    case (int)DashboardDayType.DASHBOARD_24_HOURS:
                        dtStart = DateTime.Now.AddDays(-1).Date;
                        break;
                    case (int)DashboardDayType.DASHBOARD_7_DAYS:
                        dtStart = DateTime.Now.AddDays(-7).Date;
                        break;
                    case (int)DashboardDayType.DASHBOARD_30_DAYS:
                        dtStart = DateTime.Now.AddDays(-30).Date;
                        break;
                    case (int)DashboardDayType.DASHBOARD_60_DAYS:
                        dtStart = DateTime.Now.AddDays(-60).Date;
                        break;
                    case (int)DashboardDayType.DASHBOARD_90_DAYS:
                        dtStart = DateTime.Now.AddDays(-90).Date;
                        break;
                    case (int)DashboardDayType.DASHBOARD_180_DAYS:
                        dtStart = DateTime.Now.AddDays(-180).Date;
                        break;
                    // Custom ranges print the stored dates rather than the current time, so the
                    // range may end before today.
                    case (int)DashboardDayType.DASHBOARD_CUSTOM_RNG_DYS:
                        dtStart = _startDate.Date;
                        dtEnd = _endDate.Date;
                        break;
                }

                // Do not report a start date earlier than the database initialization date,
                // compare dates only

                if(dtStart < DBInitTime.Date)
                    dtStart = DBInitTime.Date;

                // ToShortDateString follows the current culture, so the printed range changes
                // format with it.
                CrntDtRng += " (" + dtStart.ToShortDateString() + " - " + dtEnd.ToShortDateString() + ")";
                return CrntDtRng;
            }
        }

        #region V3.7 Dashboard Report IMHealth Status Alerting
        /// <summary>
        /// Builds a new IMAlert from the manager's ProductStatus and DriverStatus as they are at
        /// the moment of each call.
        /// </summary>
        internal IMAlert GetIMHealthStatus()
        {
            return new IMAlert()
            {
                ProductStatus = _dashboardManager.ProductStatus,
                DriverStatus = _dashboardManager.DriverStatus
            };
        }
        #endregion

        #endregion for Report
    }
}
