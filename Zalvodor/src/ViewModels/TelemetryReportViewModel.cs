/*
 * Turns the telemetry manager's collected data into chart series, per-process tables and a CPU
 * findings text for a report screen, and feeds the same data into a printable report. The
 * constructor subscribes to the manager's update event and to the settings manager's volume
 * change. Activate and Refresh only ask the API for fresh data, and the answer arrives later
 * through that update callback. The callback rebuilds every list under the manager's data lock.
 * Then, only if the screen is active, it raises TelemetryUpdate and notifies all properties. The
 * report members read the same lists, and the expander flags read and write application settings
 * directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using Zalvodor.Charts;
using Zalvodor.Contracts;
using Zalvodor.Core;
using Zalvodor.Framework;
using Zalvodor.Properties;
using Zalvodor.Reports;
using Zalvodor.UserControls;
using Zalvodor.Utils;
using Microsoft.Reporting.WinForms;
using DkUserCtrl;

namespace Zalvodor.ViewModels
{
	/// <summary>
	/// With the Shared creation policy, the container hands out one instance to every importer of
	/// ITelemetryReport, so the subscriptions made in the constructor happen once per container.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export(typeof(ITelemetryReport))]
	public class TelemetryReportViewModel : DkScreen, ITelemetryReport
	{
		
		/// <summary>
		/// One row of a process or file-type table. Measurement keeps the raw number.
		/// MeasurementText is the display form, and it is what the report tables receive.
		/// </summary>
		public class ProcessStat
		{
			public string ProcessName { get; set; }
			public double Measurement { get; set; }
			public string MeasurementText { get; set; }
			public string Description { get; set; }
		}

        public TelemetryReportViewModel()
        {
            _settings = Properties.Settings.Default;
            // The cast to the concrete SettingsManager throws InvalidCastException if the
            // container returns some other ISettingsManager implementation.
            _settingsManager = (SettingsManager)Container.Get<ISettingsManager>();
            
            _telemetryManager = TelemetryManager.GetInstance();

            // The event is reached through the type name, so this subscribes to a static event
            // rather than to the _telemetryManager instance. The lambda ignores sender and args
            // and queues the reload on the UI thread.
            UpdateEventHandler callback = (sender, args) => Execute.OnUIThread(TelemetryManagerOnUpdatedTelemetryData);
            TelemetryManager.OnUpdatedTelemetryData += callback;

            // A volume change does not reload directly: it calls Refresh, which requests new data,
            // and the lists change only when the update event comes back.
            _settingsManager.VolumeChange += Refresh;
        }
        
        /// <summary>
        /// Raised on the UI thread after each reload, but only while the screen is active.
        /// </summary>
        public event Action TelemetryUpdate;

        public override void Activate()
        {
            Refresh();
        }

        /// <summary>
        /// Returns as soon as the request is made. The results reach this class later through
        /// TelemetryManagerOnUpdatedTelemetryData, not through this call.
        /// </summary>
        public override void Refresh()
        {
            ApiHelper.TelemetryManager_RequestData();
        }

        /// <summary>
        /// The series objects are created once, then cleared and refilled in place, so anything
        /// holding CPUStats or IoStats keeps the same instance across reloads.
        /// </summary>
        DataSeries _cpuStats = new DataSeries();
        public DataSeries CPUStats { get { return _cpuStats; } }

        DataSeries _ioStats = new DataSeries();
        public DataSeries IoStats { get { return _ioStats;} }

        /// <summary>
        /// These lists are also refilled in place rather than replaced, so bound views see new
        /// contents only after NotifyAllPropertiesChange runs.
        /// </summary>
        List<ProcessStat> _highAverageCPUStats = new List<ProcessStat>();
        List<ProcessStat> _highCumulativeIoProcesStats = new List<ProcessStat>();
        List<ProcessStat> _cumululativeSplitIoStats = new List<ProcessStat>();
        List<ProcessStat> _fileTypeIoUtilization = new List<ProcessStat>();
        List<ProcessStat> _fileTypeSplitIoUtilization = new List<ProcessStat>();

        /// <summary>
        /// All seven loads run inside one lock on the manager's TelemetryDataLock, so the charts
        /// and tables are built from the same snapshot of the manager's lists and are not read
        /// while another holder of that lock changes them.
        /// </summary>
        private void TelemetryManagerOnUpdatedTelemetryData()
        {
            LogHelper.Log(LogLevel.Debug,"<-- API Callback: TelemetryManager.OnUpdatedTelemetryData");
            
            LogHelper.Log("Before: TelemetryReportViewModel.LoadData(): TelemetryManager.TelemetryDataLock");
            lock (_telemetryManager.TelemetryDataLock)
            {
                LogHelper.Log("In:     TelemetryReportViewModel.LoadData(): TelemetryManager.TelemetryDataLock");

                LoadCPUStats();
                LoadIoStats();
                LoadHighAverageCPUStats();
                LoadHighCumulativeIoProcesStats();
                LoadCumululativeSplitIoStats();
                LoadFileTypeIoUtilization();
                LoadFileTypeSplitIoUtilization();
            }
            LogHelper.Log("After:  TelemetryReportViewModel.LoadData(): TelemetryManager.TelemetryDataLock");
            
            // When the screen is inactive, the lists are still updated, so a later activation or
            // report uses the new data; only the UI notifications are skipped.
            if (IsActive == false) return;

            Execute.OnUIThread(TelemetryUpdate);
            
            NotifyAllPropertiesChange();
        }

        /// <summary>
        /// Recomputed on every read, under the same data lock. With ExcessiveCPUUsage set, the
        /// result is a single fixed message. With the flag clear and a null or empty process list,
        /// it is the no-issues message. Otherwise each listed process becomes one formatted line,
        /// so two entries produce two lines joined by Environment.NewLine.
        /// </summary>
        public string CPUFindings 
        {
            get
            {
                string readText;
                LogHelper.Log("Before: TelemetryReportViewModel.CPUFindings(): TelemetryManager.TelemetryDataLock");
                lock (_telemetryManager.TelemetryDataLock)
                {
                    LogHelper.Log("In:     TelemetryReportViewModel.CPUFindings(): TelemetryManager.TelemetryDataLock");
                    if (_telemetryManager.ExcessiveCPUUsage)
                    {
                        readText = Resources.TelemetryReportViewModel_Excessive_CPU_utilization_detected;
                    } 
                    else if (!_telemetryManager.ExcessiveCPUUsage && ((_telemetryManager.ExcessiveCpuUsageProcessList == null)
                                || (_telemetryManager.ExcessiveCpuUsageProcessList.Count == 0)))
                    {
                        readText = Resources.TelemetryReportViewModel_No_CPU_issues;
                    }
                    else
                    {
                        var list = new List<string>();
                        foreach (TrCPU_Usage trCpuUsage in _telemetryManager.ExcessiveCpuUsageProcessList)
                        {
                            // Each line is built from the resource format with the process name
                            // and its peak percentage.
                            list.Add(string.Format(Resources.TelemetryReportViewModel_Unexpected_CPU, trCpuUsage.Name,
                                                    trCpuUsage.PeakPercentage));
                            
                        }
                        readText = String.Join(Environment.NewLine, list);
                    }
                }
                LogHelper.Log("After:  TelemetryReportViewModel.CPUFindings(): TelemetryManager.TelemetryDataLock");

                return readText;
            }
        }

        /// <summary>
        /// Adds one chart point per CPU entry. The hour label uses the invariant culture, so hour
        /// 14 is labelled "14" under every locale.
        /// </summary>
        private void LoadCPUStats()
        {
            _cpuStats.Clear();
            foreach (CPU_Usage stat in _telemetryManager.cpu_UsageList)
            {
                _cpuStats.Add(new DataPoint(stat.Hour.ToString(CultureInfo.InvariantCulture), stat.Percentage));
            }
        }

        /// <summary>
        /// Mirrors LoadCPUStats for I/O, using the total I/O count of each hour as the value.
        /// </summary>
        private void LoadIoStats()
        {
            _ioStats.Clear();
            foreach (IO_Activity stat in _telemetryManager.io_activityList)
            {
                _ioStats.Add(new DataPoint(stat.Hour.ToString(CultureInfo.InvariantCulture), stat.TotalNumberOfIOs));
            }

        }

        public List<ProcessStat> HighAverageCPUStats { get { return _highAverageCPUStats; } }

        private void LoadHighAverageCPUStats()
        {
            _highAverageCPUStats.Clear();
            foreach (var stat in _telemetryManager.pwhru_cpu_UsageList)
            {
                // string.Format without a culture formats the percentage with the current culture,
                // so a value of 12.5 becomes "12.5%" or "12,5%" depending on the locale.
                _highAverageCPUStats.Add(new ProcessStat { Description = stat.Description, Measurement = stat.Percentage, MeasurementText = string.Format("{0}%", stat.Percentage), ProcessName = stat.Name });
            }
        }


        public List<ProcessStat> HighCumulativeIoProcesStats { get { return _highCumulativeIoProcesStats; } }

        private void LoadHighCumulativeIoProcesStats()
        {
            _highCumulativeIoProcesStats.Clear();
            foreach (var stat in _telemetryManager.pwhru_io_UsageList)
            {
                // The "n0" format adds group separators and drops decimals, so 1234567 shows as
                // "1,234,567" under an English culture. The raw count is also kept in Measurement.
                _highCumulativeIoProcesStats.Add(new ProcessStat { Description = stat.Description, Measurement = stat.CumulativeIOs, MeasurementText = stat.CumulativeIOs.ToString("n0"), ProcessName = stat.Name });
            }
        }

        public List<ProcessStat> CumululativeSplitIoStats { get { return _cumululativeSplitIoStats; } }

        /// <summary>
        /// Same pattern as the cumulative I/O table, but it uses the split I/O count of each
        /// process.
        /// </summary>
        private void LoadCumululativeSplitIoStats()
        {
            _cumululativeSplitIoStats.Clear();
            foreach (var stat in _telemetryManager.pwhru_splitIo_UsageList)
            {
                _cumululativeSplitIoStats.Add(new ProcessStat { Description = stat.Description, Measurement = stat.SplitIOs, MeasurementText = stat.SplitIOs.ToString("n0"), ProcessName = stat.Name });
            }
        }

        public List<ProcessStat> FileTypeIoUtilization { get { return _fileTypeIoUtilization; } }

        /// <summary>
        /// Builds file-type rows. The type's name goes into ProcessName, so ProcessStat is reused
        /// for non-process rows.
        /// </summary>
        private void LoadFileTypeIoUtilization()
        {
            _fileTypeIoUtilization.Clear();
            foreach (var stat in _telemetryManager.ftwhr_io_UsageList)
            {
                _fileTypeIoUtilization.Add(new ProcessStat { Description = stat.Description, Measurement = stat.CumulativeIOs, MeasurementText = stat.CumulativeIOs.ToString("n0"), ProcessName = stat.Name });
            }
        }

        public List<ProcessStat> FileTypeSplitIoUtilization { get { return _fileTypeSplitIoUtilization; } }

        private void LoadFileTypeSplitIoUtilization()
        {
            _fileTypeSplitIoUtilization.Clear();
            foreach (var stat in _telemetryManager.ftwhr_splitIo_UsageList)
            {
                _fileTypeSplitIoUtilization.Add(new ProcessStat { Description = stat.Description, Measurement = stat.SplitIOs, MeasurementText = stat.SplitIOs.ToString("n0"), ProcessName = stat.Name });
            }
        }

        public bool ShowTelemetryOption { get { return true;} }

        public bool SendTelemetryDataToDk
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        private readonly SettingsManager _settingsManager;
        private readonly Properties.Settings _settings;
        private readonly TelemetryManager _telemetryManager;

        /// <summary>
        /// Each expander flag reads and writes the shared Settings.Default instance directly, so
        /// its value is shared with every other user of those settings.
        /// </summary>
        public bool IsCPUExpanded
        {
            get { return _settings.TelemetryReport_IsCPUExpanded; }
            set { _settings.TelemetryReport_IsCPUExpanded = value; }
        }

        public bool IsIOExpanded
        {
            get { return _settings.TelemetryReport_IsIOExpanded; }
            set { _settings.TelemetryReport_IsIOExpanded = value; }
        }

        public bool FileTypesExpanded
        {
            get { return _settings.TelemetryReport_FileTypesExpanded; }
            set { _settings.TelemetryReport_FileTypesExpanded = value; }
        }

        public bool FileTypesIOExpanded
        {
            get { return _settings.TelemetryReport_FileTypesIOExpanded; }
            set { _settings.TelemetryReport_FileTypesIOExpanded = value; }
        }

        public bool FileTypesSplitIOExpanded
        {
            get { return _settings.TelemetryReport_FileTypesSplitIOExpanded; }
            set { _settings.TelemetryReport_FileTypesSplitIOExpanded = value; }
        }

        public bool HighestAverageCPUExpanded
        {
            get { return _settings.TelemetryReport_HighestAverageCPUExpanded; }
            set { _settings.TelemetryReport_HighestAverageCPUExpanded = value; }
        }

        public bool ProcessesWithHighestResourceUtilizationExpanded
        {
            get { return _settings.TelemetryReport_ProcessesWithHighestResourceUtilizationExpanded; }
            set { _settings.TelemetryReport_ProcessesWithHighestResourceUtilizationExpanded = value; }
        }
        
        public bool HighestCumulativeIOExpanded
        {
            get { return _settings.TelemetryReport_HighestCumulativeIOExpanded; }
            set
            {
                _settings.TelemetryReport_HighestCumulativeIOExpanded = value;                
            }
        }

        public bool SplitIOExpanded
        {
            get { return _settings.TelemetryReport_SplitIOExpanded; }
            set { _settings.TelemetryReport_SplitIOExpanded = value; }
        }

        public bool IsFindingsAndRecommendationsExpanded
        {
            get { return _settings.TelemetryReport_IsFindingsAndRecommendationsExpanded; }
            set { _settings.TelemetryReport_IsFindingsAndRecommendationsExpanded = value; }
        }

        public bool IsVolumeFindingsExpanded
        {
            get { return _settings.TelemetryReport_IsVolumeFindingsExpanded; }
            set { _settings.TelemetryReport_IsVolumeFindingsExpanded = value; }
        }

        public bool IsCPUFindingsExpanded
        {
            get { return _settings.TelemetryReport_IsCPUFindingsExpanded; }
            set { _settings.TelemetryReport_IsCPUFindingsExpanded = value; }
        }

        public bool IsVolumeDataAvailable { get { return false;} }
        
        /// <summary>
        /// The inverse of the manager's IODataUnavailable flag, read without taking the data lock.
        /// </summary>
        public bool IsIoDataAvailable { get { return !_telemetryManager.IODataUnavailable; } }
        
        public string NoDataAvailableMessage { get { return Resources.TelemetryReport_NoDataAvailableGeneral; } }

        /// <summary>
        /// Only a status of exactly 0 counts as available; any other status value makes this false.
        /// </summary>
        public bool IsTelemetryDataAvailable { get { return _telemetryManager.telemetryDataStatus == 0; } }
        
        #region Reporting

        public override string HelpTopic
        {
            get { return "System_Monitoring_Report.htm"; }
        }

        public override string ReportName
        {
            get { return "TelemetryReport"; }
        }

        /// <summary>
        /// Inserts the product name into the localized file-name format.
        /// </summary>
        public override string ReportSaveName
        {
            get { return string.Format(Resources.Reports_SystemMonitoringReport_FileName, ProductInfoHelper.Product); }
        }

        /// <summary>
        /// Built fresh on each read. Reading CPUFindings here takes the data lock again. The
        /// booleans are passed as text, and bool formatting gives "True" or "False" under any
        /// culture.
        /// </summary>
        public override List<ReportParameter> ReportParameters
        {
            get
            {
                var reportParameters = new List<ReportParameter>();
                reportParameters.AddParameter("Product", ProductInfoHelper.Product);
                reportParameters.AddParameter("ReportTitle", Resources.TelemetryReport_PageTitle + Resources.Common_Previous7Days );
                reportParameters.AddParameter("CPUFindings", CPUFindings);
                reportParameters.AddParameter("IsIoDataAvailable", IsIoDataAvailable.ToString(CultureInfo.InvariantCulture));
                reportParameters.AddParameter("IsVolumeDataAvailable", IsVolumeDataAvailable.ToString(CultureInfo.InvariantCulture));

               return reportParameters;
            }
        }

        /// <summary>
        /// ReportDataSource entries are matched to the report's datasets by name, so the string
        /// names used in the helpers below must stay in step with the report definition.
        /// </summary>
        public override List<ReportDataSource> ReportDataSources
        {
            get
            {
                var dataSources = new List<ReportDataSource>();

                AddProcessesWithHighestAverageCPUUtilizationSource(dataSources);
                AddProcessesWithHighestCumulativeIOUtilizationDataTable(dataSources);

                AddCumululativeSplitIoStatsSource(dataSources);
                AddFileTypeIoUtilizationSource(dataSources);
                AddFileTypeSplitIoUtilizationSource(dataSources);
                
                AddChartsDataSource(dataSources);

                return dataSources;
            }
        }

        /// <summary>
        /// Creates new chart controls for each report and has PrintHelper render the current CPU
        /// and I/O series to byte arrays. Both images go into a single row of the Charts table.
        /// </summary>
        private void AddChartsDataSource(List<ReportDataSource> dataSources)
        {
            var cpuUsageBarChartControl = new CpuUsageBarChartControl();
            var ioActivityBarChartControl = new IoActivityBarChartControl();

            var cpuByteArray = PrintHelper.GenerateBitmapForReport(cpuUsageBarChartControl, CPUStats, this);
            var ioByteArray = PrintHelper.GenerateBitmapForReport(ioActivityBarChartControl, IoStats, this);

            var chartsDataTable = new TelemetryReportDataSet.ChartsDataTable();
            chartsDataTable.AddChartsRow(cpuByteArray, ioByteArray);
            dataSources.AddDataSource("Charts", chartsDataTable);
        }

        private void AddFileTypeSplitIoUtilizationSource(List<ReportDataSource> dataSources)
        {
            var dataTable = new TelemetryReportDataSet.FileTypeSplitIODataTable();
            // The lists are read without the telemetry lock, so the table reflects whatever the
            // last reload left in them.
            if (FileTypeSplitIoUtilization != null)
                foreach (var item in FileTypeSplitIoUtilization)
                {
                    dataTable.AddFileTypeSplitIORow(item.ProcessName, item.MeasurementText, item.Description);
                }
            dataSources.AddDataSource("FileTypeSplitIO", dataTable);
        }

        private void AddFileTypeIoUtilizationSource(List<ReportDataSource> dataSources)
        {
            var dataTable = new TelemetryReportDataSet.FileTypeIOUtilizationDataTable();
            if (FileTypeIoUtilization != null)
                foreach (var item in FileTypeIoUtilization)
                {
                    dataTable.AddFileTypeIOUtilizationRow(item.ProcessName, item.MeasurementText, item.Description);
                }
            dataSources.AddDataSource("FileTypeIOUtilization", dataTable);
        }

        private void AddCumululativeSplitIoStatsSource(List<ReportDataSource> dataSources)
        {
            var dataTable = new TelemetryReportDataSet.SplitIODataTable();
            if (CumululativeSplitIoStats != null)
                foreach (var item in CumululativeSplitIoStats)
                {
                    dataTable.AddSplitIORow(item.ProcessName, item.MeasurementText, item.Description);
                }
            dataSources.AddDataSource("SplitIO", dataTable);
        }

        private void AddProcessesWithHighestCumulativeIOUtilizationDataTable(List<ReportDataSource> dataSources)
        {
            // Copies name, display text and description from each entry, so the report shows the
            // formatted MeasurementText, never the raw Measurement.
            var dataTable = new TelemetryReportDataSet.ProcessesWithHighestCumulativeIOUtilizationDataTable();
            if (HighCumulativeIoProcesStats != null)
                foreach (var item in HighCumulativeIoProcesStats)
                {
                    dataTable.AddProcessesWithHighestCumulativeIOUtilizationRow(item.ProcessName, item.MeasurementText, item.Description);
                }
            dataSources.AddDataSource("ProcessesWithHighestCumulativeIOUtilization", dataTable);
        }

        private void AddProcessesWithHighestAverageCPUUtilizationSource(List<ReportDataSource> dataSources)
        {
            // This source is added first in ReportDataSources, but every source is looked up by
            // name, not by position.
            var dataTable = new TelemetryReportDataSet.ProcessesWithHighestAverageCPUUtilizationDataTable();
            if (HighAverageCPUStats != null)
                foreach (var item in HighAverageCPUStats)
                {
                    dataTable.AddProcessesWithHighestAverageCPUUtilizationRow(item.ProcessName, item.MeasurementText, item.Description);
                }
            dataSources.AddDataSource("ProcessesWithHighestAverageCPUUtilization", dataTable);
        }


        #endregion
    }
}
