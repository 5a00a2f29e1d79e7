using System;
using Zalvodor.Core.Interop;

namespace Zalvodor.Core
{
    public enum ServiceConnectionState
    {
        Undefined = 0,
        CONNECTION_EXISTS = 1,
        CONNECTION_EXISTS_REMOTE = 2,
        CONNECTION_SUCCESS = 3,
        PREEMPT_RUSURE = 4,
        IncompatibleVersion = 5,
    }
    public enum RPCCommandIDs
    {
        ID_RECEIVE_GROUP_POLICY_DATA = 8993, // 0x000022E1
        ID_REQUEST_GROUP_POLICY_DATA = 8994, // 0x000022E2
        ID_AL_CMD_REGSERVER = 9010, // 0x0000234A
        ID_AL_CMD_SETSCHEDULE = 9011, // 0x0000234B
        ID_AL_CMD_UPDATE_LICENSE = 9012, // 0x0000234C
        ID_AL_CMD_ADD_LICENSE = 9013, // 0x0000234D
        ID_AL_CMD_REMOVE_LICENSE = 9014, // 0x0000234E
        ID_AL_CMD_UNREGSERVER = 9015, // 0x0000234F
        ID_AL_CMD_LICENSE_CTL = 9016, // 0x00002350
        ID_AL_CMD_SET_DEFRAG_METHOD = 9017, // 0x00002351
        ID_AL_CMD_SET_DEFRAG_PRIORITY = 9018, // 0x00002352
        ID_AL_CMD_NOOP = 9019, // 0x00002353
        ID_AL_CMD_SET_SCHD_XML = 9020, // 0x00002354
        ID_AL_CMD_SILENT_ACTIVATION = 9021, // 0x00002355
        ID_AL_CMD_SET_PROXY_ACT_SERVER = 9022, // 0x00002356
        ID_AL_CMD_SET_ACTIVATION_CODE = 9023, // 0x00002357
        ID_AL_CMD_GET_ACTIVATION_DATA = 9024, // 0x00002358
        ID_AL_CMD_SET_VSS_OPTIONS = 9025, // 0x00002359
        ID_AL_CMD_ASSIGN_NEW_LICENSE = 9026, // 0x0000235A
        ID_SERVICE_ENGINE_MSG = 9400, // 0x00002478
        ID_SERVICE_TO_ENGINE_MSG = 9401, // 0x00002479
        ID_CONNECTION_EXISTS = 9404, // 0x0000247C
        ID_CONNECTION_SUCCESS = 9405, // 0x0000247D
        ID_RECEIVE_SERVICE_ERROR = 9406, // 0x0000247E
        ID_CONNECTION_EXISTS_REMOTE = 9407, // 0x0000247F
        ID_REMOTE_PREEMPT = 9408, // 0x00002480
        ID_LOCAL_PREEMPTED = 9409, // 0x00002481
        ID_PREEMPT_RUSURE = 9410, // 0x00002482
        ID_PREEMPT_YES = 9411, // 0x00002483
        ID_RECEIVE_INITIAL_DRIVE_LETTER = 9430, // 0x00002496
        ID_SAVE_INITIAL_DRIVE_LETTER = 9431, // 0x00002497
        ID_SAVE_AUTO_ANALYSIS_OPTION = 9450, // 0x000024AA
        ID_REQUEST_AUTO_ANALYSIS_OPTION = 9451, // 0x000024AB
        ID_SAVE_POPUP_WINDOW_OPTION = 9452, // 0x000024AC
        ID_REQUEST_POPUP_WINDOW_OPTION = 9453, // 0x000024AD
        ID_SAVE_PRDATAFILE_SIZE_LIMIT = 9454, // 0x000024AE
        ID_REQUEST_PRDATAFILE_SIZE_LIMIT = 9455, // 0x000024AF
        ID_REQUEST_UPDATE_OPTIONS = 9456, // 0x000024B0
        ID_SAVE_UPDATE_OPTIONS = 9457, // 0x000024B1
        ID_RECEIVE_AUTO_ANALYSIS_OPTION = 9458, // 0x000024B2
        ID_RECEIVE_WINDOW_POPUP_OPTION = 9459, // 0x000024B3
        ID_RECEIVE_PRDATAFILE_SIZE_LIMIT = 9460, // 0x000024B4
        ID_RECEIVE_UPDATE_OPTIONS = 9461, // 0x000024B5
        ID_REQUEST_JOB_LOG_DATA = 9462, // 0x000024B6
        ID_RECEIVE_JOB_LOG_DATA = 9463, // 0x000024B7
        ID_REQUEST_GRAPH_DATA = 9464, // 0x000024B8
        ID_RECEIVE_GRAPH_DATA = 9465, // 0x000024B9
        ID_CHECK_FOR_UPDATES = 9466, // 0x000024BA
        ID_RECEIVE_UPDATES_STATUS = 9467, // 0x000024BB
        ID_REQUEST_UPDATES_PAGE_DATA = 9468, // 0x000024BC
        ID_RECEIVE_IFAAST_PROGRESS = 9469, // 0x000024BD
        ID_START_IFAAST_MEASUREMENT = 9470, // 0x000024BE
        ID_STOP_IFAAST_MEASUREMENT = 9471, // 0x000024BF
        ID_SAVE_REMIND_ME_LATER_OPTIONS = 9472, // 0x000024C0
        ID_REQUEST_DATA_COLLECTION_PROPERTY = 9473, // 0x000024C1
        ID_SAVE_DATA_COLLECTION_PROPERTY = 9474, // 0x000024C2
        ID_RECEIVE_COLLECTION_DATA_PROPERTY = 9475, // 0x000024C3
        ID_REQUEST_GEN_JOB_PROPERTY_DATA = 9476, // 0x000024C4
        ID_RECEIVE_GEN_JOB_PROPERTY_DATA = 9477, // 0x000024C5
        ID_REQUEST_IFAAST_SUPPORT_LIST = 9478, // 0x000024C6
        ID_RECEIVE_IFAAST_SUPPORT_LIST = 9479, // 0x000024C7
        ID_REQUEST_IFAAST_IMPROVEMENT_DATA = 9480, // 0x000024C8
        ID_RECEIVE_IFAAST_IMPROVEMENT_DATA = 9481, // 0x000024C9
        ID_AL_CMD_SET_ADMIN_PERMISSION = 9482, // 0x000024CA
        ID_RECEIVE_ADMIN_PERMISSION = 9483, // 0x000024CB
        ID_SAVE_ADMIN_PERMISSION_OPTIONS = 9484, // 0x000024CC
        ID_RECEIVE_DELETED_JOB_LOG_DATA = 9485, // 0x000024CD
        ID_REQUEST_DIR_CONTENT_DATA = 9486, // 0x000024CE
        ID_RECEIVE_DIR_CONTENT_DATA = 9487, // 0x000024CF
        ID_REQUEST_DRIVE_LIST = 9488, // 0x000024D0
        ID_RECEIVE_DRIVE_LIST = 9489, // 0x000024D1
        ID_SAVE_IFAAST_FILE_DATA = 9490, // 0x000024D2
        ID_REQUEST_IFAAST_FILE_DATA = 9491, // 0x000024D3
        ID_RECEIVE_IFAAST_FILE_DATA = 9492, // 0x000024D4
        ID_REQUEST_IFAAST_FILE_SELECTION_ENABLED = 9493, // 0x000024D5
        ID_RECEIVE_IFAAST_FILE_SELECTION_ENABLED = 9494, // 0x000024D6
        ID_SAVE_IFAAST_FILE_SELECTION_ENABLED = 9495, // 0x000024D7
        ID_RECEIVE_CONFLICT_FILE_DATA = 9496, // 0x000024D8
        ID_DISPLAY_IFAAST_NUM_FILES_ERROR = 9497, // 0x000024D9
        ID_DISPLAY_IFAAST_FILES_SIZE_ERROR = 9498, // 0x000024DA
        ID_IFAAST_DELETE_FILE = 9499, // 0x000024DB
        ID_REQUEST_DIR_CONSOLIDATION_OPTION = 9500, // 0x000024DC
        ID_RECEIVE_DIR_CONSOLIDATION_OPTION = 9501, // 0x000024DD
        ID_SAVE_ACTIVATE_NOW_DATA = 9502, // 0x000024DE
        ID_BRINGUP_ACTIVATION_WINDOW = 9503, // 0x000024DF
    }

