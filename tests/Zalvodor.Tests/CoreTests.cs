/*
 * Checks the engine link. RpcCommMgr requests pass through NativeMethods into MRPC.dll, which
 * writes each call as one tab-separated line in the file named by MRPC_LOG and returns the value
 * in MRPC_RESULT when that is set. Answers are fed in through RpcCommMgr.CallBack, and LogHelper's
 * level filter and daily file rollover are checked against files in the same temporary folder. The
 * environment variables belong to the whole process, so the shared "Engine" collection keeps these
 * tests from running alongside other tests that set them.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using Zalvodor.Core;
using Zalvodor.Core.Interop;

namespace Zalvodor.Tests
{
    /// <summary>
    /// The engine link: RpcCommMgr through NativeMethods to the MRPC.dll stand-in (stubs/MRPC),
    /// which records each call in the file named by MRPC_LOG; the engine's answers come in through CallBack.
    /// </summary>
    [Collection("Engine")]
    public class CoreTests : IDisposable
    {
        /// <summary>
        /// The GUID gives each test instance its own folder and log.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "CoreTests-" + Guid.NewGuid().ToString("N"));
        private readonly string _mrpcLog;

        public CoreTests()
        {
            Directory.CreateDirectory(_dir);
            _mrpcLog = Path.Combine(_dir, "mrpc.log");
            // This is set before any engine call, so each test's calls land in its own log.
            Environment.SetEnvironmentVariable("MRPC_LOG", _mrpcLog);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MRPC_LOG", null);
            Environment.SetEnvironmentVariable("MRPC_RESULT", null);
            // LogHelper is closed before the folder is deleted, since a log it writes in _dir may
            // still be open.
            LogHelper.Close();
            Directory.Delete(_dir, true);
        }

        private string[] EngineCalls()
        {
            // The tabs between a call's name and its arguments become '|' so the expected strings
            // stay readable.
            return File.ReadAllLines(_mrpcLog).Select(l => l.Replace('\t', '|')).ToArray();
        }

        [Fact]
        public void Request_ReachesEngineWithItsArguments()
        {
            // The volume path, with its backslashes and non-ASCII characters, and the numeric
            // arguments are expected to reach the engine unchanged and in order.
            uint ret = RpcCommMgr.GetInstance().RequestJobLogData("\\\\?\\Volume{Données-1}\\", 7, 2026, 12, 18);

            Assert.Equal(0u, ret);
            Assert.Equal(new[] { "DKRpcRequestJobLogData|\\\\?\\Volume{Données-1}\\|7|2026|12|18" }, EngineCalls());
        }

        [Theory]
        [InlineData(null, 0u)]
        [InlineData("203", 0u)]
        [InlineData("5", 5u)]
        public void SaveConfigurations_PassesValuesInOrder_AndMapsLegacyError(string engineResult, uint expected)
        {
            // With no MRPC_RESULT set the call returns 0, an engine result of 203 comes back as 0,
            // and 5 is passed through unchanged.
            Environment.SetEnvironmentVariable("MRPC_RESULT", engineResult);
            var config = new DKConfig
            {
                AutoCheckWeekly = true, EnablePromotion = false, PromotionType = PROMO_TYPE.VolumeLicense,
                LogSvcStartStop = true, LogDfrgStartStop = false, LogVolInfo = true, LogFileInfo = false,
                LogDirectoryInfo = true, LogPageFileInfo = false, LogMFTInfo = true, LogOpsManagerInfo = false,
                EnablePowerManagement = true, VssOptionManual = 2, VssOptionAuto = 3, ShowVSSOptionDialog = false,
                CollectPerfDataNow = true, EnableDailyDataCollection = false, DataFileSizeMB = 40,
                AutoDefragOption = 11, Auto2DefragOption = 12, ManualDefragOption = 13, TVEAutoDefragOption = 14,
                TVEAuto2DefragOption = 15, TVEManualDefragOption = 16, TveDefragOption = 17,
                NewVolEnableAutoDefrag = false, NewVolEnableIntelliwrite = true, EnableDirConsolidation = false, AdminPermissionEnable = true,
            };

            uint ret = RpcCommMgr.GetInstance().DKRpcSaveConfigurations(config);

            Assert.Equal(expected, ret);
            // Values appear in the order the DKConfig fields are written. Bools are written as
            // lowercase true/false, and PromotionType VolumeLicense is written as its number, 1.
            Assert.Equal(new[] { "DKRpcSaveGeneralConfig|true|false|1|true|false|true|false|true|false|true|false|true|2|3|false|true|false|40|11|12|13|14|15|16|17|false|true|false|true" }, EngineCalls());
        }

        [Theory]
        [InlineData(RPCCommandIDs.ID_CONNECTION_SUCCESS, ServiceConnectionState.CONNECTION_SUCCESS)]
        [InlineData(RPCCommandIDs.ID_CONNECTION_EXISTS, ServiceConnectionState.CONNECTION_EXISTS)]
        [InlineData(RPCCommandIDs.ID_CONNECTION_EXISTS_REMOTE, ServiceConnectionState.CONNECTION_EXISTS_REMOTE)]
        [InlineData(RPCCommandIDs.ID_PREEMPT_RUSURE, ServiceConnectionState.PREEMPT_RUSURE)]
        [InlineData(RPCCommandIDs.ID_RECEIVE_SERVICE_ERROR, ServiceConnectionState.IncompatibleVersion)]
        [InlineData(RPCCommandIDs.ID_RECEIVE_DRIVE_LIST, ServiceConnectionState.Undefined)]
        public void CallBack_SetsConnectionStateAndRaisesUIUpdate(RPCCommandIDs cmdId, ServiceConnectionState expected)
        {
            // The state is reset first, so the assertion sees what this one callback sets; a drive
            // list answer leaves it Undefined.
            RpcCommMgr.GetInstance().ConnectionState = ServiceConnectionState.Undefined;
            DkUIEventArgs raised = null;
            UIUpdateEventHandler handler = (sender, e) => raised = e;
            // UIUpdate is static, so the handler is removed in finally and does not outlive the
            // test.
            RpcCommMgr.UIUpdate += handler;
            try
            {
                RpcCommMgr.CallBack("HOST", (uint)cmdId, "<Answer Code=\"1\"/>");
            }
            finally
            {
                RpcCommMgr.UIUpdate -= handler;
            }

            Assert.Equal(expected, RpcCommMgr.GetInstance().ConnectionState);
            // If UIUpdate is not raised, raised stays null and this line throws, failing the test.
            Assert.Equal((uint)cmdId, raised.CmdId);
            Assert.Equal("<Answer Code=\"1\"/>", raised.CmdXml);
        }

        [Fact]
        public void Log_WritesOnlyUpToItsLevel()
        {
            string logFile = Path.Combine(_dir, "ui.log");
            // At Warning, only Error and Warning lines are written; Info, the overload without a
            // level, and SVRQST are left out.
            LogHelper.InitLogFile(logFile, LogLevel.Warning, "Source", 1);

            LogHelper.Log(LogLevel.Error, "error");
            LogHelper.Log(LogLevel.Warning, "warning");
            LogHelper.Log(LogLevel.Info, "info");
            LogHelper.Log("debug");
            LogHelper.Log(LogLevel.SVRQST, "request");
            LogHelper.Close();

            // Each written line starts with a 24-character prefix, which is dropped to leave the
            // level letter and the message.
            Assert.Equal(new[] { "E error", "W warning" }, File.ReadAllLines(logFile).Select(l => l.Substring(24)).ToArray());
        }

        [Theory]
        [InlineData(-1, new[] { "A new" })]
        [InlineData(0, new[] { "A old", "A new" })]
        public void InitLogFile_StartsNewFileOnNewDay(int fileAgeDays, string[] expected)
        {
            string logFile = Path.Combine(_dir, "ui.log");
            File.WriteAllLines(logFile, new[] { "A old" });
            // Both file times are set to 1 AM on the chosen day: yesterday for -1, today for 0.
            File.SetCreationTime(logFile, DateTime.Today.AddDays(fileAgeDays).AddHours(1));
            File.SetLastWriteTime(logFile, DateTime.Today.AddDays(fileAgeDays).AddHours(1));

            LogHelper.InitLogFile(logFile, LogLevel.Error, "Source", 1);
            // An Always line is written even though the level is Error.
            LogHelper.Log(LogLevel.Always, "new");
            LogHelper.Close();

            // Yesterday's file is started over, so only "A new" remains; today's file is appended
            // to. Lines written by the test keep their text, and only new lines lose the prefix.
            Assert.Equal(expected, File.ReadAllLines(logFile).Select(l => l.StartsWith("A ") ? l : l.Substring(24)).ToArray());
        }
    }
}
