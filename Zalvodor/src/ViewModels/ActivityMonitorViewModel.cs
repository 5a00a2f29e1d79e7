/*
 * Feeds the recent-activity screen and its printable report from the shared StatManager. The
 * constructor subscribes to StatManager's fragment, resource, I/O and memory-data events and to
 * volume changes from SettingsManager, then starts a one-minute timer. The fragment, resource and
 * I/O handlers ignore updates while the screen is inactive and re-notify only the texts they
 * affect, forwarding view events through Execute.OnUIThread. Refresh pauses the timer, reloads
 * StatManager, re-notifies every property and restarts the timer. Section expansion states live in
 * the application settings, and ExpandSection leaves exactly one section open. ReportParameters
 * and ReportDataSources build the report values and render the resource chart to a bitmap.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Threading;
using Zalvodor.Charts;
using Zalvodor.Contracts;
using Zalvodor.Framework;
using Zalvodor.Properties;
using Zalvodor.Reports;
using Zalvodor.UserControls;
using Zalvodor.Utils;
using Microsoft.Reporting.WinForms;

namespace Zalvodor.ViewModels
{
    [Export(typeof(IActivityMonitor))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ActivityMonitorViewModel : DkScreen, IActivityMonitor, ICommonStatsViewModel
    {
        private readonly DispatcherTimer _timer = new DispatcherTimer();
        private readonly StatManager _statManager;
        private readonly Properties.Settings _settings;
        private readonly SettingsManager _settingsManager;
        /// <summary>
        /// Set once in the constructor from ProductInfoHelper.IsZalvodor and substituted into
        /// several format strings below.
        /// </summary>
        private string _productName;

        /// <summary>
        /// These three events are raised through Execute.OnUIThread from the handlers and Refresh
        /// below, not by StatManager directly.
        /// </summary>
        public event Action UpdateResourcesUsedStats;
        public event Action Updated;
        public event Action UpdateIntelliMemoryStats;
        
        public ActivityMonitorViewModel()
        {
            _settings = Properties.Settings.Default;
            _statManager = (StatManager)Container.Get<IStatManager>();
            _statManager.FragmentsHandledUpdate += FragmentsHandledUpdate;
            _statManager.ResourcesUsedUpdate += ResourcesUsedUpdate;
            _statManager.IoDataUpdate += IoDataUpdate;
            _statManager.IntelliMemoryDataUpdated += StatManagerOnIntelliMemoryDataUpdated;
            _settingsManager = (SettingsManager)Container.Get<ISettingsManager>();
            // A volume change triggers a full Refresh, whether or not the screen is active.
            _settingsManager.VolumeChange += Refresh;
            // The timer starts at construction, so ticks can arrive before the screen is first
            // shown; AutoRefresh filters those out through IsActive.
            StartTimer();
            if (ProductInfoHelper.IsZalvodor)
            {
                _productName = "Zalvodor";
            }
            else
            {
                _productName = "V-locity";
            }
        }

        private void StatManagerOnIntelliMemoryDataUpdated()
        {
            // Unlike the other StatManager handlers, this one does not check IsActive.
            Execute.OnUIThread(UpdateIntelliMemoryStats);
            NotifyAllPropertiesChange();
        }

        private void StartTimer()
        {
            _timer.Interval = TimeSpan.FromMinutes(1); //alle Minute
            // Each call adds another Tick handler, so StartTimer runs only once; Refresh pauses
            // the timer with Stop and Start instead.
            _timer.Tick += (sender, args) => AutoRefresh(); 
            _timer.Start();
        }

        public override void Activate()
        {
            // Activation refreshes at once rather than waiting up to a minute for the next tick.
            Refresh();
        }

        public override void AutoRefresh()
        {
            if(IsActive)
                Refresh();
        }

        public override void Refresh()
        {
            // Stopping and later starting again restarts the full one-minute interval, so any
            // refresh pushes back the next automatic one.
            _timer.Stop();
             _statManager.Refresh();
            NotifyAllPropertiesChange();
            // Updated is raised after the property notifications so listeners read
            // already-refreshed values.
            Execute.OnUIThread(Updated);
            _timer.Start();
        }

        public void IoDataUpdate()
        {
            if (!IsActive)
                return;
            // Here only the fragmentation header depends on the I/O data, so only that text is
            // re-notified.
            NotifyOfPropertyChange(() => FragmentationMitigationText);
        }

        public void FragmentsHandledUpdate()
        {
            if (!IsActive)
                return;
            NotifyOfPropertyChange(() => TotalFragmentationHandledText);
            NotifyOfPropertyChange(() => FragmentationMitigationText);
            NotifyOfPropertyChange(() => ReadWriteAccessImprovementText);
            // Fragment changes raise Updated; resource changes raise UpdateResourcesUsedStats
            // instead.
            Execute.OnUIThread(Updated);
        }

        public void ResourcesUsedUpdate()
        {
            if (!IsActive)
                return;
            NotifyOfPropertyChange(() => AvailableResourcesUsedText);
            Execute.OnUIThread(UpdateResourcesUsedStats);
        }

        public StatManager StatManager { get { return _statManager; } }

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

        public bool IsSystemPerformanceImprovementsExpanded
        {
            // Each expansion property reads and writes Settings.Default directly, so the state is
            // kept in the settings object rather than in this instance.
            get { return _settings.Activity_IsSystemPerformanceImprovementsExpanded; }
            set
            {
                _settings.Activity_IsSystemPerformanceImprovementsExpanded =
                    value;
                NotifyOfPropertyChange(() => IsSystemPerformanceImprovementsExpanded);
            }
        }

        public bool IsIntelliMemoryExpanded
        {
            get { return _settings.Activity_IsIntelliMemoryExpanded; }
            set
            {
                _settings.Activity_IsIntelliMemoryExpanded = value;
                NotifyOfPropertyChange(() => IsIntelliMemoryExpanded);
            }
        }

        public bool IsFragmentationMitigationExpanded
        {
            get
            {
                return _settings.Activity_IsFragmentationMitigationExpanded;
            }
            set
            {
                _settings.Activity_IsFragmentationMitigationExpanded = value;
                NotifyOfPropertyChange(() => IsFragmentationMitigationExpanded);
            }
        }

        public bool IsResourcesUsedByZalvodorExpanded
        {
            get { return _settings.Activity_IsResourcesUsedByZalvodorExpanded; }
            set
            {
                _settings.Activity_IsResourcesUsedByZalvodorExpanded = value;
                NotifyOfPropertyChange(() => IsResourcesUsedByZalvodorExpanded);
            }
        }

        public bool IsIOAveragesExpanded
        {
            get { return _settings.Activity_IsIOAveragesExpanded; }
            set
            {
                _settings.Activity_IsIOAveragesExpanded = value;
                NotifyOfPropertyChange(() => IsIOAveragesExpanded);
            }
        }

        public void ExpandSection(ActivtyMonitorSection section)
        {
            // All five flags are cleared first so exactly one section is expanded at the end; each
            // setter notifies on its own, so the view may see a collapse and then an expand.
            IsIntelliMemoryExpanded = false;
            IsSystemPerformanceImprovementsExpanded = false;
            IsIOAveragesExpanded = false;
            IsFragmentationMitigationExpanded = false;
            IsResourcesUsedByZalvodorExpanded = false;

            switch (section)
            {
                case ActivtyMonitorSection.AvailableResourcesUsedByZalvodor:
                    IsResourcesUsedByZalvodorExpanded = true;
                    break;
                case ActivtyMonitorSection.SystemPerformanceImprovement:
                    IsSystemPerformanceImprovementsExpanded = true;
                    break;
                case ActivtyMonitorSection.IOAverages:
                    IsIOAveragesExpanded = true;
                    break;
                case ActivtyMonitorSection.IntelliMemory:
                    IsIntelliMemoryExpanded = true;
                    break;
                // Any section value not matched above expands the fragmentation mitigation
                // section.
                default:
                    IsFragmentationMitigationExpanded = true;
                    break;
            }
        }

        public List<DataSeries> ResourceUsageStats
        {
            get { return _statManager.ResourceUsageStatsData; }
        }

        public DefragmentationStats DefragmentationStats
        {
            get { return _statManager.TodaysDefragmentationStats; }
        }

        public string ReadWriteAccessImprovementText
        {
            get { return string.Format(Resources.ReadWriteAccessImprovement, _statManager.SystemReadWriteAccessTimeImprovement); }
        }

        public string FragmentationMitigationText
        {
            get
            {
                // The n0 format gives group separators and no decimals in the current culture; for
                // example, 1234567 becomes 1,234,567 under en-US.
                return string.Format(Resources.FragmentationEliminationHeader,
                    DefragmentationStats.TotalFragmentsHandledValue.ToString("n0"));
            }
        }


        public string AvailableResourcesUsedChartTitleText
        {
            // The first argument is the unused share: 100 minus the three usage percents, so 12 +
            // 30 + 8 leaves 50. The product name and ResourcesUsedByZalvodorPercent follow.
            get { return string.Format(Resources.AvailableResourcesUsed_ChartTitle, 100-((_statManager.ResourcesUsedByZalvodorPercent + _statManager.ResourcesUsedByOthersPercent + _statManager.ResourcesUsedByExternalPercent)), _productName , _statManager.ResourcesUsedByZalvodorPercent ); }
        }

        public string TotalFragmentationHandledText
        {
            get
            {
                return string.Format(Resources.TotalFragmentationHandled, DefragmentationStats.TotalFragmentationHandled);
            }
        }

        public string AvailableResourcesUsedText
        {
            get
            {
                return string.Format(Resources.AvailableResourcesUsed, _productName,
                    _statManager.ResourcesUsedByZalvodorPercent);
            }
        }

        public string AvailableResourcesUsedByZalvodorText
        {
            get
            {
                return string.Format(Resources.ActivityMonitor_AvailableResourcesUsedByZalvodor,_productName);
            }
        }


        public string AvailableResources_DescriptionText
        {
            get
            {
                // The product name is passed as both the first and the second format argument.
                return string.Format(Resources.ActivityMonitor_AvailableResources_Description, _productName,_productName);
            }
        }

        /// <summary>
        /// StatList and DefragmentationStats are looked up on StatManager on every access rather
        /// than cached here.
        /// </summary>
        public StatList StatList
        {
            get { return _statManager.TodaysStatList; }
        }
        public IAverageIOStats AverageIOStats
        {
            get { return StatList.AverageIOStats; }
        }

        public IIntelliMemoryStats IntelliMemoryStats
        {
            get { return StatList.IntelliMemoryStats; }
        }

        public override string HelpTopic 
        { 
            get
            {
                return "Recent_Activity_Report.htm";
            } 
        }
            
        public override string ReportName
        {
            // Chooses the report definition name from ProductInfoHelper.IsZalvodor.
            get { return ProductInfoHelper.IsZalvodor ? "RecentActivityReport_Zalvodor" : "RecentActivityReport"; }
        }

        public override string ReportSaveName
        {
            get
            {
                return string.Format(Resources.Reports_RecentActivity_FileName,ProductInfoHelper.Product);
            }
        }

        public override List<ReportParameter> ReportParameters
        {
            get
            {
                // The list is rebuilt on each access. Common entries come first, then the memory
                // and I/O block only when IsZalvodor is false, then the fragmentation and resource
                // entries.
                var parameters = new List<ReportParameter>();
                parameters.AddParameter("Product", ProductInfoHelper.Product);
                parameters.AddParameter("ReportTitle", Resources.ActivityMonitor_PageTitle + Resources.Common_CurrentDay);
                parameters.AddParameter("SystemPerformanceImprovementHeader", SystemPerformanceImprovementHeader);
                parameters.AddParameter("FragmentsPreventedOrEliminatedImprovementText", StatList.FragmentsPreventedOrEliminatedImprovementText);
                parameters.AddParameter("SystemPerformanceImprovementDescription", StatList.SystemPerformanceImprovementDescription);

                if (!ProductInfoHelper.IsZalvodor)
                {
                    parameters.AddParameter("IntelliMemoryCachingText", IntelliMemoryStats.IntelliMemoryCachingText);
                    parameters.AddParameter("ImprovedDriveLifespan", StatList.ImprovedDriveLifeSpanText);
                }

                if (!ProductInfoHelper.IsZalvodor)
                {
                    parameters.AddParameter("IntelliMemoryCachingHeader", IntelliMemoryHeader);
                    parameters.AddParameter("IntelliMemoryTechnologyDescription", StatList.IntelliMemoryTechnologyReportDescription);
                    parameters.AddParameter("IOReadsFromCacheText", StatList.IntelliMemoryStats.IOReadsFromCacheText);
                    parameters.AddParameter("IOReadsFromDiskText", StatList.IntelliMemoryStats.IOReadsFromDriveText);
                    parameters.AddParameter("IOReadsFromCachePercentText", StatList.IntelliMemoryStats.IOReadsFromCachePercentText);
                    parameters.AddParameter("IOReadsFromDiskPercentText", StatList.IntelliMemoryStats.IOReadsFromDrivePercentText);
                    parameters.AddParameter("TotalIOReadsText", StatList.IntelliMemoryStats.TotalIOReadsText);

                    parameters.AddParameter("AverageIOStatsDescription", StatList.AverageIOStats.Description);
                    parameters.AddParameter("AverageIOTimeImprovement", StatList.AverageIOStats.AverageIOTimeImprovementText);
                    parameters.AddParameter("AverageIOTimeImprovementPercentText", StatList.AverageIOStats.AverageIOTimeImprovementPercentText);
                    parameters.AddParameter("AverageIOTime", StatList.AverageIOStats.AverageIOTimeText);
                    parameters.AddParameter("AverageIOTimeText", StatList.AverageIOStats.AverageIOTimeText);
                    parameters.AddParameter("AverageIOTimeUnit", StatList.AverageIOStats.AverageIOTimeUnit);
                    parameters.AddParameter("AverageIOPerSecondImprovement", StatList.AverageIOStats.AverageIOPerSecondImprovementText);
                    parameters.AddParameter("AverageIOPerSecondImprovementText", StatList.AverageIOStats.AverageIOPerSecondImprovementText);
                    parameters.AddParameter("AverageIOPerSecond", StatList.AverageIOStats.AverageIOPerSecondText);
                    parameters.AddParameter("AverageIOPerSecondText", StatList.AverageIOStats.AverageIOPerSecondText);
                    parameters.AddParameter("AverageIOThroughputImprovement", StatList.AverageIOStats.AverageIOThroughputImprovementText);
                    parameters.AddParameter("AverageIOThroughputImprovementPercentText", StatList.AverageIOStats.AverageIOThroughputImprovementPercentText);
                    parameters.AddParameter("AverageIOThroughput", StatList.AverageIOStats.AverageIOThroughputText);
                    parameters.AddParameter("AverageIOThroughputText", StatList.AverageIOStats.AverageIOThroughputText);
                    parameters.AddParameter("AverageIOThroughputUnit", StatList.AverageIOStats.AverageIOThroughputUnit);

                }

                parameters.AddParameter("FragmentationEliminatedHeader", FragmentationMitigationText);
                parameters.AddParameter("FragmentationEliminatedDescription", DefragmentationStats.FragmentationEliminationDescription);
                parameters.AddParameter("PreventedByIntelliWrite", DefragmentationStats.PreventedByIntelliWrite);
                parameters.AddParameter("PreventedByIntelliWritePercent", DefragmentationStats.PreventedByIntelliWritePercent);
                parameters.AddParameter("EliminatedByInstantDefrag", DefragmentationStats.EliminatedByInstantDefragmentation);
                parameters.AddParameter("EliminatedByInstantDefragPercent", DefragmentationStats.EliminatedByInstantDefragmentationPercent);
                parameters.AddParameter("EliminatedByDefragmentation", DefragmentationStats.EliminatedByDefragmentation);
                parameters.AddParameter("EliminatedByDefragmentationPercent", DefragmentationStats.EliminatedByDefragmentationPercent);
                parameters.AddParameter("TotalFragmentationHandled", DefragmentationStats.TotalFragmentationHandled);
                parameters.AddParameter("AvailableResourcesUsedHeader", AvailableResourcesUsedText);
                parameters.AddParameter("AvailableResources_Description", AvailableResources_DescriptionText);
                parameters.AddParameter("AvailableResourcesUsedByZalvodor", AvailableResourcesUsedByZalvodorText);
                return parameters;
            }
        }

        public override List<ReportDataSource> ReportDataSources
        {
            get
            {
                var datasources = new List<ReportDataSource>();
                // The report gets a single data source: the Charts table holding the chart image.
                AddChartsDataSource(datasources);
                return datasources;
            }
        }

        private void AddChartsDataSource(List<ReportDataSource> dataSources)
        {
            // A separate chart control is built only for printing, so the on-screen chart is
            // untouched; it is given the computed title before rendering.
            var chartControl = new ResourcesUsedChartControl();
            chartControl.UsedForPrinting = true;
            chartControl.ProvideTitleData(AvailableResourcesUsedChartTitleText);
            // The control is rendered with ResourceUsageStats into a byte array, which becomes the
            // only row of the Charts table.
            byte[] byteArr = PrintHelper.GenerateBitmapForReport(chartControl,
                                                                 ResourceUsageStats, this);
            var chartsTable = new ActivityMonitorDataSet.ChartsDataTable();
            chartsTable.AddChartsRow(byteArr);
            dataSources.AddDataSource("Charts", chartsTable);
        }

        public string GetBackgroundImg
        {
            get
            {
                    return ProductInfoHelper.IsZalvodor
                    ? "../Images/Background_company_image.png"
                    : "../Images/VlocityIcon.png";
            }
        }

        /// <summary>
        /// The memory section is shown only when IsZalvodor is false, the same condition under
        /// which the report includes the memory parameters.
        /// </summary>
        public bool IsIntelliMemoryVisible
        {
            get { return !ProductInfoHelper.IsZalvodor; }
        }
    }
}