    public enum LogLevel
    {
        None = 0,
        Always = 1,
        Error = 2,
        Warning = 3,
        Info = 4,
        Debug = 5,
        Api = 6,
        SVRQST = 7,
        Performance = 8,
        REGISTRIES = 9,
        Full = 10,
    }

    public delegate void UIUpdateEventHandler(object sender, DkUIEventArgs e);

    /// <summary>
    /// Main communication manager between the UI and the server
    /// </summary>
    public class RpcCommMgr
    {
        #region Delgates Events and Static vars

        private static UIUpdateEventHandler UIUpdateEvent;
        public static event UIUpdateEventHandler UIUpdate
        {
            add
            {
                UIUpdateEventHandler previousHandler;
                UIUpdateEventHandler currentHandler = UIUpdateEvent;
                do
                {
                    previousHandler = currentHandler;
                    UIUpdateEventHandler combinedHandler = (UIUpdateEventHandler)Delegate.Combine(previousHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref UIUpdateEvent, combinedHandler, previousHandler);
                }
                while (currentHandler != previousHandler);
            }
            remove
            {
                UIUpdateEventHandler previousHandler;
                UIUpdateEventHandler currentHandler = UIUpdateEvent;
                do
                {
                    previousHandler = currentHandler;
                    UIUpdateEventHandler remainingHandler = (UIUpdateEventHandler)Delegate.Remove(previousHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref UIUpdateEvent, remainingHandler, previousHandler);
                }
                while (currentHandler != previousHandler);
            }
        }

