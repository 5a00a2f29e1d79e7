using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Reflection;
using System.Xml.Linq;
using DkUserCtrl;
using Xunit;
using Zalvodor.Contracts;
using Zalvodor.Core;
using Zalvodor.Framework;
using Zalvodor.ViewModels;

namespace Zalvodor.Tests
{
    /// <summary>
    /// The settings and disk health screens: what their view models make of the managers' data and what
    /// reaches the engine when they save. The engine is played through RpcCommMgr.CallBack; what the UI sends is read
    /// from the MRPC stand-in's log (MRPC_LOG). The view models take their managers from the program's MEF
    /// Container, composed here with the parts they use.
    /// </summary>
    [Collection("Engine")]
    public class SettingsScreenTests : IDisposable
    {
        private const uint ID_SCHEDULE_DATA = 0x2231;
        private const uint ID_IM_ENABLED_STATE = 0x2112;
        private const uint ID_PROXY_DATA = 0x2251;
        private const uint ID_DISK_HEALTH_DATA = 0x2211;
        private const uint ID_DISK_HEALTH_CONFIG = 0x2212;
        private const uint CMD_SAVE_DISK_HEALTH_CONFIG = 0x2203;
        private const uint ID_REGISTRY_DATA = 0x22A1;
        private const uint ID_REBOOT_REQUIRED = 0x2F11;

        private static CompositionContainer _sharedContainer;

        private readonly string _dir = Path.Combine(Path.GetTempPath(), "SettingsScreenTests-" + Guid.NewGuid().ToString("N"));
        private readonly string _mrpcLog;

        public SettingsScreenTests()
        {
            Directory.CreateDirectory(_dir);
            _mrpcLog = Path.Combine(_dir, "mrpc.log");
            Environment.SetEnvironmentVariable("MRPC_LOG", _mrpcLog);
            Compose(_mrpcLog);
        }

