/*
 * Checks both directions of traffic with the engine. Requests made through ApiHelper and the
 * managers end up as lines in the file named by the MRPC_LOG variable, with tab-separated
 * arguments that the tests read back with tabs turned into bars. Answers go the other way through
 * RpcCommMgr.CallBack with a command id and XML. The tests then check the fields the singleton
 * managers fill, the events they raise, and the figures that DefragmentationStats and
 * IntelliMemoryStats derive. Collect and Count attach a handler only around the action, so the
 * static events do not carry it into other tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DkUserCtrl;
using DkUserCtrl.DataInterface;
using Zalvodor.Core;
using Zalvodor.Utils;
using Zalvodor.ViewModels;
using Xunit;

namespace Zalvodor.Tests
{
    /// <summary>
    /// The engine's answers (XML given to RpcCommMgr.CallBack) reaching the data managers and the data the view models read.
    /// </summary>
    [Collection("Engine")]
    public class PerformanceDataManagerTests : IDisposable
    {
        /// <summary>
        /// This constant hides System.Guid inside the class, which is why the log file name below
        /// spells System.Guid out in full.
        /// </summary>
        private const string Guid = "{11111111-2222-3333-4444-555555555555}";
        /// <summary>
        /// A fresh file name for each test instance, so each test reads only its own calls.
        /// </summary>
        private readonly string _mrpcLog = Path.Combine(Path.GetTempPath(), "PerformanceDataManagerTests-" + System.Guid.NewGuid().ToString("N") + ".log");

        public PerformanceDataManagerTests()
        {
            // Set before any request is made, so that calls made by the test go to this test's
            // file.
            Environment.SetEnvironmentVariable("MRPC_LOG", _mrpcLog);
        }

        public void Dispose()
        {
            // File.Delete does nothing when the file was never created, as happens in tests that
            // make no request.
            Environment.SetEnvironmentVariable("MRPC_LOG", null);
            File.Delete(_mrpcLog);
        }

        private string[] EngineCalls()
        {
            // With no call made yet the file does not exist, and an empty array is returned
            // instead of an exception.
            return File.Exists(_mrpcLog) ? File.ReadAllLines(_mrpcLog).Select(l => l.Replace('\t', '|')).ToArray() : new string[0];
        }

        // ApiHelper runs its requests on worker tasks: wait for the engine call to be logged.
        private string[] WaitForCalls(int count)
        {
            // Polls up to 100 times at 50 ms, about five seconds, then returns whatever is logged,
            // so a call that never comes shows up in the assertion instead of hanging the test.
            for (int i = 0; i < 100 && EngineCalls().Length < count; i++)
                System.Threading.Thread.Sleep(50);
            return EngineCalls();
        }

        /// <summary>
        /// Maps each request name to a lambda; the theory below looks one up and runs it. Nothing
        /// is sent while the dictionary is being built.
        /// </summary>
        private static readonly Dictionary<string, Action> Requests = new Dictionary<string, Action>
        {
            { "StartDefrag", () => ApiHelper.VolumeDataManager_StartDefragVolume(Guid) },
            { "RwSummary", () => ApiHelper.VolumeDataManager_RequestRwSummaryData(7) },
            { "DriveList", () => ApiHelper.VolumeListManager_RequestData() },
            { "IntelliMemory", () => ApiHelper.IntelliMemoryMgr_RequestIntelliMemoryData() },
            { "PerfRel", () => ApiHelper.PerfRelDataManager_RequestPerfRelVolumesData(Guid, "C:") },
            { "HandleFrag", () => ApiHelper.PerfReportDataManager_RequestHandleFragAverageTime() },
            { "Performance", () => ApiHelper.PerformanceManager_RequestData() },
            { "Dashboard", () => DashboardDataMgr.GetInstance().RequestDashboardData(7, 0, 132000000000000000, 1, 2, 3, 0) },
            { "BenefitStart", () => BenefitAnalyzerManager.GetInstance().StartBenefitAnalysis(true, true, 2) },
        };

        [Theory]
        [InlineData("StartDefrag", "DKRpcSendVolumeCommand|8193|" + Guid)]
        [InlineData("RwSummary", "DKRpcRequestRWSystemSummary|7|0")]
        [InlineData("DriveList", "DKRpcRequestDriveData")]
        [InlineData("IntelliMemory", "DKRpcSendServiceCommand|8449")]
        [InlineData("PerfRel", "DKRpcRequestFragsEliminated|" + Guid)]
        [InlineData("HandleFrag", "DKRpcRequestHandleFragAverageTime|7")]
        [InlineData("Performance", "DKRpcSendServiceCommand|8497")]
        [InlineData("Dashboard", "DKRpcRequestDashboardData|7|0|132000000000000000|1|2|3|0")]
        [InlineData("BenefitStart", "DKRpcSendServiceCommand|8545")]
        public void Request_ReachesEngineWithItsArguments(string request, string engineCall)
        {
            Requests[request]();
            // Exactly one line is expected: the call name and its arguments in the order given.
            // For example, RequestRwSummaryData(7) logs DKRpcRequestRWSystemSummary|7|0, and the
            // dashboard request logs its seven arguments as passed.
            Assert.Equal(new[] { engineCall }, WaitForCalls(1));
        }

        [Fact]
        public void EngineDataAndRecentFragFiles_NameTheVolumes()
        {
            // The volume list must hold {A} and {B} first, because the multi-volume command names
            // them joined by a semicolon.
            Answer((uint)RPCCommandIDs.ID_RECEIVE_DRIVE_LIST, "<DriveList><Volume><VolGUID>{A}</VolGUID></Volume><Volume><VolGUID>{B}</VolGUID></Volume></DriveList>");
            var manager = VolumeDataManager.GetInstance();
            ApiHelper.VolumeDataManager_RequestEngineData();
            // Waits for the asynchronous engine data call to be logged, so that it comes first in
            // the file.
            WaitForCalls(1);
            manager.AddRequestMostRecFragFilesVolume("{A}");
            manager.AddRequestMostRecFragFilesVolume("{B}");
            manager.AddRequestMostRecFragFilesVolume("{A}");
            manager.RemoveRequestMostRecFragFilesVolume("{A}");

            // Each add or remove sends the whole set of volumes asked for: {A}, then {A};{B}.
            // Adding {A} a second time leaves the set at {A};{B} but still sends it, and removing
            // {A} leaves {B}.
            Assert.Equal(new[] { "DKRpcSendMultiVolumeCommand|8201|{A};{B}", "DKRpcRequestRecentlyFraggedFileList|{A}",
                                 "DKRpcRequestRecentlyFraggedFileList|{A};{B}", "DKRpcRequestRecentlyFraggedFileList|{A};{B}",
                                 "DKRpcRequestRecentlyFraggedFileList|{B}" }, EngineCalls());
        }

        private static void Answer(uint cmdId, string xml)
        {
            // Hands the XML to the callback with an empty host name; the assertions that follow
            // read the result right after the call returns.
            RpcCommMgr.CallBack("", cmdId, xml);
        }

        // Runs the action while counting the events raised through subscribe/unsubscribe.
        private static List<T> Collect<T>(Action<EventHandler<T>> subscribe, Action<EventHandler<T>> unsubscribe, Action action)
        {
            var seen = new List<T>();
            EventHandler<T> handler = (s, e) => seen.Add(e);
            // The handler is removed in finally, so a throwing action cannot leave it on the
            // static event; the list keeps the order in which the events were raised.
            subscribe(handler);
            try { action(); }
            finally { unsubscribe(handler); }
            return seen;
        }

        private static int Count(Action<UpdateEventHandler> subscribe, Action<UpdateEventHandler> unsubscribe, Action action)
        {
            int count = 0;
            // Same pattern for events of type UpdateEventHandler, counting raises only.
            UpdateEventHandler handler = (s, e) => count++;
            subscribe(handler);
            try { action(); }
            finally { unsubscribe(handler); }
            return count;
        }

        [Fact]
        public void DriveList_FillsVolumeList_MissingElementsKeepDefaults()
        {
            var manager = VolumeListManager.GetInstance();
            // Two volumes: the first with every field set, the second with an empty FreeSpace
            // element, an empty DriveLetter element and the other fields missing.
            int raised = Count(h => VolumeListManager.OnUpdatedDriveData += h, h => VolumeListManager.OnUpdatedDriveData -= h, () =>
                Answer((uint)RPCCommandIDs.ID_RECEIVE_DRIVE_LIST,
                    "<DriveList><Volume><VolGUID>" + Guid + "</VolGUID><DriveLetter>C</DriveLetter><FileSystem>NTFS</FileSystem>" +
                    "<DiskSize>500107862016</DiskSize><FreeSpace>1024</FreeSpace><dwPhysicalDiskNum>1</dwPhysicalDiskNum>" +
                    "<bIsSSDRegardlessLicense>1</bIsSSDRegardlessLicense></Volume>" +
                    "<Volume><VolGUID>{B}</VolGUID><FreeSpace /><DriveLetter></DriveLetter></Volume></DriveList>"));

            Assert.Equal(1, raised);
            lock (manager.VolumeListLock)
            {
                Assert.Equal(2, manager.volumeList.Count);
                var c = manager.volumeList[0];
                // Values are parsed into the field types: sizes as ulong, the disk number as uint,
                // and 1 as true.
                Assert.Equal(new object[] { Guid, "C", "NTFS", 500107862016UL, 1024UL, 1u, true },
                             new object[] { c.VolGUID, c.DriveLetter, c.FileSystem, c.DiskSize, c.FreeSpace, c.dwPhysicalDiskNum, c.bIsSSDRegardlessLicense });
                var b = manager.volumeList[1];
                // Missing or empty elements keep the field defaults: an empty DriveLetter gives
                // null, not an empty string, and FreeSpace stays 0 and the flag false.
                Assert.Equal(new object[] { "{B}", null, 0UL, false }, new object[] { b.VolGUID, b.DriveLetter, b.FreeSpace, b.bIsRASD });
            }
        }

        [Theory]
        [InlineData("<DriveList><Status>5</Status><Volume><VolGUID>{X}</VolGUID></Volume></DriveList>")]
        [InlineData("<DriveList><Volume>")]
        public void DriveList_ErrorStatusOrBrokenXml_KeepsListAndRaisesNothing(string xml)
        {
            var manager = VolumeListManager.GetInstance();
            // A valid answer with status 0 sets up the list that the failing answer must leave
            // alone.
            Answer((uint)RPCCommandIDs.ID_RECEIVE_DRIVE_LIST, "<DriveList><Status>0</Status><Volume><VolGUID>{KEEP}</VolGUID></Volume></DriveList>");

            // Either input, a nonzero status or XML that stops after an opening tag, must raise no
            // update and keep {KEEP} as the only volume.
            int raised = Count(h => VolumeListManager.OnUpdatedDriveData += h, h => VolumeListManager.OnUpdatedDriveData -= h,
                               () => Answer((uint)RPCCommandIDs.ID_RECEIVE_DRIVE_LIST, xml));

            Assert.Equal(0, raised);
            Assert.Equal("{KEEP}", Assert.Single(manager.volumeList).VolGUID);
        }

        [Fact]
        public void EngineStartFail_StoresErrorForTheVolume_AndStartClearsIt()
        {
            var manager = VolumeDataManager.GetInstance();
            // The failure is stored under the volume GUID, with the GUID also used as the volume
            // name.
            var failed = Collect<VolumeEventArgs>(h => VolumeDataManager.OnUpdatedEngineStartFail += h, h => VolumeDataManager.OnUpdatedEngineStartFail -= h,
                () => Answer(0x200E, "<EngineStartFail><VolGUID>" + Guid + "</VolGUID><dwErrorCode>23</dwErrorCode></EngineStartFail>"));

            Assert.Equal(Guid, Assert.Single(failed).VolumeGuid);
            Assert.Equal(23u, manager.engineStartError[Guid].dwErrorCode);
            Assert.Equal(Guid, manager.engineStartError[Guid].cVolumeName);

            // A later start for the same volume removes its error entry.
            var started = Collect<VolumeEventArgs>(h => VolumeDataManager.OnUpdatedEngineStart += h, h => VolumeDataManager.OnUpdatedEngineStart -= h,
                () => Answer(0x200D, "<EngineStart><VolGUID>" + Guid + "</VolGUID></EngineStart>"));
            Assert.Single(started);
            Assert.False(manager.engineStartError.ContainsKey(Guid));
        }

        [Fact]
        public void EngineProgress_FillsStatusTveAndReclamationData()
        {
            var manager = VolumeDataManager.GetInstance();
            // Three kinds of answer for one volume, but only the status answer raises this event;
            // the TVE and reclamation answers fill their own dictionaries keyed by GUID.
            var progress = Collect<VolumeEventArgs>(h => VolumeDataManager.OnUpdatedEngineStatusData += h, h => VolumeDataManager.OnUpdatedEngineStatusData -= h, () =>
            {
                Answer(0x200F, "<EngineStatus><VolGUID>" + Guid + "</VolGUID><dwPercentDone>42</dwPercentDone></EngineStatus>");
                Answer(0x2012, "<TveData><VolGUID>" + Guid + "</VolGUID><ullFragsEliminated>7</ullFragsEliminated><ullTotalFilesMoved>9</ullTotalFilesMoved></TveData>");
                Answer(0x2013, "<SpaceReclam><VolGUID>" + Guid + "</VolGUID><uPercentReclaiming>60</uPercentReclaiming><llClusterProcessed>1234</llClusterProcessed></SpaceReclam>");
            });

            Assert.Single(progress);
            // dwPercentDone is stored as a signed number here.
            Assert.Equal(42, manager.statusData[Guid].dwPercentDone);
            Assert.Equal(new[] { 7UL, 9UL }, new[] { manager.tveData[Guid].ullFragsEliminated, manager.tveData[Guid].ullTotalFilesMoved });
            Assert.Equal(60u, manager._spaceReclamData[Guid].uPercentReclaiming);
            Assert.Equal(1234UL, manager._spaceReclamData[Guid].llClusterProcessed);
        }

        [Fact]
        public void VolumeAnswerWithoutVolGuid_RaisesNothing()
        {
            var ended = Collect<VolumeEventArgs>(h => VolumeDataManager.OnUpdatedEndScan += h, h => VolumeDataManager.OnUpdatedEndScan -= h,
                                                 () => Answer(0x2010, "<EndScan><dwPercentDone>100</dwPercentDone></EndScan>"));
            // An answer without VolGUID cannot be matched to a volume, and it raises no event.
            Assert.Empty(ended);
        }

        [Fact]
        public void RwSummary_ReachesDefragmentationStats()
        {
            // Built over the same manager; Update reads the RW summary that the answer below
            // stores.
            var stats = new DefragmentationStats(VolumeDataManager.GetInstance(), StatTimeFrame.Today);
            int updated = 0;
            stats.Updated += () => updated++;
            int raised = Count(h => VolumeDataManager.OnUpdatedRwSummaryData += h, h => VolumeDataManager.OnUpdatedRwSummaryData -= h, () =>
                Answer(0x2014, "<RwSummary><FragsPreventedByIntelliWrite>600</FragsPreventedByIntelliWrite><FragsEliminatedByDefrag>300</FragsEliminatedByDefrag>" +
                               "<FragsEliminatedByInstantDefrag>100</FragsEliminatedByInstantDefrag><UnhandledFragsByJIT>0</UnhandledFragsByJIT>" +
                               "<PctReadTimeImprovement>12</PctReadTimeImprovement></RwSummary>"));
            stats.Update();

            Assert.Equal(1, raised);
            Assert.Equal(1, updated);
            Assert.Equal(12u, VolumeDataManager.GetInstance().RWSummaryData.PctReadTimeImprovement);
            // The handled total is 600 prevented + 300 by defrag + 100 by instant defrag = 1000;
            // unhandled is 0, so it cannot change the total here. The shares are 600/1000 = 60%
            // and 100/1000 = 10%.
            Assert.Equal(1000UL, stats.TotalFragmentsHandledValue);
            Assert.Equal((0.6).ToString("0%"), stats.PreventedByIntelliWritePercent);
            Assert.Equal((0.1).ToString("0%"), stats.EliminatedByInstantDefragmentationPercent);
        }

        [Fact]
        public void DefragmentationStats_NothingHandled_GivesZeroPercent()
        {
            // Only unhandled fragments, so the handled total is zero.
            Answer(0x2014, "<RwSummary><UnhandledFragsByJIT>5</UnhandledFragsByJIT></RwSummary>");
            var stats = new DefragmentationStats(VolumeDataManager.GetInstance(), StatTimeFrame.ThisWeek);
            stats.Update();
            // With nothing handled the share is shown as 0%.
            Assert.Equal((0.0).ToString("0%"), stats.EliminatedByDefragmentationPercent);
        }

        [Fact]
        public void IntelliMemoryData_FillsCountersAndLists_ReadByIntelliMemoryStats()
        {
            var manager = IntelliMemoryMgr.GetInstance();
            // Built before the answer; its Update below reads the manager's current values.
            var today = new IntelliMemoryStats(StatTimeFrame.Today);
            // Two ReadActivity entries, the second without numIOsFromCache, and one
            // WorkloadCapacity entry whose element name matches the field name inceasedCap.
            int raised = Count(h => IntelliMemoryMgr.OnUpdatedIntelliMemoryData += h, h => IntelliMemoryMgr.OnUpdatedIntelliMemoryData -= h, () =>
                Answer(0x2111, "<IntelliMemory><IOReadFromCache>300</IOReadFromCache><IOReadFromDrive>700</IOReadFromDrive>" +
                               "<AveIOTimeImp7Day>25</AveIOTimeImp7Day><AveWLCap>4096</AveWLCap>" +
                               "<ReadActivity><numIOsFromDrive>5</numIOsFromDrive><numIOsFromCache>6</numIOsFromCache></ReadActivity>" +
                               "<ReadActivity><numIOsFromDrive>8</numIOsFromDrive></ReadActivity>" +
                               "<WorkloadCapacity><inceasedCap>77</inceasedCap></WorkloadCapacity></IntelliMemory>"));

            Assert.Equal(1, raised);
            Assert.True(manager.IntelliMemoryDataAvailable);
            Assert.Equal(new long[] { 300, 700, 25, 4096 }, new long[] { manager.IOReadFromCache, manager.IOReadFromDrive, manager.AveIOTimeImp7Day, manager.AveWLCap });
            Assert.Equal(2, manager.ReadActivityList.Count);
            // The missing cache count in the second entry reads as 0.
            Assert.Equal(new ulong[] { 5, 6, 8, 0 }, new[] { manager.ReadActivityList[0].numIOsFromDrive, manager.ReadActivityList[0].numIOsFromCache,
                                                             manager.ReadActivityList[1].numIOsFromDrive, manager.ReadActivityList[1].numIOsFromCache });
            Assert.Equal(77UL, Assert.Single(manager.WorkloadCapacityList).inceasedCap);
            today.Update();
            // 300 of the 300 + 700 reads come from cache, which gives 300, 30% and a total of
            // 1,000 in the current culture's number format.
            Assert.Equal(new[] { "300", (0.3).ToString("0%"), (1000L).ToString("n0") }, new[] { today.IOReadsFromCacheText, today.IOReadsFromCachePercentText, today.TotalIOReadsText });

            // improvements worked out from today's reads (300 from cache of 1000)
            Assert.Equal(50.0, manager.getFragElimImpForCurrentDay(500, 300, 200));
            // 70 and 30 are the drive and cache shares of today's reads in percent; the expected
            // 65 is compared to six decimal places.
            Assert.Equal(70.0 * 0.5 + 30.0, manager.getImprovedDriveLifespan(50, false), 6);
        }

        [Fact]
        public void IntelliMemoryEnabledState_SetsAvailability()
        {
            var manager = IntelliMemoryMgr.GetInstance();
            int raised = Count(h => IntelliMemoryMgr.OnUpdatedIntelliMemoryEnabledState += h, h => IntelliMemoryMgr.OnUpdatedIntelliMemoryEnabledState -= h, () =>
            {
                // The first answer sets availability; the second, with no IsAvailable element,
                // clears it. Each answer raises the event, so the count is 2.
                Answer(0x2112, "<IntelliMemoryState><IsAvailable>1</IsAvailable></IntelliMemoryState>");
                Assert.True(manager.IsAvailable);
                Answer(0x2112, "<IntelliMemoryState />");
            });
            Assert.Equal(2, raised);
            Assert.False(manager.IsAvailable);
        }

        [Theory]
        [InlineData(0UL, 0UL, 0.0)]
        [InlineData(30UL, 10UL, 75.0)]
        public void FragsPrevOrElimPercent_IsShareOfAllFragments(ulong handled, ulong unhandled, double expected)
        {
            // Handled fragments plus the two zero arguments, over all fragments including
            // unhandled: 30 / (30 + 10) = 75%. With everything zero the expected result is 0.
            Assert.Equal(expected, IntelliMemoryMgr.GetInstance().getFragsPrevOrElimPercent(handled, 0, 0, unhandled));
        }

        [Fact]
        public void PerfRelVolumeData_NamesTheVolume()
        {
            // Called only to create the singleton before the answers arrive.
            PerfRelDataManager.GetInstance();
            var seen = Collect<VolumeEventArgs>(h => PerfRelDataManager.OnUpdatedPerfRelVolumeData += h, h => PerfRelDataManager.OnUpdatedPerfRelVolumeData -= h, () =>
            {
                Answer(0x2121, "<PerfRelVolumeData><VolGUID>" + Guid + "</VolGUID></PerfRelVolumeData>");
                Answer(0x2121, "<PerfRelVolumeData><Status>1</Status><VolGUID>{ERR}</VolGUID></PerfRelVolumeData>");
            });
            // The answer with a nonzero status is not reported, so only the first GUID is seen.
            Assert.Equal(Guid, Assert.Single(seen).VolumeGuid);
        }

        [Fact]
        public void ResourcesUsed_FillsPercentages()
        {
            var manager = PerformanceManager.GetInstance();
            // Percentages are parsed as fractional numbers, so 1.5 stays 1.5.
            int raised = Count(h => PerformanceManager.OnUpdatedResUsedByDk += h, h => PerformanceManager.OnUpdatedResUsedByDk -= h, () =>
                Answer(0x2142, "<ResourcesUsed><resUsageZalvodorPerCent>1.5</resUsageZalvodorPerCent><resUsageOthersPerCent>40</resUsageOthersPerCent>" +
                               "<uExternalResUsage>3</uExternalResUsage></ResourcesUsed>"));
            Assert.Equal(1, raised);
            Assert.Equal(new[] { 1.5, 40, 3 }, new[] { manager.resUsageZalvodorPerCent, manager.resUsageOthersPerCent, manager.uExternalResUsage });
        }

        [Fact]
        public void DashboardData_FillsTotalsAndHours()
        {
            var manager = DashboardDataMgr.GetInstance();
            int raised = Count(h => DashboardDataMgr.OnUpdatedDashboardData += h, h => DashboardDataMgr.OnUpdatedDashboardData -= h, () =>
                Answer(0x2151, "<Dashboard><ioEliminatedTotal>123456</ioEliminatedTotal><percentIOReads>70</percentIOReads><ioResponseTime>0.25</ioResponseTime>" +
                               "<ProductStatus>32</ProductStatus><DBInitTimeGMT>132000000000000000</DBInitTimeGMT>" +
                               "<HourlyData><IOEliminatedTotal>10</IOEliminatedTotal><ThroughputMBPerSec>2.5</ThroughputMBPerSec></HourlyData>" +
                               "<HourlyData><iops>99</iops></HourlyData></Dashboard>"));

            Assert.Equal(1, raised);
            // DBInitTimeGMT is kept as a ulong file time, the form the dashboard test above builds
            // with ToFileTimeUtc.
            Assert.Equal(new object[] { 123456UL, 70, 0.25, 32u, 132000000000000000UL },
                         new object[] { manager.ioEliminatedTotal, manager.percentIOReads, manager.ioResponseTime, manager.ProductStatus, manager.DBInitTimeGMT });
            Assert.Equal(2, manager.HourlyDataList.Count);
            Assert.Equal(new[] { 10.0, 2.5, 0, 99 }, new[] { manager.HourlyDataList[0].IOEliminatedTotal, manager.HourlyDataList[0].ThroughputMBPerSec,
                                                             manager.HourlyDataList[1].IOEliminatedTotal, manager.HourlyDataList[1].iops });
        }

        [Fact]
        public void BenefitAnalyzerData_FillsStateResultsAndBeforeAfter()
        {
            var manager = BenefitAnalyzerManager.GetInstance();
            // Values come as text: the state by name, the start time as an ISO timestamp, a
            // boolean as true. Only the IosToDriveItem before-and-after entry is kept; the Unknown
            // one is not added to the dictionary.
            int raised = Count(h => BenefitAnalyzerManager.OnUpdatedBenefitAnalyzerData += h, h => BenefitAnalyzerManager.OnUpdatedBenefitAnalyzerData -= h, () =>
                Answer(0x2171, "<BenefitAnalyzer><CurrentState>Complete</CurrentState><MinutesRemaining>-1</MinutesRemaining>" +
                               "<AnalysisPhaseStartTime>2026-12-01T10:00:00</AnalysisPhaseStartTime><CachingImprovement>12.5</CachingImprovement>" +
                               "<IsIntelliMemoryEnabled>true</IsIntelliMemoryEnabled><AutoFragMitigationLevel>2</AutoFragMitigationLevel>" +
                               "<BeforeAndAfter Type=\"IosToDriveItem\"><Before>1000</Before><After>600</After></BeforeAndAfter>" +
                               "<BeforeAndAfter Type=\"Unknown\"><Before>1</Before></BeforeAndAfter></BenefitAnalyzer>"));

            Assert.Equal(1, raised);
            Assert.Equal(BenefitAnalyzerState.Complete, manager.CurrentState);
            Assert.Equal(new DateTime(2026, 12, 1, 10, 0, 0), manager.AnalysisPhaseStartTime);
            Assert.Equal(12.5, manager.CachingImprovement);
            Assert.True(manager.IsIntelliMemoryEnabled);
            Assert.Equal(2, manager.AutoFragMitigationLevel);
            var item = Assert.Single(manager.BeforeAndAfterDict);
            Assert.Equal(BeforeAndAfterItemType.IosToDriveItem, item.Key);
            Assert.Equal(new[] { 1000UL, 600UL }, new[] { item.Value.Before, item.Value.After });
        }

        [Fact]
        public void BenefitAnalyzerError_KeepsState()
        {
            var manager = BenefitAnalyzerManager.GetInstance();
            Answer(0x2171, "<BenefitAnalyzer><CurrentState>InProgress</CurrentState></BenefitAnalyzer>");
            // This answer carries a nonzero status, so its Idle state is ignored and InProgress
            // from the first answer stays.
            Answer(0x2171, "<BenefitAnalyzer><Status>2</Status><CurrentState>Idle</CurrentState></BenefitAnalyzer>");
            Assert.Equal(BenefitAnalyzerState.InProgress, manager.CurrentState);
        }
    }
}