        #endregion

        #region Private and Public Members

        private static IntPtr _HandlecallbackForm = IntPtr.Zero;
        private const uint LEGACY_ERROR = 203u;

        /// <summary>
        /// External Interface for the Connection state
        /// </summary>
        public ServiceConnectionState ConnectionState { get; set; }

        public void RegisterWindowForCallback(IntPtr callBkForm)
        {
            _HandlecallbackForm = callBkForm;
        }
        /// <summary>
        /// Raise Event to End user/UI
        /// </summary>
        /// <param name="cmdId"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private static bool RaiseUIEvent(uint cmdId, string data)
        {
            UIUpdateEventHandler handler = UIUpdateEvent;
            if (handler != null)
            {
                LogHelper.Log($"RaiseUIEvent: cmdId={cmdId}");
                handler(null, new DkUIEventArgs(cmdId, data));
            }
            return true;
        }

        // Super rpc Communication manager instance
        private static RpcCommMgr _rpcCommInst = null;

        // remote or local computer name (connection to engine)
        private string _computerName = "";

        /// <summary>
        /// External Interface for the computer name
        /// </summary>
        public string ComputerName
        {
            get
            {
                return _computerName;
            }
            set
            {
                _computerName = value;
            }
        }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public RpcCommMgr()
        {
        }
        /// <summary>
        /// Singleton instrance
        /// </summary>
        /// <returns></returns>
        public static RpcCommMgr GetInstance()
        {
            if (_rpcCommInst == null)
            {
                _rpcCommInst = new RpcCommMgr();
            }
            return _rpcCommInst;
        }

        /// <summary>
        /// Initialization code to init rpc connection to engine
        /// </summary>
        /// <param name="bIsRemote"></param>
        public uint Init(bool bIsRemote)
        {
            return (uint)NativeMethods.DKRpcInit(_computerName, bIsRemote);
        }