        public void Dispose()
        {
            DetachUi();
            Environment.SetEnvironmentVariable("MRPC_LOG", null);
            LogHelper.Close();
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// The container the screens take their managers from, composed once for the run: the program's ProductData part
        /// (shared with the other tests that use the Container) and a SettingsManager. (Container.InitializeWithMef also
        /// makes the WPF WindowManager, which Mono cannot load.) A product data made here asks the engine for its
        /// activation data on worker tasks (ApiHelper): those requests are awaited, so that none reaches a later test's log.
        /// </summary>
        internal static void Compose(string mrpcLog)
        {
            lock (typeof(Container))
            {
                var container = (CompositionContainer)ContainerField().GetValue(null);
                bool isNew = container == null;
                if (isNew)
                {
                    container = new CompositionContainer(new TypeCatalog(typeof(ProductData)));
                    ContainerField().SetValue(null, container);
                }
                if (container.GetExports<ISettingsManager>().Any())
                    return;
                var batch = new CompositionBatch();
                batch.AddExportedValue<ISettingsManager>(new SettingsManager());
                container.Compose(batch);
                if (isNew)
                {
                    EngineGets(mrpcLog, "DKRpcSendServiceCommand\t" + (uint)RPCCommandIDs.ID_AL_CMD_GET_ACTIVATION_DATA);
                    EngineGets(mrpcLog, "DKRpcSendServiceCommand\t" + 0x22D1);
                }
            }
        }

        /// <summary>
        /// Waits up to ten seconds for the engine log to hold the given call.
        /// </summary>
        private static bool EngineGets(string mrpcLog, string call)
        {
            for (int i = 0; i < 100; i++)
            {
                if (File.Exists(mrpcLog) && File.ReadAllLines(mrpcLog).Contains(call))
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }

        /// <summary>
        /// The settings manager and the screens listen to the managers' static events and to the product data, and would
        /// go on reacting to later tests' engine answers: after each test they are taken off those events. The shared
        /// product data and its activation data keep theirs. A container StartedSettingsManager made gives way to the shared one.
        /// </summary>
        internal static void DetachUi()
        {
            if (_sharedContainer != null)
                ContainerField().SetValue(null, _sharedContainer);
            _sharedContainer = null;
            Type[] types;
            try
            {
                types = typeof(ScheduleManager).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            foreach (Type type in types.Where(t => t.Namespace == "DkUserCtrl" && !t.ContainsGenericParameters).Concat(new[] { typeof(RpcCommMgr) }))
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (type.GetEvent(field.Name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic) != null)
                        field.SetValue(null, WithoutUi((Delegate)field.GetValue(null)));

            var productData = (ProductData)Container.Get<IProductData>();
            FieldInfo loaded = typeof(ProductData).GetField("ProductDataLoaded", BindingFlags.Instance | BindingFlags.NonPublic);
            loaded.SetValue(productData, WithoutUi((Delegate)loaded.GetValue(productData)));
        }

        private static Delegate WithoutUi(Delegate handlers)
        {
            if (handlers == null)
                return null;
            Delegate kept = null;
            foreach (Delegate handler in handlers.GetInvocationList())
            {
                object target = handler.Target;
                bool isUi = target != null && target.GetType().Namespace == typeof(SettingsManager).Namespace
                    && !(target is ProductData) && !(target is ActivationData);
                if (!isUi)
                    kept = Delegate.Combine(kept, handler);
            }
            return kept;
        }

        private static FieldInfo ContainerField()
        {
            return typeof(Container).GetField("_container", BindingFlags.NonPublic | BindingFlags.Static);
        }

        private static void Engine(uint cmdId, XElement answer)
        {
            RpcCommMgr.CallBack("localhost", cmdId, answer.ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>
        /// The settings manager as the console starts it, in a container of the parts its start takes (with the shared
        /// product data; DetachUi puts the shared container back), the UI parts made before it (the shared settings
        /// manager among them) taken off the managers' events: its requests, then the engine's start-up answers,
        /// one disk 1 volume and the given proxy answer among them. Disk health, asked for once the product data is
        /// in, is not answered. The last answer loads the settings; Mono, lacking PresentationCore, then stops the
        /// start at the file exclusion browser (FileSystemObject's image cache), which no test here uses.
        /// </summary>
        internal static SettingsManager StartedSettingsManager(string mrpcLog, XElement proxyAnswer)
        {
            DetachUi();
            // As at the console's start, the disk health manager holds no disks: earlier tests' disks are cleared.
            Engine(ID_DISK_HEALTH_DATA, new XElement("DiskHealth"));
            var container = new CompositionContainer();
            container.ComposeExportedValue(Container.Get<IProductData>());
            _sharedContainer = (CompositionContainer)ContainerField().GetValue(null);
            ContainerField().SetValue(null, container);
            var settingsManager = new SettingsManager();
            container.ComposeExportedValue<ISettingsManager>(settingsManager);
            container.ComposeExportedValue<IVlocitySettings>(new VlocitySettingsViewModel());
            container.ComposeExportedValue<IDiskHealthSettings>(new DiskHealthSettingsViewModel());
            settingsManager.RequestData();
            // The proxy and reboot managers are made by the requests, on worker tasks.
            Assert.True(EngineGets(mrpcLog, "DKRpcSendServiceCommand\t" + 0x2241) && EngineGets(mrpcLog, "DKRpcSendServiceCommand\t" + 0x2F01));
            ScreenHost.Product("<HasDiskHealthFeature>1</HasDiskHealthFeature>");
            Engine((uint)RPCCommandIDs.ID_RECEIVE_DRIVE_LIST, new XElement("DriveList", new XElement("Volume", new XElement("VolGUID", @"\\?\Volume{0b1c2d3e-0000-0000-0000-000000000016}\"),
                new XElement("DriveLetter", "C"), new XElement("FileSystem", "NTFS"), new XElement("dwPhysicalDiskNum", 1))));
            Engine((uint)RPCCommandIDs.ID_RECEIVE_GEN_JOB_PROPERTY_DATA, new XElement("Config"));
            Engine(ID_SCHEDULE_DATA, new XElement("Schedule"));
            Engine(ID_PROXY_DATA, proxyAnswer);
            Engine(ID_REGISTRY_DATA, new XElement("Registry", new XElement("Type", 1), new XElement("Key", "HasPerfData"), new XElement("DWord", 0)));
            Assert.Throws<TypeLoadException>(() => Engine(ID_REBOOT_REQUIRED, new XElement("RebootData", new XElement("RebootRequired", 0))));
            Assert.True(settingsManager.IsLoaded);
            return settingsManager;
        }

        /// <summary>
        /// Arguments of each logged call of the named engine entry point.
        /// </summary>
        private string[][] EngineCalls(string name)
        {
            if (!File.Exists(_mrpcLog))
                return new string[0][];
            return File.ReadAllLines(_mrpcLog).Select(l => l.Split('\t')).Where(f => f[0] == name).Select(f => f.Skip(1).ToArray()).ToArray();
        }

        private XElement SavedSchedule()
        {
            ScheduleManager.GetInstance().SaveSchedule();
            return XElement.Parse(EngineCalls("DkRpcSaveSchedule").Last()[0]);
        }

        // The fragmentation options are radio buttons: checking one saves its method, unchecking one (WPF does that
        // to the others) leaves the chosen method as it is.
        [Theory]
        [InlineData("IsFragmentationMitigationPrevented", true, "1")]
        [InlineData("IsFragmentationPreventedAndEliminated", true, "2")]
        [InlineData("IsFragmentationMitigationExtensive", true, "3")]
        [InlineData("IsFragmentationMitigationDependentOnStorageType", true, "4")]
        [InlineData("IsFragmentationMitigationExtensive", false, "2")]
        public void FragmentationOption_ChosenOnTheSettingsScreen_ReachesTheEngineSchedule(string option, bool isChecked, string savedMethod)
        {
            AutoDefragSettingsViewModel defragSettings = AutoDefragSettingsViewModel.GetInstance();
            Engine(ID_SCHEDULE_DATA, new XElement("Schedule", new XElement("FragMitigationEnabled", 1), new XElement("FragMitigation", 2)));

            typeof(AutoDefragSettingsViewModel).GetProperty(option).SetValue(defragSettings, isChecked, null);

            Assert.Equal(savedMethod, SavedSchedule().Element("FragMitigation").Value);
            Assert.Equal(savedMethod == "4", defragSettings.IsFragmentationMitigationDependentOnStorageType);
        }

        // Space reclamation methods likewise, on the settings screen itself; its feature switches are read back
        // from the same schedule.
        [Theory]
        [InlineData("IsNotifyStorageManagerEnabled", true, "1")]
        [InlineData("IsZeroBlocksEnabled", true, "2")]
        [InlineData("IsUseBothReclamationsEnabled", true, "3")]
        [InlineData("IsUseBothReclamationsEnabled", false, "2")]
        public void SpaceReclamationOption_ChosenOnTheSettingsScreen_ReachesTheEngineSchedule(string option, bool isChecked, string savedMethod)
        {
            var settings = new VlocitySettingsViewModel();
            Engine(ID_SCHEDULE_DATA, new XElement("Schedule", new XElement("SpaceReclamationEnabled", 1), new XElement("SpaceReclamation", 2)));

            typeof(VlocitySettingsViewModel).GetProperty(option).SetValue(settings, isChecked, null);

            Assert.Equal(savedMethod, SavedSchedule().Element("SpaceReclamation").Value);
            Assert.True(settings.IsSpaceReclamationEnabled);
        }

        // IntelliMemory caching shows as off, whatever the schedule says, while group policy sets it.
        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void ImprovedCaching_IsShownOff_WhileGroupPolicySetsIt(bool setByGroupPolicy, bool shownEnabled)
        {
            var settings = new VlocitySettingsViewModel();
            Engine(ID_SCHEDULE_DATA, new XElement("Schedule", new XElement("IntelliMemoryEnabled", 1)));
            Engine(ID_IM_ENABLED_STATE, new XElement("IntelliMemoryState", new XElement("IsAvailable", 1)));
            Engine((uint)RPCCommandIDs.ID_RECEIVE_GEN_JOB_PROPERTY_DATA, new XElement("Config", new XElement("IntelliMemoryIsGP", setByGroupPolicy ? 1 : 0)));

            Assert.Equal(shownEnabled, settings.IsImprovedCachingEnabled);
        }

        // A configuration change made on the settings screen goes to the engine as DKRpcSaveGeneralConfig's first value.
        [Fact]
        public void UpdatesAndUpgradesChoice_ReachesDKRpcSaveConfigurations()
        {
            var settings = new VlocitySettingsViewModel();
            Engine((uint)RPCCommandIDs.ID_RECEIVE_GEN_JOB_PROPERTY_DATA, new XElement("Config", new XElement("AutoCheckWeekly", 0)));

            settings.IsUpdatesAndUpgradesEnabled = true;
            ConfigManager.GetInstance().SaveData();

            Assert.Equal("true", EngineCalls("DKRpcSaveGeneralConfig").Last()[0]);
        }

        private static VlocitySettingsViewModel InitializedSettings()
        {
            var settings = new VlocitySettingsViewModel();
            settings.Initialize((SettingsManager)Container.Get<ISettingsManager>(), ProxyDataManager.GetInstance().proxySettings);
            return settings;
        }

        // Proxy values typed on the settings screen go to the engine, the password encrypted by the engine library.
        [Fact]
        public void ProxyValues_EnteredOnTheSettingsScreen_ReachSaveProxyData()
        {
            VlocitySettingsViewModel settings = InitializedSettings();
            Engine(ID_PROXY_DATA, new XElement("ProxyData", new XElement("bUseProxy", 0), new XElement("bByPassLocal", 1)));

            settings.UseProxyServerForYourLAN = true;
            settings.BypassProxyServerForLocalAddresses = false;
            settings.ProxyIPAddress = "127.0.0.1";
            settings.ProxyPort = "3128";
            settings.ProxyServerRequiresAuthentication = true;
            settings.ProxyUserName = "proxyuser";
            settings.ProxyPassword = "s3cret";
            ProxyDataManager.GetInstance().SendData();

            Assert.Equal(new[] { "127.0.0.1", "3128", "proxyuser", "terc3s", "true", "true", "false" }, EngineCalls("DKRpcSaveProxyData").Last());
        }

        // Leaving the settings screen after a proxy answer with empty values (no proxy set) saves the settings.
        [Fact]
        public void LeavingSettings_AfterAnEmptyProxyAnswer_SendsTheSaveRequests()
        {
            // New proxy settings, as at the console's start: the shared manager's hold earlier tests' values.
            typeof(ProxyDataManager).GetField("proxySettings").SetValue(ProxyDataManager.GetInstance(), new ProxySettings());
            SettingsManager settingsManager = StartedSettingsManager(_mrpcLog, new XElement("ProxyData",
                new XElement("bUseProxy", 0), new XElement("strAddress"), new XElement("strPort"), new XElement("strUserName"), new XElement("strPassword")));

            Assert.True(settingsManager.ConfigurationSettings.CanClose());

            Assert.Equal(new[] { "", "", "" }, EngineCalls("DKRpcSaveProxyData").Single().Take(3));
            Assert.Single(EngineCalls("DkRpcSaveSchedule"));
            Assert.Single(EngineCalls("DKRpcSaveGeneralConfig"));
        }

        // A disk's drive type changed on the settings screen is followed up: the screens hear of it at once, and leaving
        // the screen asks the engine again for the drive list.
        [Fact]
        public void DriveTypeChange_RaisesVolumeChange_AndAsksForTheDrivesAgainOnLeaving()
        {
            SettingsManager settingsManager = StartedSettingsManager(_mrpcLog, new XElement("ProxyData", new XElement("bUseProxy", 0)));
            // The start's drive list request is in before the log is cleared.
            Assert.True(EngineGets(_mrpcLog, "DKRpcRequestDriveData"));
            int volumeChanges = 0;
            settingsManager.VolumeChange += () => volumeChanges++;

            settingsManager.ConfigurationSettings.VolumeDiskList.Single().UserDesignatedDriveType = DkUserCtrl.DriveType.SSD;
            File.Delete(_mrpcLog);
            Assert.True(settingsManager.ConfigurationSettings.CanClose());

            Assert.Equal(1, volumeChanges);
            Assert.True(EngineGets(_mrpcLog, "DKRpcRequestDriveData"));
        }

        // "Disable system monitoring" is the engine's monitoring level 1; monitoring on is level 2.
        [Theory]
        [InlineData(true, "1")]
        [InlineData(false, "2")]
        public void SystemMonitoringChoice_ReachesTheEngineAsMonitoringLevel(bool disabled, string monitoringLevel)
        {
            VlocitySettingsViewModel settings = InitializedSettings();
            Engine((uint)RPCCommandIDs.ID_RECEIVE_COLLECTION_DATA_PROPERTY, new XElement("DataCollection", new XElement("MonLevel", disabled ? 2 : 1)));

            settings.IsSystemMonitoringDisabled = disabled;
            TelemetryManager.GetInstance().SaveConfigData();

            Assert.Equal(disabled, settings.IsSystemMonitoringDisabled);
            string[] save = EngineCalls("DKRpcSendVolumeCommand").Last(c => c[0] == ((uint)RPCCommandIDs.ID_SAVE_DATA_COLLECTION_PROPERTY).ToString());
            Assert.Equal(monitoringLevel, XElement.Parse(save[1]).Element("MonLevel").Value);
        }

        // An exclusion drawn on the settings screen's schedule (Monday 01:00 to 03:00) reaches the engine as the weekly
        // trigger Schedule writes for the volume's idle job, and the schedule read back from the engine shows the same boxes.
        [Fact]
        public void ExclusionDrawnOnTheSchedule_ReachesTheEngine_AndReadsBackTheSame()
        {
            const string volumeGuid = @"\\?\Volume{0b1c2d3e-0000-0000-0000-000000000001}\";
            var settingsManager = (SettingsManager)Container.Get<ISettingsManager>();
            var volume = new VolumeViewModel(new VolumeData { VolGUID = volumeGuid, DriveLetter = "C" }, ScheduleManager.GetInstance());
            settingsManager.VolumeHealthDetails.Add(volume);
            Engine(ID_SCHEDULE_DATA, new XElement("Schedule"));
            volume.LoadExclusionSpans();
            Schedule schedule = InitializedSettings().Schedule;
            schedule.IsWeekly = true;

            schedule.StartSelection(1, 2);
            schedule.EndSelection(1, 5);

            XElement saved = SavedSchedule();

            // a drag that is cancelled leaves the schedule as it was
            schedule.StartSelection(3, 4);
            schedule.UpdateSelection(3, 6);
            schedule.CancelSelection();
            Assert.DoesNotContain((byte)1, schedule.GetDaySchedule(3).TimeSlots);

            XElement job = saved.Elements("Job").Single();
            Assert.Equal(volumeGuid, job.Element("VolumeGuid").Value);
            Assert.Equal(((int)DkJobType.DKTYPE_IDLE).ToString(), job.Element("JobType").Value);
            XElement trigger = job.Element("Triggers").Elements("Trigger").Single();
            Assert.Equal(new[] { "Weekly", "01:00:00", "02:59:59", "Mon", "Mon" },
                new[] { "Type", "StartTime", "EndTime", "StartDay", "EndDay" }.Select(name => trigger.Element(name).Value));

            Engine(ID_SCHEDULE_DATA, saved);
            volume.LoadExclusionSpans();
            Schedule readBack = InitializedSettings().Schedule;
            readBack.LoadExclusions();

            Assert.Equal(Enumerable.Range(0, 48).Select(slot => (byte)(slot >= 2 && slot <= 5 ? 1 : 0)), readBack.GetDaySchedule(1).TimeSlots);
            Assert.All(new[] { 0, 2, 3, 4, 5, 6 }, day => Assert.DoesNotContain((byte)1, readBack.GetDaySchedule(day).TimeSlots));
        }

        // Custom dates that are all past fall back to the weekly schedule, with its seven days.
        [Fact]
        public void CustomDatesAllPast_FallBackToTheWeeklySchedule()
        {
            var settings = (ApplicationSettingsBase)typeof(Schedule).Assembly.GetType("Zalvodor.Properties.Settings").GetProperty("Default").GetValue(null);
            settings["ExclusionScheduleIsWeekly"] = false;
            settings["ExclusionScheduleSelectedDates"] = DateTime.Today.AddDays(-3).ToString("yyyyMMdd");

            var schedule = new Schedule();

            Assert.True(schedule.IsWeekly);
            Assert.Equal(7, schedule.NumberOfDays);
            Assert.Equal(schedule.GetDayLabels().Count, schedule.NumberOfDays);
        }

        // The disk health settings show the engine's alert configuration and send back what the user changed
        // when the screen closes.
        [Fact]
        public void DiskHealthSettings_ShowTheEngineAlertConfiguration_AndSaveChangesOnClose()
        {
            var diskHealthSettings = new DiskHealthSettingsViewModel();
            Engine(ID_DISK_HEALTH_CONFIG, new XElement("DiskHealthConfig",
                new XElement("ata_SpinRetryCount", 1), new XElement("ata_SeekErrorRate", 0),
                new XElement("CriticalOnly", "ops@example.com"), new XElement("smptServer", "127.0.0.1")));
            diskHealthSettings.Initialize();

            Assert.True(diskHealthSettings.AlertTypes.SpinRetryCount);
            Assert.False(diskHealthSettings.AlertTypes.SeekErrorRate);
            Assert.Equal("ops@example.com", diskHealthSettings.EmailAddresses.Critical);

            diskHealthSettings.AlertTypes.SeekErrorRate = true;
            diskHealthSettings.EmailAddresses.CriticalAndWarning = "admin@example.com";
            Assert.True(diskHealthSettings.CanClose());

            string[] save = EngineCalls("DKRpcSendVolumeCommand").Last(c => c[0] == CMD_SAVE_DISK_HEALTH_CONFIG.ToString());
            XElement saved = XElement.Parse(save[1]);
            Assert.Equal("1", saved.Element("ata_SeekErrorRate").Value);
            Assert.Equal("1", saved.Element("ata_SpinRetryCount").Value);
            Assert.Equal("admin@example.com", saved.Element("CriticalAndWarning").Value);
            Assert.Equal("127.0.0.1", saved.Element("smptServer").Value);
        }
    }
}
