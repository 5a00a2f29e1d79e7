/*
 * Checks the DkUserCtrl managers from both sides. A request method is called and the line written
 * to the MRPC_LOG file is compared with the expected engine call. An XML answer is then pushed
 * through RpcCommMgr.CallBack, and the manager's parsed fields, raised events and later save calls
 * are asserted. The managers come from GetInstance and keep their state between tests, so each
 * test sends its own answer before reading anything. EngineCalls reads and then deletes the log,
 * so each read sees only the calls made since the previous one. The Engine collection keeps these
 * tests from running in parallel with the report tests that share the same environment variable
 * and managers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using DkUserCtrl;
using Xunit;
using Zalvodor.Core;
using Zalvodor.Core.Interop;
using Zalvodor.ViewModels;

namespace Zalvodor.Tests
{
    /// <summary>
    /// Managers of settings, schedule, exclusions, proxy, telemetry, registry, product, activation and disk health:
    /// their requests reach the MRPC stand-in (logged to MRPC_LOG), their answers (XML given to RpcCommMgr.CallBack)
    /// land in the data the view models read.
    /// </summary>
    [Collection("Engine")]
    public class SettingsDataManagerTests : IDisposable
    {
        /// <summary>
        /// A braced GUID used as volume and disk key; the schedule test sends it lowercased and
        /// still finds its spans with this form, so those lookups are expected to ignore case.
        /// </summary>
        private const string Guid = "{0A0B0C0D-1111-2222-3333-444455556666}";
        /// <summary>
        /// System.Guid is spelled out because the constant above hides the type name inside this
        /// class.
        /// </summary>
        private readonly string _mrpcLog = Path.Combine(Path.GetTempPath(), "SettingsDataManagerTests-" + System.Guid.NewGuid().ToString("N") + ".log");

        public SettingsDataManagerTests()
        {
            // Each test instance logs to its own file, since xUnit makes a new instance per test.
            Environment.SetEnvironmentVariable("MRPC_LOG", _mrpcLog);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MRPC_LOG", null);
            // MRPC_RESULT is cleared too because the proxy theory sets it to make engine calls
            // return an error code.
            Environment.SetEnvironmentVariable("MRPC_RESULT", null);
            File.Delete(_mrpcLog);
        }

        private string[] EngineCalls()
        {
            // Tab-separated log lines become "name|arg|..."; the file is deleted after reading, so
            // the next read starts empty and holds only calls made since.
            var calls = File.Exists(_mrpcLog) ? File.ReadAllLines(_mrpcLog).Select(l => l.Replace('\t', '|')).ToArray() : new string[0];
            File.Delete(_mrpcLog);
            return calls;
        }

        /// <summary>
        /// Waits for the given number of engine calls that ApiHelper makes on worker tasks, and returns them sorted.
        /// </summary>
        private string[] WaitForCalls(int count)
        {
            // Polls up to 100 times at 50 ms; once enough lines exist it waits one more interval
            // for stragglers, then sorts ordinally because worker tasks finish in no fixed order.
            // On timeout it returns whatever arrived, unsorted, so the assertion fails showing the
            // partial list.
            for (int i = 0; i < 100; i++)
            {
                var lines = File.Exists(_mrpcLog) ? File.ReadAllLines(_mrpcLog) : new string[0];
                if (lines.Length >= count)
                {
                    System.Threading.Thread.Sleep(50);
                    return EngineCalls().OrderBy(l => l, StringComparer.Ordinal).ToArray();
                }
                System.Threading.Thread.Sleep(50);
            }
            return EngineCalls();
        }

        private static void Answer(uint cmdId, string xml)
        {
            RpcCommMgr.CallBack("localhost", cmdId, xml);
        }

        /// <summary>
        /// Func keeps each request lazy, so GetInstance and the request run inside the test, after
        /// the constructor has set MRPC_LOG.
        /// </summary>
        private static readonly Dictionary<string, Func<uint>> Requests = new Dictionary<string, Func<uint>>
        {
            { "Schedule", () => ScheduleManager.GetInstance().RequestScheduleData() },
            { "Config", () => ConfigManager.GetInstance().RequestData() },
            { "Proxy", () => ProxyDataManager.GetInstance().RequestData() },
            { "Telemetry", () => TelemetryManager.GetInstance().RequestData() },
            { "TelemetryConfig", () => TelemetryManager.GetInstance().RequestConfigData() },
            { "DirContent", () => FileExclusionManager.GetInstance().RequestDirContent("C:\\Données") },
            { "Exclusions", () => FileExclusionManager.GetInstance().RequestExclusionData() },
            { "Registry", () => RegistryManager.GetInstance().RequestRegistryData(1, "\\BootPerformance", "LastBootTime") },
            { "Product", () => ProductManager.GetInstance().RequestData() },
            { "ProductUrl", () => ProductManager.GetInstance().RequestFeedbackURL() },
            { "Activation", () => ActivationManager.GetInstance().RequestActivationData() },
            { "DiskHealth", () => DiskHealthManager.GetInstance().RequestDiskHealthData() },
            { "AlertHistory", () => DiskHealthManager.GetInstance().RequesAlertHistoryData(30, Guid, AlertLevel.Warning) },
        };

        /// <summary>
        /// Each case expects exactly one logged call, the command and its arguments joined by '|';
        /// the accented folder name checks that non-ASCII text reaches the log unchanged.
        /// </summary>
        [Theory]
        [InlineData("Schedule", "DKRpcSendServiceCommand|8737")]
        [InlineData("Config", "DKRpcSendServiceCommand|9476")]
        [InlineData("Proxy", "DKRpcSendServiceCommand|8769")]
        [InlineData("Telemetry", "DKRpcSendServiceCommand|8801")]
        [InlineData("TelemetryConfig", "DKRpcSendServiceCommand|9473")]
        [InlineData("DirContent", "DKRpcRequestDirContent|C:\\Données")]
        [InlineData("Exclusions", "DKRpcSendServiceCommand|8833")]
        [InlineData("Registry", "DKRpcRequestRegistryData|1|\\BootPerformance|LastBootTime")]
        [InlineData("Product", "DKRpcSendServiceCommand|8881")]
        [InlineData("ProductUrl", "DKRpcRequestRegistryData|0||FeedbackURL")]
        [InlineData("Activation", "DKRpcSendServiceCommand|9024")]
        [InlineData("DiskHealth", "DKRpcSendServiceCommand|8705")]
        [InlineData("AlertHistory", "DKRpcSendVolumeCommand|8709|<AlertHistoryRequest><NumDays>30</NumDays><DiskGuid>" + Guid + "</DiskGuid><Level>Warning</Level></AlertHistoryRequest>")]
        public void Request_ReachesEngineWithItsArguments(string request, string engineCall)
        {
            // Zero is the success result every request is expected to return here.
            Assert.Equal(0u, Requests[request]());
            Assert.Equal(new[] { engineCall }, EngineCalls());
        }

        [Fact]
        public void Schedule_ChangedExclusionsReachEngine_AndReadBackTheSame()
        {
            var manager = ScheduleManager.GetInstance();
            int updates = 0;
            UpdateEventHandler counter = (s, e) => updates++;
            // Counts update events so the assertion below can confirm that each of the three
            // schedule answers raises one, the empty one included.
            ScheduleManager.OnUpdatedScheduleData += counter;
            try
            {
                // One weekly trigger for the volume and disk 1 with a designated type;
                // IntelliMemoryEnabled 1 and FragMitigation 2 are read back at the end.
                Answer(8753, "<Schedule><IntelliMemoryEnabled>1</IntelliMemoryEnabled><FragMitigation>2</FragMitigation>"
                    + "<Disk><DiskId>1</DiskId><DetectedType>2</DetectedType><UserDesignatedType>1</UserDesignatedType></Disk>"
                    + "<Job><VolumeGuid>" + Guid.ToLower() + "</VolumeGuid><JobType>0</JobType><Triggers><Trigger><Name>UIGeneratedTrigger::2:2::2:4</Name>"
                    + "<Type>Weekly</Type><StartTime>01:00:00</StartTime><EndTime>02:29:59</EndTime><StartDay>Tue</StartDay><EndDay>Tue</EndDay></Trigger></Triggers></Job></Schedule>");

                var spans = manager.GetExclusionSpans(Guid, DkJobType.DKTYPE_IDLE);
                Assert.Equal(new[] { "Weekly, on Tue from 01:00:00 to 02:29:59" }, spans.Select(s => s.ToString()));
                Assert.Equal(DISK_TYPE.HDD, manager.GetDiskUserDesignatedType(1));

                // A one-time span is added so the saved schedule carries both a weekly and a
                // one-time trigger through the round trip.
                spans.Add(new ExclusionSpan { IsWeekly = false, SelectedDate = new DateTime(2026, 12, 24), StartTime = DateTime.Today.AddHours(22), EndTime = DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59) });
                // written under a culture whose time separator is not a colon
                var culture = Thread.CurrentThread.CurrentCulture;
                // A culture with '.' as time separator: if trigger times were written with
                // culture-sensitive formatting they would read like "22.00.00", and the spans read
                // back below would not match.
                var dotted = (CultureInfo)CultureInfo.InvariantCulture.Clone();
                dotted.DateTimeFormat.TimeSeparator = ".";
                Thread.CurrentThread.CurrentCulture = dotted;
                // The culture is restored in finally so a throwing ReplaceTriggers does not leave
                // later code on the dotted culture.
                try { manager.ReplaceTriggers(Guid, DkJobType.DKTYPE_IDLE, new XElement("Triggers", spans.Select(s => s.AddXmlTrigger()))); }
                finally { Thread.CurrentThread.CurrentCulture = culture; }
                manager.SetDiskUserDesignatedType(1, (int)DISK_TYPE.SSD);
                manager.SetIntelliWritEnabled(true);
                // Saving must log exactly one DkRpcSaveSchedule call carrying the whole schedule
                // XML.
                Assert.Equal(0u, manager.SaveSchedule());

                var call = EngineCalls().Single();
                Assert.StartsWith("DkRpcSaveSchedule|<Schedule>", call);
                // An empty schedule clears the spans, proving the checks below read the echoed XML
                // rather than state the manager kept.
                Answer(8753, "<Schedule />");
                Assert.Empty(manager.GetExclusionSpans(Guid, DkJobType.DKTYPE_IDLE));
                // The saved XML is fed back as the engine's answer; this round trip must reproduce
                // the spans, disk type and flags set above.
                Answer(8753, call.Substring("DkRpcSaveSchedule|".Length));

                // Three updates, one per answer: the first schedule, the empty one and the echoed
                // one.
                Assert.Equal(3, updates);
                Assert.Equal(spans.Select(s => s.ToString()), manager.GetExclusionSpans(Guid, DkJobType.DKTYPE_IDLE).Select(s => s.ToString()));
                Assert.Equal(DISK_TYPE.SSD, manager.GetDiskUserDesignatedType(1));
                Assert.Equal(DISK_TYPE.SSD, manager.GetDiskDetectedType(1));
                // Disk 7 was never sent, so its detected type reads as DISK_TYPE_INVALID instead
                // of throwing.
                Assert.Equal(DISK_TYPE.DISK_TYPE_INVALID, manager.GetDiskDetectedType(7));
                Assert.True(manager.IsIntelliWritEnabled());
                Assert.True(manager.IsIntelliMemoryEnabled());
                // Space reclamation was never set and reads false; FragMitigation 2 survives from
                // the first answer through the save and echo.
                Assert.False(manager.IsSpaceReclamationEnabled());
                Assert.Equal(2, manager.GetFragMitigation());
            }
            finally
            {
                // Removed in finally because the event is static and would otherwise keep counting
                // in later tests.
                ScheduleManager.OnUpdatedScheduleData -= counter;
            }
        }

        [Fact]
        public void Schedule_ErrorStatusKeepsTheSchedule_AndTriggerWithoutTimeIsRejected()
        {
            var manager = ScheduleManager.GetInstance();
            // A one-time trigger whose Date is in comma-separated form.
            Answer(8753, "<Schedule><Job><VolumeGuid>" + Guid + "</VolumeGuid><JobType>0</JobType><Triggers><Trigger><Type>OneTime</Type>"
                + "<StartTime>10:00:00</StartTime><EndTime>10:29:59</EndTime><Date>2026,12,24</Date></Trigger></Triggers></Job></Schedule>");
            // An answer carrying only a Status leaves the schedule parsed before it in place, as
            // the next line checks.
            Answer(8753, "<Schedule><Status>5</Status></Schedule>");
            Assert.Equal(new[] { "Once on Thu from 10:00:00 to 10:29:59" }, manager.GetExclusionSpans(Guid, DkJobType.DKTYPE_IDLE).Select(s => s.ToString()));

            // The same trigger without EndTime is accepted by the answer handler without error;
            // the failure only shows when spans are built from it.
            Answer(8753, "<Schedule><Job><VolumeGuid>" + Guid + "</VolumeGuid><JobType>0</JobType><Triggers><Trigger><Type>OneTime</Type>"
                + "<StartTime>10:00:00</StartTime><Date>2026,12,24</Date></Trigger></Triggers></Job></Schedule>");
            // Assert.Throws matches System.Exception exactly, so a derived exception type would
            // fail this check.
            Assert.Throws<Exception>(() => manager.GetExclusionSpans(Guid, DkJobType.DKTYPE_IDLE));
        }

        [Fact]
        public void Configuration_FromEngineIsSavedThroughSaveGeneralConfig()
        {
            var manager = ConfigManager.GetInstance();
            bool updated = false;
            UpdateEventHandler handler = (s, e) => updated = true;
            ConfigManager.OnUpdatedData += handler;
            try
            {
                // Elements missing from this answer keep the manager's own values, which show up
                // among the arguments of the save call below.
                Answer((uint)RPCCommandIDs.ID_RECEIVE_GEN_JOB_PROPERTY_DATA, "<Config><Status>0</Status><AutoCheckWeekly>1</AutoCheckWeekly><PromotionType>Individual</PromotionType>"
                    + "<DataFileSizeMB>40</DataFileSizeMB><VssOptionAuto>2</VssOptionAuto><EnableDirConsolidation>0</EnableDirConsolidation></Config>");
                Assert.True(updated);
                var config = manager.DKConfigData;
                Assert.Equal(PROMO_TYPE.Individual, config.PromotionType);
                Assert.Equal(40, config.DataFileSizeMB);

                config.NewVolEnableAutoDefrag = false;
                Assert.Equal(0u, manager.SaveData());

                // Fixes the order and text form of every argument: booleans as lowercase true or
                // false, numbers plain, with the answer's 2 and 40 among them.
                Assert.Equal(new[] { "DKRpcSaveGeneralConfig|true|false|0|false|false|false|false|false|false|false|false|false|0|2|false|false|false|40|0|0|0|0|0|0|0|false|true|false|true" }, EngineCalls());
            }
            finally
            {
                // Removed in finally since the static event outlives this test.
                ConfigManager.OnUpdatedData -= handler;
            }
        }

        /// <summary>
        /// With MRPC_RESULT unset, both the encryption and the save are logged; with 6, SendData
        /// returns 6 and no save call is logged.
        /// </summary>
        [Theory]
        [InlineData(null, new[] { "DKRpcEncryptPwd|pa$s", "DKRpcSaveProxyData|proxy.local|8080|jo|s$ap|true|true|false" })]
        [InlineData("6", new[] { "DKRpcEncryptPwd|pa$s" })]
        public void Proxy_ValuesReachSaveProxyData_WithEncryptedPassword(string engineResult, string[] engineCalls)
        {
            var manager = ProxyDataManager.GetInstance();
            // Boolean elements arrive both as 1/0 and as true; the old password is replaced before
            // sending, so encryption gets the new one.
            Answer(8785, "<Proxy><bUseProxy>1</bUseProxy><bByPassLocal>0</bByPassLocal><bRequireAuthentication>true</bRequireAuthentication>"
                + "<strAddress>proxy.local</strAddress><strPort>8080</strPort><strUserName>jo</strUserName><strPassword>old</strPassword></Proxy>");
            manager.proxySettings.strPassword = "pa$s";
            // Set after the answer, so only the calls SendData makes see the error result.
            Environment.SetEnvironmentVariable("MRPC_RESULT", engineResult);

            Assert.Equal(engineResult == null ? 0u : 6u, manager.SendData());
            // The password in the save call differs from the plain text given to DKRpcEncryptPwd,
            // so what is saved is the encryption's result.
            Assert.Equal(engineCalls, EngineCalls());
        }

        [Fact]
        public void Telemetry_ReportDataAndMonitoringSetting()
        {
            var manager = TelemetryManager.GetInstance();
            // No DataStatus element leaves the status at 0, and the absent ProcessCPU element
            // leaves its list empty.
            Answer(8817, "<Telemetry><ExcessiveCPUUsage>0</ExcessiveCPUUsage><ExcessiveCPUProcess><Name>a.exe</Name><PeakPercentage>93.5</PeakPercentage></ExcessiveCPUProcess>"
                + "<CPUUsage><Hour>3</Hour><Percentage>12.5</Percentage></CPUUsage><IOActivity><Hour>3</Hour><TotalNumberOfIOs>5000</TotalNumberOfIOs></IOActivity>"
                + "<ProcessIO><Name>b.exe</Name><Description>B</Description><CumulativeIOs>77</CumulativeIOs></ProcessIO><FileTypeSplitIO><Name>.db</Name><SplitIOs>9</SplitIOs></FileTypeSplitIO></Telemetry>");
            Assert.Equal(0, manager.telemetryDataStatus);
            Assert.Equal(93.5, manager.ExcessiveCpuUsageProcessList.Single().PeakPercentage);
            Assert.Equal(12.5, manager.cpu_UsageList.Single().Percentage);
            Assert.Equal(5000ul, manager.io_activityList.Single().TotalNumberOfIOs);
            Assert.Equal(77ul, manager.pwhru_io_UsageList.Single().CumulativeIOs);
            Assert.Equal(".db", manager.ftwhr_splitIo_UsageList.Single().Name);
            Assert.Empty(manager.pwhru_cpu_UsageList);

            // A second answer replaces all lists, so the first answer's CPU usage is gone;
            // IODataUnavailable given as 1 reads true.
            Answer(8817, "<Telemetry><DataStatus>3</DataStatus><IODataUnavailable>1</IODataUnavailable></Telemetry>");
            Assert.Equal(3, manager.telemetryDataStatus);
            Assert.True(manager.IODataUnavailable);
            Assert.Empty(manager.cpu_UsageList);

            Answer((uint)RPCCommandIDs.ID_RECEIVE_COLLECTION_DATA_PROPERTY, "<TelemetryConfig><MonLevel>1</MonLevel></TelemetryConfig>");
            Assert.Equal(1u, manager.configData.MonLevel);
            manager.configData.MonLevel = 2;
            // The edited MonLevel goes out as XML through the volume command call.
            manager.SaveConfigData();
            Assert.Equal(new[] { "DKRpcSendVolumeCommand|9474|<TelemetryConfig><MonLevel>2</MonLevel></TelemetryConfig>" }, EngineCalls());
        }

        [Fact]
        public void Exclusions_FromEngineAreSavedInTheSameForm_AndFolderListingArrives()
        {
            var manager = FileExclusionManager.GetInstance();
            // The saved XML must equal the received text character for character, so items,
            // element order and 1/0 flags are written back exactly as read.
            const string list = "<ExcludedItems><Item><Name>C:\\Temp\\</Name><IsDirectory>1</IsDirectory></Item><Item><Name>D:\\big.vhd</Name><IsDirectory>0</IsDirectory></Item></ExcludedItems>";
            Answer(8849, list);
            Assert.Equal(new[] { "C:\\Temp\\:True", "D:\\big.vhd:False" }, manager.excList.Select(x => x.Name + ":" + x.IsDirectory));
            manager.SendExclusionData();
            Assert.Equal(new[] { "DKRpcSaveExcludedItems|" + list }, EngineCalls());

            bool listed = false;
            UpdateEventHandler handler = (s, e) => listed = true;
            FileExclusionManager.OnUpdatedDirContentData += handler;
            try
            {
                // bDir 1 and 0 become true and false in dirList.
                Answer((uint)RPCCommandIDs.ID_RECEIVE_DIR_CONTENT_DATA, "<DirContent><Item><Name>Windows</Name><bDir>1</bDir></Item><Item><Name>pagefile.sys</Name><bDir>0</bDir></Item></DirContent>");
            }
            finally
            {
                FileExclusionManager.OnUpdatedDirContentData -= handler;
            }
            // Checked after unsubscribing; the flag was set while the answer was handled.
            Assert.True(listed);
            Assert.Equal(new[] { "Windows:True", "pagefile.sys:False" }, manager.dirList.Select(x => x.Name + ":" + x.bDir));
        }

        [Fact]
        public void Registry_ValuesRaiseTheirTypesEvent_AndProductSettingsTakeTheirKeys()
        {
            var registry = RegistryManager.GetInstance();
            var raised = new List<string>();
            // Handlers read the manager's current key and value fields as each event is raised, so
            // each entry pairs a key with the value from the same answer.
            UpdateEventHandler onDWord = (s, e) => raised.Add("DWord " + registry.registryKey + "=" + registry.registryValueWord);
            UpdateEventHandler onString = (s, e) => raised.Add("String " + registry.registryKey + "=" + registry.registryValueString);
            UpdateEventHandler onFeedback = (s, e) => raised.Add("FeedbackURL");
            RegistryManager.OnUpdatedRegistryDWordData += onDWord;
            RegistryManager.OnUpdatedRegistryStringData += onString;
            ProductManager.OnUpdatedFeedbackURL += onFeedback;
            try
            {
                var product = ProductManager.GetInstance();
                // Type 1 answers carry DWord and type 0 a String; the answer with Status 2 is
                // expected to raise no event, as its key is missing from the list below.
                Answer(8865, "<Registry><Type>1</Type><Key>LastBootTime</Key><DWord>41000</DWord></Registry>");
                Answer(8865, "<Registry><Type>0</Type><Key>FeedbackURL</Key><String>http://127.0.0.1/feedback</String></Registry>");
                Answer(8865, "<Registry><Type>1</Type><Key>DashBoardRefreshTimeout_sec</Key><DWord>90</DWord></Registry>");
                Answer(8865, "<Registry><Type>1</Type><Key>DashBoardUIDfrgSummaryEnabled</Key><DWord>0</DWord></Registry>");
                Answer(8865, "<Registry><Status>2</Status><Key>InstallDate</Key></Registry>");

                // Sorted ordinally because this checks which events fired, not their order across
                // the two managers.
                Assert.Equal(new[] { "DWord DashBoardRefreshTimeout_sec=90", "DWord DashBoardUIDfrgSummaryEnabled=0", "DWord LastBootTime=41000",
                    "FeedbackURL", "String FeedbackURL=http://127.0.0.1/feedback" }, raised.OrderBy(r => r, StringComparer.Ordinal));
                Assert.Equal("http://127.0.0.1/feedback", product.FeedbackUrl);
                // The refresh timeout comes through as a double, and DfrgSummaryEnabled 0 turns
                // DisableDashboardDfrgSummary on.
                Assert.Equal(90.0, product.DashboardRefreshIntervalSec);
                Assert.True(product.DisableDashboardDfrgSummary);
            }
            finally
            {
                RegistryManager.OnUpdatedRegistryDWordData -= onDWord;
                RegistryManager.OnUpdatedRegistryStringData -= onString;
                ProductManager.OnUpdatedFeedbackURL -= onFeedback;
            }
        }

        [Fact]
        public void ProductData_AsTheEngineSendsIt()
        {
            var product = ProductManager.GetInstance();
            bool updated = false;
            UpdateEventHandler handler = (s, e) => updated = true;
            ProductManager.OnUpdatedProductData += handler;
            // An answer with a nonzero Status raises no update.
            Answer(8897, "<Product><Status>1</Status><IsExpired>0</IsExpired></Product>");
            Assert.False(updated);
            Answer(8897, "<Product><ProductCode>12</ProductCode><IsTrialware>1</IsTrialware><IsExpired>1</IsExpired><TrialDaysLeft>0</TrialDaysLeft><HasDiskHealthFeature>1</HasDiskHealthFeature></Product>");
            // Detached before the assertions, so a failing one does not leave the handler on the
            // static event.
            ProductManager.OnUpdatedProductData -= handler;
            Assert.True(updated);
            Assert.Equal("12", product.ProductCode);
            Assert.True(product.IsTrialware);
            Assert.True(product.IsExpired);
            Assert.True(product.HasDiskHealthFeature);
        }

        [Fact]
        public void Activation_RefusedKeyAndCodeAreFailures_AndNothingCountsAsActivatedUntilTheEngineSaysSo()
        {
            var manager = ActivationManager.GetInstance();
            var raised = new List<string>();
            UpdateEventHandler onProduct = (s, e) => raised.Add("ProductStatus");
            UpdateEventHandler onManual = (s, e) => raised.Add("Manual");
            ActivationManager.OnUpdatedProductStatus += onProduct;
            ActivationManager.OnUpdatedManualActivationStatusData += onManual;
            try
            {
                // Both sends return nonzero while their calls are still logged, and each raises
                // its own event once, in send order.
                Assert.NotEqual(0u, manager.SendCdKey("AAAA-BBBB"));
                Assert.NotEqual(0u, manager.SendActivationCode("CODE-1"));
                Assert.Equal(new[] { "DKRpcSendCdKey|AAAA-BBBB", "DKRpcSendActivationCode|CODE-1" }, EngineCalls());
                Assert.Equal(new[] { "ProductStatus", "Manual" }, raised);
                Assert.Equal(ProductStatus.UnknownError, manager.GetProductStatus());
                Assert.Equal(ManualStatus.Failure, manager.GetManualActivationStatus());
                Assert.NotEqual(0u, manager.manualActivationStatusCode);

                // An empty ActivationData resets to activation required with zero hours rather
                // than keeping the values from the previous answer.
                Answer(8929, "<ActivationData><ActivationHoursLeft>48</ActivationHoursLeft><IsActivationRequired>0</IsActivationRequired></ActivationData>");
                Assert.False(manager.IsActivationRequired);
                Assert.Equal(48u, manager.ActivationHoursLeft);
                Answer(8929, "<ActivationData />");
                Assert.True(manager.IsActivationRequired);
                Assert.Equal(0u, manager.ActivationHoursLeft);

                // ManualStatus is parsed from its enum name.
                Answer(8932, "<AttemptStatus><StatusCode>7</StatusCode><ManualStatus>InvalidInput</ManualStatus></AttemptStatus>");
                Assert.Equal(ManualStatus.InvalidInput, manager.GetManualActivationStatus());
                // An empty AttemptStatus leaves attemptStatusCode nonzero.
                Answer(8931, "<AttemptStatus />");
                Assert.NotEqual(0u, manager.attemptStatusCode);
                Answer(8933, "<LicenseStatus><ProductStatus>PlTrial</ProductStatus></LicenseStatus>");
                Assert.Equal(ProductStatus.PlTrial, manager.GetProductStatus());
                // A status given as the number 17 reads back as UnknownError, while the name
                // PlTrial above parses to its value.
                Answer(8933, "<LicenseStatus><ProductStatus>17</ProductStatus></LicenseStatus>");
                Assert.Equal(ProductStatus.UnknownError, manager.GetProductStatus());
            }
            finally
            {
                ActivationManager.OnUpdatedProductStatus -= onProduct;
                ActivationManager.OnUpdatedManualActivationStatusData -= onManual;
            }
        }

        [Fact]
        public void DiskHealth_DisksAndAlertConfiguration_AndTheChangedConfigurationReachesEngine()
        {
            var manager = DiskHealthManager.GetInstance();
            // Disks are keyed by their DiskGuid text with braces; Volume elements are collected in
            // order, and Size exceeds int's range, so it is held as a long.
            Answer(8721, "<DiskHealth><LastUpdateTime>2026-12-18T08:30:00</LastUpdateTime>"
                + "<Disk><DiskGuid>{D0}</DiskGuid><DiskId>0</DiskId><DiskType>HDD</DiskType><InterfaceType>ATA</InterfaceType><HealthStatus>Warning</HealthStatus>"
                + "<HealthReason>Reallocated sectors</HealthReason><SmartEnabled>1</SmartEnabled><Size>500107862016</Size><MonitorDiskHealth>Disable</MonitorDiskHealth>"
                + "<Volume>{V1}</Volume><Volume>{V2}</Volume></Disk>"
                + "<Disk><DiskGuid>{D1}</DiskGuid><DiskId>1</DiskId><DiskType>SSD</DiskType><MonitorDiskHealth>NotSupport</MonitorDiskHealth></Disk></DiskHealth>");
            var hdd = manager.diskHealthDataList["{D0}"];
            Assert.Equal(HealthStatus.Warning, hdd.HealthStatus);
            Assert.True(hdd.IsHDD());
            Assert.Equal(new[] { "{V1}", "{V2}" }, hdd.volumeGuidList);
            Assert.Equal(500107862016L, hdd.Size);
            Assert.True(manager.diskHealthDataList["{D1}"].IsSSD());
            Assert.Equal(new DateTime(2026, 12, 18, 8, 30, 0), manager.lastUpdateTime);
            Assert.False(manager.NotAvailable);

            // An error status leaves both previously parsed disks in place.
            Answer(8721, "<DiskHealth><Status>4</Status></DiskHealth>");
            Assert.Equal(2, manager.diskHealthDataList.Count);

            Answer(8722, "<DiskHealthConfig><ata_SSAssessment>1</ata_SSAssessment><ata_HDDTemperature>0</ata_HDDTemperature>"
                + "<CriticalOnly>ops@example.org</CriticalOnly><smptServer>127.0.0.1</smptServer><Sender>disk@example.org</Sender></DiskHealthConfig>");
            // ATAAlertTypes, AlertEmailAddresses and AlertSMTPInformation each work over the same
            // healthConfigData, so changes made through a fresh wrapper reach the saved
            // configuration.
            var alertTypes = new ATAAlertTypes(manager.healthConfigData);
            Assert.True(alertTypes.SmartSelfAssessment);
            Assert.False(alertTypes.HDDTemperature);
            Assert.Equal("ops@example.org", new AlertEmailAddresses(manager.healthConfigData).Critical);
            Assert.Equal("127.0.0.1", new AlertSMTPInformation(manager.healthConfigData).Server);

            alertTypes.HDDTemperature = true;
            new AlertEmailAddresses(manager.healthConfigData).CriticalAndWarning = "a@example.org;b@example.org";
            manager.diskMonitorDiskList["{D0}"].SetMonitorDiskHealthEnabled(true);
            // The disk that reported NotSupport still saves as NotSupport after being enabled,
            // while the disabled one saves as Enable.
            manager.diskMonitorDiskList["{D1}"].SetMonitorDiskHealthEnabled(true);
            manager.SaveDiskHealthConfigData();

            var call = EngineCalls().Single();
            Assert.StartsWith("DKRpcSendVolumeCommand|8707|<DiskHealthConfig>", call);
            var saved = XElement.Parse(call.Substring("DKRpcSendVolumeCommand|8707|".Length));
            Assert.Equal("1", (string)saved.Element("ata_HDDTemperature"));
            // ata_SpinUpTime was absent from the answer and is saved as 0.
            Assert.Equal("0", (string)saved.Element("ata_SpinUpTime"));
            Assert.Equal("a@example.org;b@example.org", (string)saved.Element("CriticalAndWarning"));
            Assert.Equal(new[] { "{D0}:Enable", "{D1}:NotSupport" },
                saved.Elements("MonitorDisk").Select(m => (string)m.Element("DiskGuid") + ":" + (string)m.Element("MonitorDiskHealth")).OrderBy(s => s));
        }

        [Theory]
        [InlineData(1000u, 1500u, "1 Second", "33%")]
        [InlineData(41000u, 40000u, "41 Seconds", "")]
        [InlineData(0u, 40000u, "Not available clause", "100%")]
        public void RegistryData_RequestsItsKeys_AndShowsBootTimes(uint lastBootMs, uint worstBootMs, string lastBootText, string improvement)
        {
            var registry = new RegistryData();
            int loaded = 0;
            registry.Loaded += () => loaded++;
            // Six requests go out on worker tasks; WaitForCalls sorts them ordinally, which is why
            // the list below is in that order rather than request order.
            registry.RequestData();
            Assert.Equal(new[] { "DKRpcRequestRegistryData|0|\\BootPerformance|LastBootStamp", "DKRpcRequestRegistryData|0|\\BootPerformance|WorstBootStamp",
                "DKRpcRequestRegistryData|0|\\UserSettings|PACKey",
                "DKRpcRequestRegistryData|1|\\BootPerformance|LastBootTime", "DKRpcRequestRegistryData|1|\\BootPerformance|WorstBootTime", "DKRpcRequestRegistryData|1||HasPerfData" }, WaitForCalls(6));

            // Only the two boot times are answered, and Loaded fires once for each.
            Answer(8865, "<Registry><Type>1</Type><Key>LastBootTime</Key><DWord>" + lastBootMs + "</DWord></Registry>");
            Answer(8865, "<Registry><Type>1</Type><Key>WorstBootTime</Key><DWord>" + worstBootMs + "</DWord></Registry>");

            Assert.Equal(2, loaded);
            // 1000 ms shows "1 Second", 41000 "41 Seconds"; worst 1500 against last 1000 is (1500
            // - 1000) / 1500 ≈ 33%; last above worst gives empty text; last 0 gives the
            // not-available text and 100%.
            Assert.Equal(lastBootText, registry.LastBootTime);
            Assert.Equal(improvement, registry.BootImprovedInPercent);
            // The unanswered PACKey request leaves the product key at the not-available text.
            Assert.Equal("Not available clause", registry.ProductKey);
        }

        [Fact]
        public void ActivationData_RefusedKeyAndCodeFail_AndActivationDaysComeFromTheEngine()
        {
            var activation = new ActivationData();
            // Constructing ActivationData sends two service commands on worker tasks.
            Assert.Equal(new[] { "DKRpcSendServiceCommand|8913", "DKRpcSendServiceCommand|9024" }, WaitForCalls(2));
            var licenseStatus = new List<ProductStatus>();
            int failed = 0, succeeded = 0;
            activation.LicenseUpdated += licenseStatus.Add;
            activation.ActivationFailed += () => failed++;
            activation.ActivationSucceeded += () => succeeded++;

            // The key goes straight to ActivationManager, yet ActivationData's LicenseUpdated
            // fires, so the view model follows the manager's product status event.
            ActivationManager.GetInstance().SendCdKey("AAAA-BBBB");
            activation.StartManualActivation("CODE-1");

            Assert.Equal(ProductStatus.UnknownError, Assert.Single(licenseStatus));
            Assert.Equal("Unknown error", activation.LicenseErrorMessage);
            Assert.Equal(1, failed);
            Assert.Equal(0, succeeded);
            Assert.False(activation.IsActivating);
            Assert.False(activation.ActivatedSuccessfully);
            Assert.Equal("Failure", activation.ManualActivationStatus);
            Assert.Equal(new[] { "DKRpcSendCdKey|AAAA-BBBB", "DKRpcSendActivationCode|CODE-1" }, EngineCalls());

            Answer(8929, "<ActivationData><IsActivationRequired>1</IsActivationRequired><ActivationHoursLeft>50</ActivationHoursLeft></ActivationData>");
            Assert.True(activation.IsLoaded);
            Assert.True(activation.IsActivationRequired);
            // 50 hours left gives 2 activation days, since 50 / 24 ≈ 2.08.
            Assert.Equal(2, activation.NumActivationDays);
            Assert.False(activation.IsActivationExpired);
        }

        [Theory]
        [InlineData(0x2ul, 0x0ul, IMAlert.IMState.Error, "Telemetry Storage Filter")]
        [InlineData(0x300ul, 0x0ul, IMAlert.IMState.Error, "IntelliMemory Storage Filter")]
        [InlineData(0x0ul, 0x60ul, IMAlert.IMState.Healthy, "")]
        [InlineData(0x0ul, 0x104ul, IMAlert.IMState.Error, "reboot")]
        public void IMAlert_DriverAndProductStatusBits(ulong driverStatus, ulong productStatus, IMAlert.IMState state, string inMessage)
        {
            var alert = new IMAlert { DriverStatus = driverStatus, ProductStatus = productStatus };
            Assert.Equal(state, alert.ImHelthState);
            // Contains with an empty string holds for any message, so the healthy case checks only
            // the state.
            Assert.Contains(inMessage, alert.Message, StringComparison.OrdinalIgnoreCase);
        }
    }
}
