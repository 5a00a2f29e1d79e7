using System;
using DkUserCtrl;
using Xunit;
using Zalvodor.Contracts;
using Zalvodor.ViewModels;

namespace Zalvodor.Tests
{
    /// <summary>
    /// The manual operations screen: a job on the selected volume goes to the engine as that volume's
    /// command, and the screen follows the engine's answers about the job; the disks the volumes are on.
    /// </summary>
    [Collection("Engine")]
    public class ManualOperationsTests : IDisposable
    {
        private const uint ID_ENGINE_START = 0x200D, ID_PAUSED = 0x2011, ID_END_SCAN = 0x2010, ID_ENGINE_STATUS = 0x200F;
        private const string C = "{0C0C0C0C-0000-0000-0000-00000000000C}", D = "{0D0D0D0D-0000-0000-0000-00000000000D}";

        private readonly ScreenHost _host = new ScreenHost();
        private readonly ManualOperationsViewModel _screen;
        private readonly VolumeViewModel _c, _d;

        public ManualOperationsTests()
        {
            ScreenHost.Product("<IsDefragAvailable>1</IsDefragAvailable><IsReclaimSpaceAvailable>1</IsReclaimSpaceAvailable>");
            var volumes = ((SettingsManager)ScreenHost.Get<ISettingsManager>()).VolumeHealthDetails;
            foreach (var guid in new[] { C, D })
                volumes.Add(new VolumeViewModel(new VolumeData { VolGUID = guid, DriveLetter = guid == C ? "C" : "D", FileSystem = "NTFS" }, ScheduleManager.GetInstance()));
            _c = volumes[0];
            _d = volumes[1];
            _screen = (ManualOperationsViewModel)ScreenHost.Get<IManualOperations>();
            _screen.SelectedVolume = _c;
            _host.ClearEngineCalls();
        }

        public void Dispose()
        {
            _host.Dispose();
        }

        [Fact]
        public void Defragment_pause_and_stop_reach_the_engine_for_the_selected_volume()
        {
            Assert.True(_screen.IsDefragmentEnabled);
            _screen.Defragment();
            Assert.Equal(new[] { "DKRpcSendVolumeCommand|8193|" + C }, _host.EngineCalls("DKRpcSendVolumeCommand", 1));
            Assert.True(_screen.IsProcessing);
            Assert.False(_screen.IsStopEnabled); // starting: nothing to stop until the engine has started the job
            Assert.False(_screen.IsDefragmentEnabled);

            ScreenHost.Answer(ID_ENGINE_START, "<EngineStart><VolGUID>" + C + "</VolGUID></EngineStart>");
            ScreenHost.Answer(ID_ENGINE_STATUS, "<EngineStatus><VolGUID>" + C + "</VolGUID><dwPercentDone>140</dwPercentDone></EngineStatus>");
            Assert.Equal(new object[] { true, 100, ScreenHost.Text("VolumeViewModel_DefragmentingVolume", "C") },
                         new object[] { _screen.IsStopEnabled, _c.CurrentProgressPercent, _screen.ProcessMessage });

            _screen.Pause();
            Assert.True(_c.IsPaused);
            Assert.Equal(ScreenHost.Text("Command_Resume"), _c.PauseResumeText);
            _screen.StopProcessing();
            Assert.Equal(new[] { "DKRpcSendVolumeCommand|8193|" + C, "DKRpcSendVolumeCommand|8195|" + C, "DKRpcSendVolumeCommand|8194|" + C },
                         _host.EngineCalls("DKRpcSendVolumeCommand", 3));
            Assert.False(_screen.IsProcessing);
            Assert.Equal(ScreenHost.Text("VolumeViewModel_DefragmentationVolumeStopped", "C"), _screen.ProcessMessage);
        }

        [Fact]
        public void Reclaiming_space_goes_to_the_volume_selected_and_the_engine_pausing_it_is_shown()
        {
            _screen.SelectedVolume = _d;
            _screen.ReclaimSpace();
            ScreenHost.Answer(ID_ENGINE_START, "<EngineStart><VolGUID>" + D + "</VolGUID></EngineStart>");
            Assert.True(_screen.IsSpaceReclamationInProgress);

            // the engine pauses the job itself (e.g. an exclusion time began)
            ScreenHost.Answer(ID_PAUSED, "<Paused><VolGUID>" + D + "</VolGUID></Paused>");
            Assert.True(_d.IsPaused);
            Assert.False(_c.IsProcessing);

            ScreenHost.Answer(ID_END_SCAN, "<EndScan><VolGUID>" + D + "</VolGUID></EndScan>");
            Assert.Equal(new[] { "DKRpcSendVolumeCommand|8197|" + D }, _host.EngineCalls("DKRpcSendVolumeCommand", 1));
            Assert.Equal(ScreenHost.Text("VolumeViewModel_SpaceReclamationCompleted", "D"), _screen.ProcessMessage);
            Assert.Equal(ScreenHost.Text("VolumeViewModel_ClustersMarkedFoReclamation"), _screen.RecordsProcessedLabel);
        }

        // With no volumes listed the screen still opens and refreshes, the engine's answers for a volume not (or no
        // longer) listed are passed over, and a volume listed again is selected on the next refresh.
        [Fact]
        public void The_screen_opens_and_refreshes_while_no_volume_is_listed()
        {
            var volumes = ((SettingsManager)ScreenHost.Get<ISettingsManager>()).VolumeHealthDetails;
            volumes.Clear();

            Assert.Null(new ManualOperationsViewModel().SelectedVolume);
            _screen.Refresh();
            ScreenHost.Answer(ID_ENGINE_START, "<EngineStart><VolGUID>" + C + "</VolGUID></EngineStart>");
            ScreenHost.Answer(ID_PAUSED, "<Paused><VolGUID>" + C + "</VolGUID></Paused>");

            volumes.Add(_d);
            ScreenHost.Answer(ID_ENGINE_START, "<EngineStart><VolGUID>" + C + "</VolGUID></EngineStart>");
            _screen.Refresh();
            Assert.Same(_d, _screen.SelectedVolume);
        }
    
        // A disk lists the volume list's volumes whose GUIDs the engine gives in its "\\?\Volume{...}\" form, and its
        // health monitoring is told apart for solid-state disks, disks that cannot be monitored, and the user's choice.
        [Theory]
        [InlineData(DISK_TYPE.HDD, MonitorStatus.Enable, "Common_Enabled")]
        [InlineData(DISK_TYPE.HDD, MonitorStatus.Disable, "Common_Disabled")]
        [InlineData(DISK_TYPE.HDD, MonitorStatus.NotSupport, "Common_Unavailable")]
        [InlineData(DISK_TYPE.SSD, MonitorStatus.Enable, "Common_NotSupported")]
        public void A_disk_shows_its_volumes_and_its_health_monitoring(DISK_TYPE type, MonitorStatus monitor, string monitoring)
        {
            var disk = new DiskViewModel(new DiskHealthData { DiskGuid = "{DISK-1}", DiskType = type, volumeGuidList = { "\\\\?\\Volume" + D + "\\" } },
                                         new MonitorDisk { DiskGuid = "{DISK-1}", MonitorDiskHealth = monitor }, (SettingsManager)ScreenHost.Get<ISettingsManager>());

            Assert.Same(_d, Assert.Single(disk.DiskVolumes));
            Assert.Equal(ScreenHost.Text(monitoring), disk.DiskHealthMonitoringStatus);
            Assert.Equal(monitor == MonitorStatus.Enable && type == DISK_TYPE.HDD, disk.IsMonitoringDiskHealth);
        }
}
}
