using System.Runtime.InteropServices;
using System.Text;

namespace Zalvodor.Core.Interop
{
    public class NativeMethods
    {
        private NativeMethods()
        {
        }

        /// <summary>
        /// DKRpcInit
        /// </summary>
        /// <param name="computerName"></param>
        /// <param name="nIsRemote"></param>
        /// <returns></returns>
        [DllImport("MRPC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern int DKRpcInit(string computerName, bool nIsRemote);

        /// <summary>
        /// DKRpcRequestDriveData
        /// </summary>
        /// <returns></returns>
        [DllImport("MRPC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern uint DKRpcRequestDriveData();

        /// <summary>
        /// DKRpcStartAnalysis
        /// </summary>
        /// <param name="strVolGUID"></param>
        /// <returns></returns>
        [DllImport("MRPC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern uint DKRpcStartAnalysis([MarshalAs(UnmanagedType.LPWStr), In] string strVolGUID);

        /// <summary>
        /// DKRpcSendServiceCommand
        /// </summary>
        /// <param name="MessageID"></param>
        /// <returns></returns>
        [DllImport("MRPC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern uint DKRpcSendServiceCommand(uint MessageID);

        /// <summary>
        /// DKRpcRequestFragsEliminated
        /// </summary>
        /// <param name="strVolGUID"></param>
        /// <returns></returns>
        [DllImport("MRPC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern uint DKRpcRequestFragsEliminated([MarshalAs(UnmanagedType.LPWStr), In] string strVolGUID);

        /// <summary>
        /// DKRpcRequestRWSystemSummary
        /// </summary>
        /// <param name="rangeDays"></param>
        /// <param name="startFromYesterday"></param>
        /// <returns></returns>
        [DllImport("MRPC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern uint DKRpcRequestRWSystemSummary(uint rangeDays, uint startFromYesterday);

        /// <summary>
        /// DKRpcRequestRWVolumeSummary
        /// </summary>
        /// <param name="strVolGUIDs"></param>
        /// <param name="rangeDays"></param>
        /// <returns></returns>
        [DllImport("MRPC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern uint DKRpcRequestRWVolumeSummary([MarshalAs(UnmanagedType.LPWStr), In] string strVolGUIDs, uint rangeDays);

        /// <summary>
        /// DKRpcRequestRecentlyFraggedFileList
        /// </summary>
        /// <param name="strVolGUIDs"></param>
        /// <returns></returns>
        [DllImport("MRPC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern uint DKRpcRequestRecentlyFraggedFileList([MarshalAs(UnmanagedType.LPWStr), In] string strVolGUIDs);

        /// <summary>
        /// DkRpcSaveSchedule
        /// </summary>
        /// <param name="szConfigXml"></param>
        /// <returns></returns>
        [DllImport("MRPC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern uint DkRpcSaveSchedule([MarshalAs(UnmanagedType.LPWStr), In] string szConfigXml);

        /// <summary>
        /// DKRpcSendVolumeCommand
        /// </summary>
        /// <param name="MessageID"></param>
        /// <param name="strVolGUID"></param>
        /// <returns></returns>
        [DllImport("MRPC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern uint DKRpcSendVolumeCommand(uint MessageID, [MarshalAs(UnmanagedType.LPWStr), In] string strVolGUID);

        /// <summary>
        /// DKRpcRequestRegistryData
        /// </summary>
        /// <param name="type"></param>
        /// <param name="regPath"></param>
        /// <param name="regKey"></param>
        /// <returns></returns>
        [DllImport("MRPC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern uint DKRpcRequestRegistryData(uint type, [MarshalAs(UnmanagedType.LPWStr), In] string regPath, [MarshalAs(UnmanagedType.LPWStr), In] string regKey);

        /// <summary>
        /// DKRpcSaveRegistryData
        /// </summary>
        /// <param name="type"></param>
        /// <param name="regPath"></param>
        /// <param name="regKey"></param>
        /// <param name="dWordValue"></param>
        /// <param name="strvalue"></param>
        /// <returns></returns>
        [DllImport("MRPC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern uint DKRpcSaveRegistryData(uint type, [MarshalAs(UnmanagedType.LPWStr), In] string regPath, [MarshalAs(UnmanagedType.LPWStr), In] string regKey, uint dWordValue, [MarshalAs(UnmanagedType.LPWStr), In] string strvalue);

        /// <summary>
        /// DKRpcSendMultiVolumeCommand
        /// </summary>
        /// <param name="MessageID"></param>
        /// <param name="strVolGUID"></param>
        /// <returns></returns>
        [DllImport("MRPC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern uint DKRpcSendMultiVolumeCommand(uint MessageID, [MarshalAs(UnmanagedType.LPWStr), In] string strVolGUID);

        /// <summary>
        /// DKRpcSaveGeneralConfig
        /// </summary>
        /// <param name="AutoCheckWeekly"></param>
        /// <param name="EnablePromotion"></param>
        /// <param name="PromotionType"></param>
        /// <param name="LogSvcStartStop"></param>
        /// <param name="LogDfrgStartStop"></param>
        /// <param name="LogVolInfo"></param>
        /// <param name="LogFileInfo"></param>
        /// <param name="LogDirectoryInfo"></param>
        /// <param name="LogPageFileInfo"></param>
        /// <param name="LogMFTInfo"></param>
        /// <param name="LogOpsManagerInfo"></param>
        /// <param name="EnablePowerManagement"></param>
        /// <param name="VssOptionManual"></param>
        /// <param name="VssOptionAuto"></param>
        /// <param name="ShowVSSOptionDialog"></param>
        /// <param name="CollectPerfDataNow"></param>
        /// <param name="EnableDailyDataCollection"></param>
        /// <param name="DataCollectSizeMB"></param>
        /// <param name="AutoDefragOption"></param>
        /// <param name="Auto2DefragOption"></param>
        /// <param name="ManualDefragOption"></param>
        /// <param name="TVEAutoDefragOption"></param>
        /// <param name="TVEAuto2DefragOption"></param>
        /// <param name="TVEManualDefragOption"></param>
        /// <param name="TveDefragOption"></param>
        /// <param name="NewVolEnableAutoDefrag"></param>
        /// <param name="NewVolEnableIntelliwrite"></param>
        /// <param name="EnableDirConsolidation"></param>
        /// <param name="AdminPermissionEnable"></param>
        /// <returns></returns>
        [DllImport("MRPC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern uint DKRpcSaveGeneralConfig(bool AutoCheckWeekly, bool EnablePromotion, uint PromotionType, bool LogSvcStartStop, bool LogDfrgStartStop, bool LogVolInfo, bool LogFileInfo, bool LogDirectoryInfo, bool LogPageFileInfo, bool LogMFTInfo, bool LogOpsManagerInfo, bool EnablePowerManagement, uint VssOptionManual, uint VssOptionAuto, bool ShowVSSOptionDialog, bool CollectPerfDataNow, bool EnableDailyDataCollection, uint DataCollectSizeMB, uint AutoDefragOption, uint Auto2DefragOption, uint ManualDefragOption, uint TVEAutoDefragOption, uint TVEAuto2DefragOption, uint TVEManualDefragOption, uint TveDefragOption, bool NewVolEnableAutoDefrag, bool NewVolEnableIntelliwrite, bool EnableDirConsolidation, bool AdminPermissionEnable);

        /// <summary>
        /// DKRpcRequestJobLogData
        /// </summary>
        /// <param name="strVolGUIDs"></param>
        /// <param name="NumberOfDays"></param>
        /// <param name="StartYear"></param>
        /// <param name="StartMonth"></param>
        /// <param name="StartDay"></param>
        /// <returns></returns>
        [DllImport("MRPC.dll", EntryPoint = "DKRpcRequestJobLogData", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern uint RequestJobLogData([MarshalAs(UnmanagedType.LPWStr), In] string strVolGUIDs, uint NumberOfDays, uint StartYear, uint StartMonth, uint StartDay);

        /// <summary>
        /// DKRpcRequestGraphData
        /// </summary>
        /// <param name="strVolGUID"></param>
        /// <param name="ViewBy"></param>
        /// <param name="GraphRange"></param>
        /// <returns></returns>
        [DllImport("MRPC.dll", EntryPoint = "DKRpcRequestGraphData", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern uint RequestGraphData([MarshalAs(UnmanagedType.LPWStr), In] string strVolGUID, uint ViewBy, uint GraphRange);

        /// <summary>
        /// DKRpcSaveProxyData
        /// </summary>
        /// <param name="strAddress"></param>
        /// <param name="strPort"></param>
        /// <param name="strUserName"></param>
        /// <param name="strPassword"></param>
        /// <param name="bRequireAuthentication"></param>
        /// <param name="bUseProxy"></param>
        /// <param name="bByPassLocal"></param>
        /// <returns></returns>
        [DllImport("MRPC.dll", EntryPoint = "DKRpcSaveProxyData", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern uint SaveProxyData([MarshalAs(UnmanagedType.LPWStr), In] string strAddress, [MarshalAs(UnmanagedType.LPWStr), In] string strPort, [MarshalAs(UnmanagedType.LPWStr), In] string strUserName,
            [MarshalAs(UnmanagedType.LPWStr), In] string strPassword, bool bRequireAuthentication, bool bUseProxy, bool bByPassLocal);

        /// <summary>
        /// DKRpcRequestDirContent
        /// </summary>
        /// <param name="strVolGUID"></param>
        /// <returns></returns>
        [DllImport("MRPC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern uint DKRpcRequestDirContent([MarshalAs(UnmanagedType.LPWStr), In] string strVolGUID);

        /// <summary>
        /// DKRpcSaveExcludedItems
        /// </summary>
        /// <param name="listTxt"></param>
        /// <returns></returns>
        [DllImport("MRPC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern uint DKRpcSaveExcludedItems([MarshalAs(UnmanagedType.LPWStr), In] string listTxt);

        /// <summary>
        /// DKRpcSendActivationCode
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        [DllImport("MRPC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern uint DKRpcSendActivationCode([MarshalAs(UnmanagedType.LPWStr), In] string code);

        /// <summary>
        /// DKRpcSendCdKey
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        [DllImport("MRPC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern uint DKRpcSendCdKey([MarshalAs(UnmanagedType.LPWStr), In] string code);

        /// <summary>
        /// DKRpcSendActivationUserResponse
        /// </summary>
        /// <param name="DoActivateNow"></param>
        /// <param name="HoursTillNextReminder"></param>
        /// <returns></returns>
        [DllImport("MRPC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern uint DKRpcSendActivationUserResponse(bool DoActivateNow, int HoursTillNextReminder);

        /// <summary>
        /// DKRpcRequestIFAASTFile
        /// </summary>
        /// <param name="VolumeList"></param>
        /// <returns></returns>
        [DllImport("MRPC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern uint DKRpcRequestIFAASTFile([MarshalAs(UnmanagedType.LPWStr), In] string VolumeList);

        /// <summary>
        /// DKRpcSaveIFAASTfile
        /// </summary>
        /// <param name="FileList"></param>
        /// <returns></returns>
        [DllImport("MRPC.dll", EntryPoint = "DKRpcSaveIFAASTfile", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern uint DKRpcSaveIFAASFile([MarshalAs(UnmanagedType.LPWStr), In] string FileList);

        /// <summary>
        /// DKRpcEncryptPwd
        /// </summary>
        /// <param name="EncryptedString"></param>
        /// <param name="plainText"></param>
        /// <returns></returns>
        [DllImport("MRPC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern uint DKRpcEncryptPwd([MarshalAs(UnmanagedType.LPWStr), Out] StringBuilder EncryptedString, [MarshalAs(UnmanagedType.LPWStr), In] string plainText);

        /// <summary>
        /// DKRpcRequestHandleFragAverageTime
        /// </summary>
        /// <param name="rangeDays"></param>
        /// <returns></returns>
        [DllImport("MRPC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern uint DKRpcRequestHandleFragAverageTime(uint rangeDays);

        /// <summary>
        /// DKRpcSetDispDimensions
        /// </summary>
        /// <param name="strVolGUID"></param>
        /// <param name="AnalyzeClusterFactor"></param>
        /// <param name="DefragClusterFactor"></param>
        /// <returns></returns>
        [DllImport("MRPC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern uint DKRpcSetDispDimensions([MarshalAs(UnmanagedType.LPWStr), In] string strVolGUID, uint AnalyzeClusterFactor, uint DefragClusterFactor);

        /// <summary>
        /// DKRpcUpdateVolumeState
        /// </summary>
        /// <param name="strVolGUID"></param>
        /// <param name="SSDState"></param>
        /// <returns></returns>
        [DllImport("MRPC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern uint DKRpcUpdateVolumeState([MarshalAs(UnmanagedType.LPWStr), In] string strVolGUID, bool SSDState);

        /// <summary>
        /// DKRpcRequestDashboardData
        /// </summary>
        /// <param name="dayType"></param>
        /// <param name="startGMTTime"></param>
        /// <param name="endGMTTime"></param>
        /// <param name="hourType"></param>
        /// <param name="startHour"></param>
        /// <param name="endHour"></param>
        /// <param name="peakType"></param>
        /// <returns></returns>
        [DllImport("MRPC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern uint DKRpcRequestDashboardData(int dayType, ulong startGMTTime, ulong endGMTTime, int hourType,
            int startHour, int endHour, int peakType);

        /// <summary>
        /// DKRpcAddLicense
        /// </summary>
        /// <param name="strLicenseFileName"></param>
        /// <returns></returns>
        [DllImport("MRPC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern uint DKRpcAddLicense([MarshalAs(UnmanagedType.LPWStr), In] string strLicenseFileName);
    }
}