        /// <summary>
        /// Indicates that the data request is to get the list of volumes etc for first time after successfull connection
        /// </summary>
        /// <returns></returns>
        public uint RequestDriveData()
        {
            return NativeMethods.DKRpcRequestDriveData();
        }
        /// <summary>
        /// Starts the analysis of the given volume
        /// </summary>
        /// <param name="strVolGUID"></param>
        public uint StartAnalysis(string strVolGUID)
        {
            return NativeMethods.DKRpcStartAnalysis(strVolGUID);
        }

        public uint SendServiceCommand(uint MessageID)
        {
            return NativeMethods.DKRpcSendServiceCommand(MessageID);
        }

        /// <summary>
        /// Introductionary step in the page used to request the fragmentation data. This is synchronous
        /// </summary>
        /// <param name="VolumeGUID"></param>
        public uint RequestVolFragData(string strVolGUID)
        {
            return NativeMethods.DKRpcRequestFragsEliminated(strVolGUID);
        }

        /// <summary>
        /// Requests the read/write summary of the system
        /// </summary>
        /// <returns></returns>
        public uint RequestRWSystemSummary(uint rangeDays,uint startFromYesterday)
        {
            return NativeMethods.DKRpcRequestRWSystemSummary(rangeDays,startFromYesterday);
        }

        /// <summary>
        /// Requests the read/write summary of the given volumes
        /// </summary>
        /// <returns></returns>
        public uint RequestRWVolumeSummary(string strVolList,uint rangeDays)
        {
            return NativeMethods.DKRpcRequestRWVolumeSummary(strVolList, rangeDays);
        }

        /// <summary>
        /// Requests the list of recently fragmented files on the given volumes
        /// </summary>
        /// <returns></returns>
        public uint RequestRecentlyFraggedFileList(string strVolLst)
        {
            return NativeMethods.DKRpcRequestRecentlyFraggedFileList(strVolLst);
        }

        /// <summary>
        /// This is used to Save the changes made to schedule page
        /// </summary>
        /// <param name="szConfigXml"></param>
        /// <returns></returns>
        public uint DkRpcSaveSchedule(string szConfigXml)
        {
            return NativeMethods.DkRpcSaveSchedule(szConfigXml);
        }

        /// <summary>
        /// This is the generic method for sending a command to the engine. sending a single volume guid
        /// </summary>
        /// <param name="uCommand"></param>
        /// <param name="strVolGUID"></param>
        /// <returns></returns>
        public uint DKRpcSendVolumeCommand(uint uCommand, string strVolGUID)
        {
            return NativeMethods.DKRpcSendVolumeCommand(uCommand, strVolGUID);
        }

        /// <summary>
        /// This is the generic method for sending a command to the engine for multiple volumes
        /// </summary>
        /// <param name="uCommand"></param>
        /// <param name="strVolGUID"></param>
        /// <returns></returns>
        public uint DKRpcSendMultiVolumeCommand(uint uCommand, string strVolGUID)
        {
            return NativeMethods.DKRpcSendMultiVolumeCommand(uCommand, strVolGUID);
        }

        /// <summary>
        /// function that the server calls to give us the data. The way the server knows
        /// which callback to call is by the function name itself. currently defrag data 
        /// </summary>
        /// <param name="pcstrComputerName"></param>
        /// <param name="uSize"></param>
        /// <param name="pData"></param>
        public static void CallBack(string ComputerName, UInt32 uSize, byte[] pData)
        {
            if (pData.Length != uSize)
            {
                throw new Exception("Data size mismatch");
            }
        }

