using System;
using System.IO;
using System.Linq;
using System.Threading;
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
    /// The disk health details and disk alert report screens: which of the engine's S.M.A.R.T. details and
    /// alerts they show for the chosen disk and level. The engine is played through RpcCommMgr.CallBack; requests are
    /// read from the MRPC stand-in's log (MRPC_LOG).
    /// </summary>
    [Collection("Engine")]
    public class DiskHealthScreenTests : IDisposable
    {
        private const uint ID_DISK_HEALTH_DATA = 0x2211;
        private const uint ID_DISK_HEALTH_CONFIG = 0x2212;
        private const uint ID_DISK_RAW_DATA = 0x2214;
        private const uint ID_ALERT_HISTORY = 0x2215;
        private const uint CMD_SAVE_DISK_HEALTH_CONFIG = 0x2203;
        private const uint CMD_REQUEST_ALERT_HISTORY = 0x2205;

        private readonly string _dir = Path.Combine(Path.GetTempPath(), "DiskHealthScreenTests-" + Guid.NewGuid().ToString("N"));
        private readonly string _mrpcLog;

        public DiskHealthScreenTests()
        {
            Directory.CreateDirectory(_dir);
            _mrpcLog = Path.Combine(_dir, "mrpc.log");
            Environment.SetEnvironmentVariable("MRPC_LOG", _mrpcLog);
            SettingsScreenTests.Compose(_mrpcLog);
        }

        public void Dispose()
        {
            SettingsScreenTests.DetachUi();
            Environment.SetEnvironmentVariable("MRPC_LOG", null);
            LogHelper.Close();
            Directory.Delete(_dir, true);
        }

        private static void Engine(uint cmdId, XElement answer)
        {
            RpcCommMgr.CallBack("localhost", cmdId, answer.ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>
        /// The screens send their requests on a worker task (ApiHelper): waits up to five seconds for a matching call.
        /// </summary>
        private bool EngineGets(Func<string, bool> call)
        {
            for (int i = 0; i < 50; i++)
            {
                if (File.Exists(_mrpcLog) && File.ReadAllLines(_mrpcLog).Any(call))
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }

        private static DiskViewModel Disk(string guid, string interfaceType)
        {
            var settingsManager = (SettingsManager)Container.Get<ISettingsManager>();
            return new DiskViewModel(new DiskHealthData { DiskGuid = guid, InterfaceType = interfaceType },
                new MonitorDisk { DiskGuid = guid, MonitorDiskHealth = MonitorStatus.Enable }, settingsManager);
        }

        /// <summary>
        /// The engine's disk health answer for one hard disk; the monitoring element only when a state is given.
        /// </summary>
        private static XElement DiskHealthAnswer(string guid, MonitorStatus? monitoring)
        {
            return new XElement("DiskHealth", new XElement("Disk", new XElement("DiskGuid", guid), new XElement("DiskId", 1), new XElement("DiskType", "HDD"),
                monitoring == null ? null : new XElement("MonitorDiskHealth", monitoring)));
        }

        private static XElement Smart(string guid, uint id, string message)
        {
            return new XElement("SMARTDetails", new XElement("GUID", guid), new XElement("ID", id), new XElement("Attribute", "Attribute " + id),
                new XElement("Value", 100), new XElement("Worst", 99), new XElement("Threshold", 36), new XElement("TEC", "N/A"), new XElement("Message", message));
        }

        // The details screen lists the S.M.A.R.T. attributes of the chosen ATA disk only, or the SCSI log of a SCSI
        // disk, and tells its view when they arrive.
        [Fact]
        public void DiskHealthDetails_ShowTheChosenDisksDetails_AsTheyArrive()
        {
            var details = new DiskHealthDetailsViewModel();
            int ataUpdates = 0;
            details.AtaUpdate += () => ataUpdates++;
            details.SelectedDiskHealth = Disk("{ATA-1}", "ATA");

            Engine(ID_DISK_RAW_DATA, new XElement("DiskRawData",
                Smart("{ATA-1}", 5, "No reallocated sectors."), Smart("{ATA-2}", 9, "Other disk."), Smart("{ATA-1}", 194, "Temperature within range."),
                new XElement("SCSIDetail", new XElement("GUID", "{SCSI-1}"), new XElement("Attribute", "Read errors"),
                    new XElement("Corrected", "12"), new XElement("Uncorrected", "0"), new XElement("Description", "Read errors corrected by the drive."))));

            Assert.Equal(1, ataUpdates);
            Assert.True(details.ShowATASmartDetails);
            Assert.False(details.ShowSCSISmartDetails);
            Assert.Equal(new uint[] { 5, 194 }, details.SMARTDetails.Select(d => d.ID).ToArray());
            details.SelectedSmartDetails = details.SMARTDetails[1];
            Assert.Equal("Temperature within range.", details.SelectedSMARTDetailsMessage);

            details.SelectedDiskHealth = Disk("{SCSI-1}", "SCSI");

            Assert.True(details.ShowSCSISmartDetails);
            Assert.True(details.HasSmartDetails);
            Assert.Empty(details.SMARTDetails);
            Assert.Equal("Read errors corrected by the drive.", details.ScsiDetails.Single().Description);
            Assert.Null(details.SelectedSmartDetails);
        }

        // The alert report asks the engine for the chosen disk's alerts and shows those of the chosen level.
        [Fact]
        public void DiskReport_AsksForTheDisksAlerts_AndFiltersThemByLevel()
        {
            var report = new DiskReportViewModel();
            report.SelectedDisk = Disk("{ATA-7}", "ATA");

            Assert.True(EngineGets(line => line.StartsWith("DKRpcSendVolumeCommand\t" + CMD_REQUEST_ALERT_HISTORY + "\t")
                && line.Contains("<DiskGuid>{ATA-7}</DiskGuid>")));

            Engine(ID_ALERT_HISTORY, new XElement("AlertHistory",
                new XElement("Alert", new XElement("DateTime", "2026-12-01T10:00:00"), new XElement("Level", "Critical"), new XElement("Description", "S.M.A.R.T. failure predicted.")),
                new XElement("Alert", new XElement("DateTime", "2026-12-02T11:30:00"), new XElement("Level", "Warning"), new XElement("Description", "Temperature high.")),
                new XElement("Alert", new XElement("DateTime", "2026-12-03T08:15:00"), new XElement("Level", "Warning"), new XElement("Description", "Seek errors rising."))));

            Assert.Equal(3, report.AlertHistory.Count);
            report.SelectedAlertLevel = report.AlertLevels.Single(level => level.Level == AlertLevel.Warning);
            Assert.Equal(new[] { "Temperature high.", "Seek errors rising." }, report.AlertHistory.Select(alert => alert.Description).ToArray());
            report.SelectedAlertLevel = report.AlertLevels.Single(level => level.Level == AlertLevel.None);
            Assert.Equal(3, report.AlertHistory.Count);

            // The level chosen before a disk is the one its request asks for.
            report.SelectedAlertLevel = report.AlertLevels.Single(level => level.Level == AlertLevel.Critical);
            report.SelectedDisk = Disk("{ATA-8}", "ATA");
            Assert.True(EngineGets(line => line.Contains("<DiskGuid>{ATA-8}</DiskGuid><Level>Critical</Level>")));
        }

        // Disk health is asked for once the product data is in, so its first answer comes after the other start-up
        // answers: it still reaches the disk list that Disk Health Summary, Settings and Report show.
        [Fact]
        public void DiskHealth_AnsweredAfterTheOtherStartUpAnswers_ReachesTheDiskList()
        {
            SettingsManager settingsManager = SettingsScreenTests.StartedSettingsManager(_mrpcLog, new XElement("ProxyData", new XElement("bUseProxy", 0)));

            Engine(ID_DISK_HEALTH_DATA, DiskHealthAnswer("{LATE-1}", MonitorStatus.Enable));

            Assert.Equal(new[] { "{LATE-1}" }, settingsManager.DiskHealthConfigurations.Select(disk => disk.Guid));
        }

        // Monitoring turned on in the disk health settings before a later disk health answer is what their closing saves.
        [Fact]
        public void MonitoringChoice_MadeBeforeALaterAnswer_IsTheOneSaved()
        {
            SettingsManager settingsManager = SettingsScreenTests.StartedSettingsManager(_mrpcLog, new XElement("ProxyData", new XElement("bUseProxy", 0)));
            Engine(ID_DISK_HEALTH_CONFIG, new XElement("DiskHealthConfig"));
            Engine(ID_DISK_HEALTH_DATA, DiskHealthAnswer("{MON-1}", MonitorStatus.Disable));

            settingsManager.DiskHealthConfigurations.Single().IsMonitoringDiskHealth = true;
            Engine(ID_DISK_HEALTH_DATA, DiskHealthAnswer("{MON-1}", null));
            Assert.True(((DiskHealthSettingsViewModel)Container.Get<IDiskHealthSettings>()).CanClose());

            Assert.True(EngineGets(line => line.StartsWith("DKRpcSendVolumeCommand\t" + CMD_SAVE_DISK_HEALTH_CONFIG + "\t")
                && line.Contains("<MonitorDisk><DiskGuid>{MON-1}</DiskGuid><MonitorDiskHealth>Enable</MonitorDiskHealth></MonitorDisk>")));
        }
    }
}
