/*
 * Checks the telemetry report screen with no running engine. Each test feeds an XML telemetry
 * answer through RpcCommMgr.CallBack to a freshly made TelemetryReportViewModel. It then reads
 * back the screen's report parameters, the rows its private table methods build, and a rendered
 * report file. The constructor points MRPC_LOG at a file for this instance and installs a
 * container built from SettingsManager and ProductData. Dispose waits for the pending requests,
 * then undoes both and strips this test's handlers from static events. ScreenWithAnswer makes the
 * screen before sending the answer, so the screen already exists when the answer is raised.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;
using DkUserCtrl;
using Microsoft.Reporting.WinForms;
using Xunit;
using Zalvodor.Core;
using Zalvodor.Framework;
using Zalvodor.Reports;
using Zalvodor.Utils;
using Zalvodor.ViewModels;

namespace Zalvodor.Tests
{
    /// <summary>
    /// The system monitoring report (TelemetryReportViewModel) computed from the engine's telemetry answer, and saved.
    /// What Mono cannot run: SystemReportViewModel keeps its timeframes in a CollectionView (PresentationFramework);
    /// the chart images of every report come from PrintHelper (WPF rendering), so the telemetry screen's table
    /// sources are taken from its own Add...Source methods and its chart row is left empty; ReportViewerWindow is a
    /// Window, so saving is done as its SaveReport does it: a LocalReport over Zalvodor.Reports.{ReportName}.rdlc
    /// (embedded in this assembly too, from the same files), the screen's sources and parameters, written to a file.
    /// Container.InitializeWithMef cannot run under Mono (it scans Zalvodor.exe's WPF types and makes the WPF
    /// WindowManager), so each test composes the parts the screen asks for. Afterwards it waits for the two requests
    /// ProductData's ActivationData sends on worker tasks to reach the engine (logged to this test's own MRPC_LOG, not
    /// a later test's), and takes the UI parts it made off the managers' static events, so they do not react to later
    /// tests' engine answers.
    /// </summary>
    [Collection("Engine")]
    public class ReportTests : IDisposable
    {
        // The engine's telemetry answer (TelemetryManager's ID_TELEMETRY_DATA).
        private const uint ID_TELEMETRY_DATA = 0x2271;

        /// <summary>
        /// Private instance methods of the screen, each appending table sources to the list passed
        /// in; TableSources calls them in this array's order, so the resulting list follows it.
        /// Each string must match the declared method name exactly, or GetMethod returns null and
        /// the Invoke call throws.
        /// </summary>
        private static readonly string[] TableSourceMethods =
        {
            "AddProcessesWithHighestAverageCPUUtilizationSource", "AddProcessesWithHighestCumulativeIOUtilizationDataTable",
            "AddCumululativeSplitIoStatsSource", "AddFileTypeIoUtilizationSource", "AddFileTypeSplitIoUtilizationSource"
        };

        /// <summary>
        /// Reads the program assembly's resources by base name, so expected messages are built from
        /// the same format text the screen uses; GetString looks them up for the current UI
        /// culture.
        /// </summary>
        private static readonly ResourceManager Texts = new ResourceManager("Zalvodor.Properties.Resources", typeof(ProductInfoHelper).Assembly);

        /// <summary>
        /// Two excessive-CPU processes and one row per table; with ExcessiveCPUUsage false the
        /// findings are expected to list both processes, and IODataUnavailable true should turn
        /// IsIoDataAvailable into False.
        /// </summary>
        private const string TelemetryAnswer =
            "<TelemetryData><DataStatus>0</DataStatus><ExcessiveCPUUsage>false</ExcessiveCPUUsage><IODataUnavailable>true</IODataUnavailable>" +
            "<ExcessiveCPUProcess><Name>backup.exe</Name><PeakPercentage>97.5</PeakPercentage></ExcessiveCPUProcess>" +
            "<ExcessiveCPUProcess><Name>indexer.exe</Name><PeakPercentage>88</PeakPercentage></ExcessiveCPUProcess>" +
            "<ProcessCPU><Name>sqlservr.exe</Name><Description>SQL Server</Description><Percentage>42.5</Percentage></ProcessCPU>" +
            "<ProcessIO><Name>store.exe</Name><Description>Mail store</Description><CumulativeIOs>1234567</CumulativeIOs></ProcessIO>" +
            "<ProcessSplitIO><Name>vmms.exe</Name><Description>Hyper-V</Description><SplitIOs>4321</SplitIOs></ProcessSplitIO>" +
            "<FileTypeIO><Name>.mdf</Name><Description>Database</Description><CumulativeIOs>765</CumulativeIOs></FileTypeIO>" +
            "<FileTypeSplitIO><Name>.vhdx</Name><Description>Virtual disk</Description><SplitIOs>12</SplitIOs></FileTypeSplitIO>" +
            "</TelemetryData>";

        /// <summary>
        /// The static field behind Container, reached by reflection so each test can install its
        /// own composition container and clear it again in Dispose.
        /// </summary>
        private static readonly FieldInfo ContainerField = typeof(Container).GetField("_container", BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>
        /// A new file per test, since xUnit makes a new instance for every test, so one test's
        /// logged engine calls are never read by another.
        /// </summary>
        private readonly string _mrpcLog = Path.Combine(Path.GetTempPath(), "ReportTests-" + Guid.NewGuid().ToString("N") + ".log");

        public ReportTests()
        {
            // Set before any part is composed, so requests sent while the screen and ProductData
            // are made are logged to this test's file.
            Environment.SetEnvironmentVariable("MRPC_LOG", _mrpcLog);
            ContainerField.SetValue(null, new CompositionContainer(new TypeCatalog(typeof(SettingsManager), typeof(ProductData))));
        }

        public void Dispose()
        {
            // Polls up to 100 times at 50 ms, about five seconds, until the log has at least two
            // lines; if they never arrive the loop simply ends and cleanup continues.
            for (int i = 0; i < 100 && (!File.Exists(_mrpcLog) || File.ReadAllLines(_mrpcLog).Length < 2); i++)
                System.Threading.Thread.Sleep(50);
            // The variable is cleared before the file is deleted, so the path no longer points at
            // a file about to disappear.
            Environment.SetEnvironmentVariable("MRPC_LOG", null);
            File.Delete(_mrpcLog);
            // Dropping the container leaves the next test to install its own instead of reusing
            // these parts.
            ContainerField.SetValue(null, null);
            Type[] types;
            try
            {
                // GetTypes throws when some types fail to load; the catch keeps those that loaded,
                // so handler cleanup still covers every loadable type.
                types = typeof(TelemetryManager).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            // Open generic types are skipped because their static fields cannot be read without
            // type arguments; RpcCommMgr is scanned explicitly alongside the DkUserCtrl types.
            foreach (Type type in types.Where(t => t.Namespace == "DkUserCtrl" && !t.ContainsGenericParameters).Concat(new[] { typeof(RpcCommMgr) }))
            {
                // Only static fields sharing a name with a static event are touched, which is
                // where a field-like event keeps its delegate.
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => type.GetEvent(f.Name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic) != null))
                {
                    // An event with no subscribers holds null and is left as it is.
                    var handlers = (Delegate)field.GetValue(null);
                    if (handlers == null)
                        continue;
                    // Rebuilds the invocation list, keeping static handlers and those whose target
                    // is outside SettingsManager's namespace, so only the parts this test made are
                    // detached.
                    Delegate kept = null;
                    foreach (Delegate handler in handlers.GetInvocationList())
                        if (handler.Target == null || handler.Target.GetType().Namespace != typeof(SettingsManager).Namespace)
                            kept = Delegate.Combine(kept, handler);
                    // Written back directly; if every handler was dropped, kept is still null, the
                    // same as an event with no subscribers.
                    field.SetValue(null, kept);
                }
            }
        }

        private static TelemetryReportViewModel ScreenWithAnswer(string answer)
        {
            var screen = new TelemetryReportViewModel();
            RpcCommMgr.CallBack("", ID_TELEMETRY_DATA, answer);
            return screen;
        }

        /// <summary>
        /// Runs each private table method on one shared list, giving the sources in
        /// TableSourceMethods order; a missing method makes Invoke throw.
        /// </summary>
        private static List<ReportDataSource> TableSources(TelemetryReportViewModel screen)
        {
            var sources = new List<ReportDataSource>();
            foreach (string method in TableSourceMethods)
                typeof(TelemetryReportViewModel).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, new object[] { sources });
            return sources;
        }

        /// <summary>
        /// Joins each row's cells with '|', e.g. "store.exe|1,234,567|Mail store" under a culture
        /// using commas, so whole rows compare as strings; Value must be a DataTable or the cast
        /// throws.
        /// </summary>
        private static string[] Rows(ReportDataSource source)
        {
            var table = (System.Data.DataTable)source.Value;
            return table.Rows.Cast<System.Data.DataRow>().Select(r => string.Join("|", r.ItemArray)).ToArray();
        }

        [Fact]
        public void Telemetry_report_parameters_and_tables_come_from_the_engines_answer()
        {
            var screen = ScreenWithAnswer(TelemetryAnswer);

            // Single() fails if any parameter carries more or fewer than one value.
            var parameters = screen.ReportParameters.ToDictionary(p => p.Name, p => p.Values.Cast<string>().Single());
            Assert.Equal("TelemetryReport", screen.ReportName);
            Assert.Equal("Zalvodor", parameters["Product"]);
            // Expected text uses the same resource format and arguments, so the check follows the
            // resource wording; the 88 from the XML is formatted as the double 88.0.
            Assert.Equal(string.Format(Texts.GetString("TelemetryReportViewModel_Unexpected_CPU"), "backup.exe", 97.5) + Environment.NewLine +
                         string.Format(Texts.GetString("TelemetryReportViewModel_Unexpected_CPU"), "indexer.exe", 88.0), parameters["CPUFindings"]);
            // IsIoDataAvailable is the opposite of IODataUnavailable in the answer; the answer has
            // no volume element and IsVolumeDataAvailable is also False.
            Assert.Equal("False", parameters["IsIoDataAvailable"]);
            Assert.Equal("False", parameters["IsVolumeDataAvailable"]);

            var sources = TableSources(screen).ToDictionary(s => s.Name, Rows);
            // Expected measurements are formatted with the current culture, so the test holds
            // under any culture; cumulative IO counts get group separators while the two file-type
            // counts stay unformatted.
            Assert.Equal(new[] { "sqlservr.exe|" + string.Format("{0}%", 42.5) + "|SQL Server" }, sources["ProcessesWithHighestAverageCPUUtilization"]);
            Assert.Equal(new[] { "store.exe|" + 1234567.ToString("n0") + "|Mail store" }, sources["ProcessesWithHighestCumulativeIOUtilization"]);
            Assert.Equal(new[] { "vmms.exe|" + 4321.ToString("n0") + "|Hyper-V" }, sources["SplitIO"]);
            Assert.Equal(new[] { ".mdf|765|Database" }, sources["FileTypeIOUtilization"]);
            Assert.Equal(new[] { ".vhdx|12|Virtual disk" }, sources["FileTypeSplitIO"]);
        }

        [Theory]
        [InlineData("<ExcessiveCPUUsage>true</ExcessiveCPUUsage><ExcessiveCPUProcess><Name>a.exe</Name><PeakPercentage>99</PeakPercentage></ExcessiveCPUProcess>",
                    "TelemetryReportViewModel_Excessive_CPU_utilization_detected")]
        [InlineData("<ExcessiveCPUUsage>false</ExcessiveCPUUsage>", "TelemetryReportViewModel_No_CPU_issues")]
        public void Telemetry_cpu_findings_without_unexpected_processes_are_one_message(string answer, string message)
        {
            var screen = ScreenWithAnswer("<TelemetryData><DataStatus>0</DataStatus>" + answer + "</TelemetryData>");

            // With ExcessiveCPUUsage true, the findings are the single detected-utilization
            // message even though the answer lists a process.
            Assert.Equal(Texts.GetString(message), screen.ReportParameters.Single(p => p.Name == "CPUFindings").Values[0]);
        }

        [Fact]
        public void Saving_the_telemetry_report_writes_its_parameters_and_rows()
        {
            var screen = ScreenWithAnswer(TelemetryAnswer);
            var sources = TableSources(screen);
            sources.AddDataSource("Charts", new TelemetryReportDataSet.ChartsDataTable());
            string fileName = Path.Combine(Path.GetTempPath(), "ReportTests-" + Guid.NewGuid().ToString("N") + ".pdf");

            // ReportViewerWindow.SaveReport(ReportName, ReportDataSources, ReportParameters, fileName)
            var report = new LocalReport();
            // The name must match an embedded .rdlc exactly, including the Zalvodor.Reports
            // prefix, or rendering fails.
            report.ReportEmbeddedResource = string.Format("Zalvodor.Reports.{0}.rdlc", screen.ReportName);
            foreach (ReportDataSource source in sources)
                report.DataSources.Add(source);
            report.SetParameters(screen.ReportParameters);
            try
            {
                File.WriteAllBytes(fileName, report.Render("PDF"));

                string saved = File.ReadAllText(fileName, Encoding.UTF8);
                Assert.Contains("Report: TelemetryReport", saved);
                Assert.Contains("IsIoDataAvailable = False", saved);
                Assert.Contains("CPUFindings = " + string.Format(Texts.GetString("TelemetryReportViewModel_Unexpected_CPU"), "backup.exe", 97.5), saved);
                Assert.Contains("ProcessName = sqlservr.exe; MeasurementText = " + string.Format("{0}%", 42.5) + "; Description = SQL Server", saved);
                Assert.Contains("ProcessName = .vhdx; MeasurementText = 12; Description = Virtual disk", saved);
            }
            finally
            {
                // Deleted in finally, so a failing assertion still leaves no temporary file
                // behind.
                File.Delete(fileName);
            }
        }
    }
}
