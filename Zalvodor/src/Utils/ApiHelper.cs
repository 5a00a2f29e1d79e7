/*
 * Runs requests to singleton managers off the calling thread and logs or reports their failures
 * and slow responses, so errors do not reach the caller. Each public accessor wraps one or more
 * GetInstance() calls in a parameterless Action and passes it, with a log label, to
 * PerformRequest. PerformRequest logs the label and runs the action on a thread-pool task.
 * CheckForTaskTimeout then starts a second task that waits up to 30 seconds for the first one.
 * Accessors return as soon as both tasks are queued, so callers get no result or completion signal
 * from this class.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using Zalvodor.Core;
using Zalvodor.Properties;
using Zalvodor.ViewModels;
using DkUserCtrl;

namespace Zalvodor.Utils
{

    public class ApiHelper
    {
        /// <summary>
        /// Used only in the timeout log message. It must stay equal to TIMEOUT_MILLISECONDS / 1000
        /// (30000 / 1000 = 30), or the logged duration will not match the real wait.
        /// </summary>
        private const int TIMEOUT_SECONDS = 30;
        private const int TIMEOUT_MILLISECONDS = 30000;

        /// <summary>
        /// Command ids that the UIUpdate handler casts DkUIEventArgs.CmdId to.
        /// </summary>
        public enum CallBackID
        {
            DefragEngineStart = 0x200D,
        };

        /// <summary>
        /// A static constructor runs once, before the first use of any ApiHelper member, so the
        /// UIUpdate subscription is made only once per application domain.
        /// </summary>
        static ApiHelper()
        {
            RpcCommMgr.UIUpdate += RpcCommMgrOnUIUpdate;
        }

        static void RpcCommMgrOnUIUpdate(object sender, DkUIEventArgs args)
        {
            // C# enum casts are unchecked, so a CmdId with no matching CallBackID member still
            // converts without error.
            CallBackID callBackId = (CallBackID)args.CmdId;
        }


        // INTERNAL HELPERS

        static void PerformRequest(Action action, string msg)
        {
            // Ensure a slow service request won't block UI while waiting for response
            var task = Task.Factory.StartNew(() =>
            {
                // The log entry is written on the worker thread, so it records when the request
                // actually starts, which may be after the accessor has returned.
                LogHelper.Log(LogLevel.SVRQST, "==> API Request: " + msg);            
                // An exception thrown here is not caught here; it faults the task and surfaces in
                // CheckForTaskTimeout when that method calls Wait.
                action();
            });

            // CheckForTaskTimeout only queues its watcher, so PerformRequest returns right away
            // instead of blocking for the timeout.
            CheckForTaskTimeout(task, msg);
        }

        /// <summary>
        /// Blocks a thread-pool thread, not the caller, for up to TIMEOUT_MILLISECONDS per request.
        /// A timeout is only logged: the request task is not cancelled and keeps running.
        /// </summary>
        static void CheckForTaskTimeout(Task task, string msg)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Wait returns false if 30000 ms pass first, returns true if the task finishes
                    // in time, and throws AggregateException if the task finishes faulted.
                    if (task.Wait(TIMEOUT_MILLISECONDS) == false)
                    {
                        LogHelper.Log(LogLevel.Error, string.Format("*** API request timed out ({0} seconds): {1}", TIMEOUT_SECONDS, msg));
                    }
                }
                catch (AggregateException age)
                {
                    // Returning true from the predicate marks every inner exception as handled, so
                    // Handle does not rethrow, and each inner exception is logged and shown
                    // separately.
                    age.Handle((ex) =>
                    {
                        // Putting the request label in Exception.Data lets the logged or displayed
                        // exception show which request failed.
                        ex.Data["Service Request"] = msg;
                        ErrorHandler.LogException(ex, "Exception occurred while making request to API: " + msg);
                        ErrorHandler.ShowExceptionOnUIThread(ex, Resources.ApiHelper_UnableToPerformRequestToService);
                        return true;
                    });
                }
                catch (Exception ex)
                {
                    // Catches any non-aggregate exception thrown in the try block, such as one
                    // from the timeout log call, and reports it the same way.
                    ex.Data["Service Request"] = msg;
                    ErrorHandler.LogException(ex, "Exception occurred while making request to API: " + msg);
                    ErrorHandler.ShowExceptionOnUIThread(ex, Resources.ApiHelper_UnableToPerformRequestToService);
                }
            });
        }

        // API ACCESSORS

        #region VolumeDataManager

        public static void VolumeDataManager_StartDefragVolume(String guid)
        {
            // The lambda captures guid, so the worker thread uses the value passed to this call.
            // Every accessor below passes its arguments the same way.
            Action action = () => VolumeDataManager.GetInstance().StartDefragVolume(guid);
            PerformRequest(action, "VolumeDataManager_StartDefragVolume");
        }


        public static void VolumeDataManager_StartReclamationVolume(String guid)
        {
            Action action = () => VolumeDataManager.GetInstance().StartReclamationVolume(guid);
            PerformRequest(action, "VolumeDataManager_StartReclamationVolume");
        }

        public static void VolumeDataManager_StopDefragVolume(String guid)
        {
            Action action = () => VolumeDataManager.GetInstance().StopDefragVolume(guid);
            PerformRequest(action, "VolumeDataManager_StopDefragVolume");
        }


        public static void VolumeDataManager_StopReclamationVolume(String guid)
        {
            Action action = () => VolumeDataManager.GetInstance().StopReclamationVolume(guid);
            PerformRequest(action, "VolumeDataManager_StopReclamationVolume");
        }

        public static void VolumeDataManager_PauseDefragVolume(String guid)
        {
            Action action = () => VolumeDataManager.GetInstance().PauseDefragVolume(guid);
            PerformRequest(action, "VolumeDataManager_PauseDefragVolume");
        }


        public static void VolumeDataManager_PauseReclamationVolume(String guid)
        {
            Action action = () => VolumeDataManager.GetInstance().PauseReclamationVolume(guid);
            PerformRequest(action, "VolumeDataManager_PauseReclamationVolume");
        }

        public static void VolumeDataManager_ContinueDefragVolume(String guid)
        {
            Action action = () => VolumeDataManager.GetInstance().ContinueDefragVolume(guid);
            PerformRequest(action, "VolumeDataManager_ContinueDefragVolume");
        }


        public static void VolumeDataManager_ContinueReclamationVolume(String guid)
        {
            Action action = () => VolumeDataManager.GetInstance().ContinueReclamationVolume(guid);
            PerformRequest(action, "VolumeDataManager_ContinueReclamationVolume");
        }

        #endregion

        #region IntelliMemory

        public static void IntelliMemoryMgr_RequestIntelliMemoryData()
        {
            Action action = () => IntelliMemoryMgr.GetInstance().RequestIntelliMemoryData();
            PerformRequest(action, "IntelliMemoryMgr_RequestIntelliMemoryData");
        }

        #endregion

        #region Activation


        public static void ActivationManager_RequestActivationData()
        {
            Action action = () => ActivationManager.GetInstance().RequestActivationData();
            PerformRequest(action, "ActivationManager_RequestActivationData");
        }

        public static void ActivationManager_RequestActivationStringData()
        {
            Action action = () => ActivationManager.GetInstance().RequestActivationStringData();
            PerformRequest(action, "ActivationManager_RequestActivationStringData");
        }


        #endregion

        #region Trialware

        /// <summary>
        /// volumeName is used only in the log label; the request itself receives only volumeGuid.
        /// </summary>
        public static void PerfRelDataManager_RequestPerfRelVolumesData(String volumeGuid, String volumeName)
        {
            Action action = () => PerfRelDataManager.GetInstance().RequestPerfRelVolumesData(volumeGuid);
            string msg = string.Format("PerfRelDataManager_RequestPerfRelVolumesData - Volume GUID: {0} Name: {1}", volumeGuid, volumeName);
            PerformRequest(action, msg);
        }

        #endregion

        #region General

        #region FileExclusionManager

        public static void FileExclusionManager_RequestDirContent(String fullPath)
        {
            Action action = () => FileExclusionManager.GetInstance().RequestDirContent(fullPath);
            string msg = "FileExclusionManager_RequestDirContent: " + fullPath;
            PerformRequest(action, msg);
        }

        public static void ScheduleManager_RequestScheduleData()
        {
            Action action = () => ScheduleManager.GetInstance().RequestScheduleData();
            PerformRequest(action, "ScheduleManager_RequestScheduleData");
        }

        public static void FileExclusionManager_RequestExclusionData()
        {
            Action action = () => FileExclusionManager.GetInstance().RequestExclusionData();
            PerformRequest(action, "FileExclusionManager_RequestExclusionData");
        }

        #endregion

        public static void VolumeListManager_RequestData()
        {
            Action action = () => VolumeListManager.GetInstance().RequestData();
            PerformRequest(action, "VolumeListManager_RequestData");
        }

        public static void ConfigManager_RequestData()
        {
            Action action = () => ConfigManager.GetInstance().RequestData();
            PerformRequest(action, "ConfigManager_RequestData");
        }

        public static void ProxyDataManager_RequestData()
        {
            Action action = () => ProxyDataManager.GetInstance().RequestData();
            PerformRequest(action, "ProxyDataManager_RequestData");
        }

        public static void TelemetryManager_RequestConfigData()
        {
            Action action = () => TelemetryManager.GetInstance().RequestConfigData();
            PerformRequest(action, "TelemetryManager_RequestConfigData");
        }

        public static void PerfReportDataManager_RequestHandleFragAverageTime()
        {
            Action action = () => PerfReportDataManager.GetInstance().RequestHandleFragAverageTime();
            PerformRequest(action, "PerfReportDataManager_RequestHandleFragAverageTime");
        }

        public static void PerformanceManager_RequestData()
        {
            Action action = () => PerformanceManager.GetInstance().RequestData();
            PerformRequest(action, "PerformanceManager_RequestData");
        }

        public static void VolumeDataManager_RequestEngineData()
        {
            Action action = () => VolumeDataManager.GetInstance().RequestEngineData();
            PerformRequest(action, "VolumeDataManager_RequestEngineData");
        }

        public static void VolumeDataManager_RequestRwSummaryData(UInt32 days)
        {
            Action action = () => VolumeDataManager.GetInstance().RequestRwSummaryData(days);
            // The day count goes into the label so a timeout or failure log shows which range was
            // requested, e.g. "Days: 7".
            string msg = string.Format("VolumeDataManager_RequestRwSummaryData - Days: {0}", days);
            PerformRequest(action, msg);
        }

        /// <summary>
        /// Issues two independent requests, each with its own task and 30-second watch. Nothing
        /// orders them, so the miscellaneous calls may run before, during or after RequestData.
        /// </summary>
        public static void ProductManager_RequestData()
        {
            Action action = () => ProductManager.GetInstance().RequestData();
            string msg = "ProductManager_RequestData";
            PerformRequest(action, msg);

            // These seven calls run in sequence on one worker thread. If one throws, the calls
            // after it are skipped and the failure is reported under the second label.
            Action action2 = () =>
                {
                    ProductManager.GetInstance().RequestProductExpirationDate();
                    ProductManager.GetInstance().RequestProductInstallDate();
                    ProductManager.GetInstance().RequestFeedbackURL();
                    ProductManager.GetInstance().RequestOnlineStoreURL();
                    ProductManager.GetInstance().RequestCheckForUpdateURL();

                    ProductManager.GetInstance().RequestDashBoardUIDfrgSummaryEnabled();
                    ProductManager.GetInstance().RequestDashBoardRefreshTimeout_sec();
                };

            msg = "ProductManager_Request Registry Data (miscellaneous)";
            PerformRequest(action2, msg);
        }




        public static void ServiceManager_RequestRebootRequired()
        {
            Action action = () => ServiceManager.GetInstance().RequestRebootRequiredData();
            PerformRequest(action, "ServiceaManager_RequestRebootRequired");
        }

        /// <summary>
        /// regKeys is enumerated on the worker thread after this method returns, so changes the
        /// caller makes to it later can affect what is requested.
        /// </summary>
        public static void RegistryManager_RequestRegistryData(ICollection regKeys)
        {
            Action action = () =>
            {
                foreach (var regKey in regKeys)
                {
                    // Each element must be a RegistryData.RegKey. Any other element throws
                    // InvalidCastException, which ends the loop after the keys already requested
                    // and is reported through CheckForTaskTimeout.
                    RegistryManager.GetInstance().RequestRegistryData(((RegistryData.RegKey) regKey).Type, ((RegistryData.RegKey)regKey).Section, ((RegistryData.RegKey)regKey).KeyName);
                }
            };

            PerformRequest(action, "RegistryManager_RequestRegistryData");
        }

        #endregion


        #region TelemetryManager

        public static void TelemetryManager_RequestData()
        {
            Action action = () => TelemetryManager.GetInstance().RequestData();
            PerformRequest(action, "TelemetryManager_RequestData");
        }

        #endregion

        #region DiskHealthManager

        /// <summary>
        /// RequestDiskRawData is called twice in sequence on one worker thread, with log entries
        /// around the calls. The single 30-second limit covers both calls together.
        /// </summary>
        public static void DiskHealthManager_RequestDiskRawData()
        {
            Action action = () =>
                {
                    LogHelper.Log(LogLevel.SVRQST, ">Request Start: DiskHealthManager_RequestDiskRawData");
                    DiskHealthManager.GetInstance().RequestDiskRawData();
                    LogHelper.Log(LogLevel.SVRQST, ">Request Start: DiskHealthManager_RequestDiskRawData");
                    DiskHealthManager.GetInstance().RequestDiskRawData();
                    LogHelper.Log(LogLevel.SVRQST, ">Request End:   DiskHealthManager_RequestDiskRawData");
                };
            PerformRequest(action, "DiskHealthManager_RequestDiskRawData (2 calls)");
        }

        public static void DiskHealthManager_RequestDiskHealthConfigData()
        {
            Action action = () => DiskHealthManager.GetInstance().RequestDiskHealthConfigData();
            PerformRequest(action, "DiskHealthManager_RequestDiskHealthConfigData");
        }

        public static void DiskHealthManager_RequestDiskHealthData()
        {
            Action action = () => DiskHealthManager.GetInstance().RequestDiskHealthData();
            PerformRequest(action, "DiskHealthManager_RequestDiskHealthData");
        }

        /// <summary>
        /// numDays, guid and information are forwarded unchanged; the log label includes none of
        /// them.
        /// </summary>
        public static void DiskHealthManager_RequestAlertHistoryData(uint numDays, string guid, DkUserCtrl.AlertLevel information)
        {
            Action action = () =>
                {
                    DkUserCtrl.DiskHealthManager.GetInstance().RequesAlertHistoryData(numDays, guid, information);
                };
            PerformRequest(action, "DiskHealthManager_RequesAlertHistoryData");
        }


        #endregion
    }

}