        /// <summary>
        /// function that the server calls to give us the data. The way the server knows
        /// which callback to call is by the function name itself. afrag data for now 
        /// </summary>
        /// <param name="pcstrComputerName"></param>
        /// <param name="uSize"></param>
        /// <param name="pData"></param>
        public static void CallBack(string ComputerName, uint cmdId, string xmlData)
        {
            switch ((RPCCommandIDs)cmdId)
            {
                case RPCCommandIDs.ID_CONNECTION_SUCCESS: GetInstance().ConnectionState = ServiceConnectionState.CONNECTION_SUCCESS; break;
                case RPCCommandIDs.ID_CONNECTION_EXISTS: GetInstance().ConnectionState = ServiceConnectionState.CONNECTION_EXISTS; break;
                case RPCCommandIDs.ID_CONNECTION_EXISTS_REMOTE: GetInstance().ConnectionState = ServiceConnectionState.CONNECTION_EXISTS_REMOTE; break;
                case RPCCommandIDs.ID_PREEMPT_RUSURE: GetInstance().ConnectionState = ServiceConnectionState.PREEMPT_RUSURE; break;
                case RPCCommandIDs.ID_RECEIVE_SERVICE_ERROR: GetInstance().ConnectionState = ServiceConnectionState.IncompatibleVersion; break;
            }
            RaiseUIEvent(cmdId, xmlData);
        }

        /// <summary>
        /// Registry
        /// </summary>
        /// <param name="regPath"></param>
        /// <param name="regKey"></param>
        /// <param name="dWord"></param>
        /// <returns></returns>
        public uint RequestRegistryData(UInt32 type, string regPath, string regKey)
        {
            return NativeMethods.DKRpcRequestRegistryData(type, regPath, regKey);
        }

        public uint SaveRegistryData(UInt32 type, string regPath, string regKey, UInt32 dWord, string strvalue)
        {
            return NativeMethods.DKRpcSaveRegistryData(type, regPath, regKey, dWord, strvalue);
        }

        /// <summary>
        /// Saving General and Auto Manual Configurations
        /// </summary>
        /// <param name="currentConfig"></param>
        /// <returns></returns>
        public uint DKRpcSaveConfigurations(DKConfig currentConfig)
        {
            uint result = NativeMethods.DKRpcSaveGeneralConfig(
                currentConfig.AutoCheckWeekly,
                currentConfig.EnablePromotion,
                (uint)currentConfig.PromotionType,
                currentConfig.LogSvcStartStop,
                currentConfig.LogDfrgStartStop,
                currentConfig.LogVolInfo,
                currentConfig.LogFileInfo,
                currentConfig.LogDirectoryInfo,
                currentConfig.LogPageFileInfo,
                currentConfig.LogMFTInfo,
                currentConfig.LogOpsManagerInfo,
                currentConfig.EnablePowerManagement,
                (uint)currentConfig.VssOptionManual,
                (uint)currentConfig.VssOptionAuto,
                currentConfig.ShowVSSOptionDialog,
                currentConfig.CollectPerfDataNow,
                currentConfig.EnableDailyDataCollection,
                (uint)currentConfig.DataFileSizeMB,
                (uint)currentConfig.AutoDefragOption,
                (uint)currentConfig.Auto2DefragOption,
                (uint)currentConfig.ManualDefragOption,
                (uint)currentConfig.TVEAutoDefragOption,
                (uint)currentConfig.TVEAuto2DefragOption,
                (uint)currentConfig.TVEManualDefragOption,
                (uint)currentConfig.TveDefragOption,
                currentConfig.NewVolEnableAutoDefrag,
                currentConfig.NewVolEnableIntelliwrite,
                currentConfig.EnableDirConsolidation,
                currentConfig.AdminPermissionEnable);
            if (result == LEGACY_ERROR)
            {
                result = 0;
            }
            return result;
        }
        
        /// <summary>
        /// Introductionary step in the page used to request the log list based on date. This is synchronous
        /// </summary>
        /// <param name="strVolGUID"></param>
        public uint RequestJobLogData(string strVolGUID, uint NumberOfDays, uint StartYear, uint StartMonth, uint StartDays)
        {
            return NativeMethods.RequestJobLogData(strVolGUID, NumberOfDays, StartYear, StartMonth, StartDays);
        }

        /// <summary>
        /// Introductionary step in the page used to request the graph data
        /// </summary>
        /// <param name="strVolGUID"></param>
        public uint RequestGraphData(string strVolGUID, uint ViewBy, uint GraphRange)
        {
            return NativeMethods.RequestGraphData(strVolGUID, ViewBy, GraphRange);
        }

        //Proxy Settings
        public uint SaveProxyData(string strAddress, string strPort, string strUserName, string strPassword, bool bRequireAuthentication, bool bUseProxy, bool bByPassLocal)
        {
            return NativeMethods.SaveProxyData(strAddress, strPort, strUserName, strPassword, bRequireAuthentication, bUseProxy, bByPassLocal);
        }

        /// <summary>
        /// Introductionary step in the page used to request the directory browse content. 
        /// </summary>
        /// <param name="path"></param>
        public uint RequestDirContent(string path)
        {
            return NativeMethods.DKRpcRequestDirContent(path);
        }

        //Save excluded Volumes
        public uint SaveExcludedItems(string listItems)
        {
            return NativeMethods.DKRpcSaveExcludedItems(listItems);
        }

        // send the activation code, returns job status ID
        public uint SendActivationCode(string code)
        {
            return NativeMethods.DKRpcSendActivationCode(code);
        }

        // send the cd key
        public uint SendCdKey(string cdKey)
        {
            return NativeMethods.DKRpcSendCdKey(cdKey);
        }

        // send the respose of the do we activate question   
        public uint SendActivationUserResponse(bool DoActivateNow, int HoursTillNextReminder)
        {
            return NativeMethods.DKRpcSendActivationUserResponse(DoActivateNow, HoursTillNextReminder);
        }

        public uint RequestIFAASTFile(string VolumeList)
        {
            return NativeMethods.DKRpcRequestIFAASTFile(VolumeList);
        }

        public uint SaveIFAASFile(string FileList)
        {
            return NativeMethods.DKRpcSaveIFAASFile(FileList);
        }

        public uint EncryptPwd(System.Text.StringBuilder EncryptedString, string plainText)
        {
            return NativeMethods.DKRpcEncryptPwd(EncryptedString, plainText);
        }

        /// <summary>
        /// Introductionary step used to request the 'Handle Frag' average time spent. 
        /// </summary>
        /// <param name="rangeDays"></param>
        public uint RequestHandleFragAverageTime(uint rangeDays)
        {
            return NativeMethods.DKRpcRequestHandleFragAverageTime(rangeDays);
        }
        /// <summary>
        /// Introductionary step used to Set the Dispaly Dimensions
        /// </summary>
        public uint SetDispDimensions(string strVolGUID, uint AnalyzeClusterFactor, uint DefragClusterFactor)
        {
            return NativeMethods.DKRpcSetDispDimensions(strVolGUID, AnalyzeClusterFactor, DefragClusterFactor);
        }
        /// <summary>
        /// Updates the flags for powercfg(HDD/SDD) on the given volumes based on the Display state of their control
        /// </summary>
        /// <param name="VolumeList">list of volumeIDs whose flag need to be updated
        /// SSDState - represents the SSDstate based on their check box.</param>
        /// <returns></returns>
        public uint DKRpcUpdateVolumeState(string VolumeList, bool SSDState)
        {
            return NativeMethods.DKRpcUpdateVolumeState(VolumeList, SSDState);
        }

        /// <summary>
        /// Introductionary step in the page used to request the fragmentation data based on the selected inputs This is synchronous
        /// </summary>
        public uint RequestDashboardData(int dayType, ulong startGMTTime, ulong endGMTTime, int hourType, int startHour, int endHour, int peakType)
        {
            return NativeMethods.DKRpcRequestDashboardData(dayType, startGMTTime, endGMTTime, hourType, startHour, endHour, peakType);
        }

        /// <summary>
        /// Adds the given license file to engine's DB (copies the file to ST - 
        /// it gets all the license info obtained from file to DB)
        /// </summary>
        /// <param name="licenseFileName"></param>
        public uint AddLicense(string licenseFileName)
        {
            return NativeMethods.DKRpcAddLicense(licenseFileName);
        }
    }
}
