/*
 * Holds configuration values in memory: feature switches, logging switches, defrag option codes,
 * data-collection limits and group-policy flags. Apart from the one linked setter described below,
 * nothing here validates, loads or saves the values. Many property names and their order match the
 * parameters of NativeMethods.DKRpcSaveGeneralConfig, which takes uint where this class uses int,
 * so a caller passing these values must convert them.
 */
namespace Zalvodor.Core.Interop
{
    public class DKConfig
    {
        private int _tveBeforeAndAfterAnalysis;

        /// <summary>
        /// The numbers are given explicitly, so changing one changes the integer that any cast or
        /// conversion of the value produces.
        /// </summary>
        public enum FragmentationMitigationMethod
        {
            PreventAndEliminate = 0,
            Prevent = 1,
            Extensive = 2
        }

        public enum SpaceReclamationMethod
        {
            NotifyStorageManager = 0,
            ZeroBlocks = 1,
            UseBoth = 2
        }

        /// <summary>
        /// Sets only the values that need a non-default start. Every bool not listed here starts
        /// false and every int not listed starts 0. The flags ending in GP start false.
        /// </summary>
        public DKConfig()
        {
            AdminPermissionEnable = true;
            EnableDirConsolidation = true;
            NewVolEnableIntelliwrite = true;
            FragmentationMitigation = FragmentationMitigationMethod.PreventAndEliminate;
            NewVolEnableAutoDefrag = true;
            IsImprovedCachingEnabled = true;
            SpaceReclamationOption = SpaceReclamationMethod.NotifyStorageManager;
            DataPurgePeriodMonths = 24;
            DataFileSizeMB = 6;
            VssOptionAuto = 0;
            VssOptionManual = 0;
            PromotionType = PROMO_TYPE.BothVLAndIndividual;
            IntelliMemoryIsGP = false;
            FragEliminationIsGP = false;
            SpaceReclamationIsGP = false;
            SystemMonitorIsGP = false;
        }

        public bool AutoCheckWeekly { get; set; }

        public bool EnablePromotion { get; set; }

        public PROMO_TYPE PromotionType { get; set; }

        public bool LogSvcStartStop { get; set; }

        public bool LogDfrgStartStop { get; set; }

        public bool LogVolInfo { get; set; }

        public bool LogFileInfo { get; set; }

        public bool LogDirectoryInfo { get; set; }

        public bool LogPageFileInfo { get; set; }

        public bool LogMFTInfo { get; set; }

        public bool LogOpsManagerInfo { get; set; }

        public bool EnablePowerManagement { get; set; }

        public int VssOptionManual { get; set; }

        public int VssOptionAuto { get; set; }

        public bool ShowVSSOptionDialog { get; set; }

        public bool CollectPerfDataNow { get; set; }

        public bool EnableDailyDataCollection { get; set; }

        public int DataFileSizeMB { get; set; }

        public int DataPurgePeriodMonths { get; set; }

        /// <summary>
        /// Setting this also copies the value into TveDefragOption. Setting TveDefragOption
        /// directly afterwards does not change this property, so the two can differ. For example,
        /// set this to 3, then set TveDefragOption to 1: this still returns 3.
        /// </summary>
        public int TVEBeforeAndAfterAnalysis
        {
            get
            {
                return _tveBeforeAndAfterAnalysis;
            }
            set
            {
                _tveBeforeAndAfterAnalysis = value;
                TveDefragOption = _tveBeforeAndAfterAnalysis;
            }
        }

        public int AutoDefragOption { get; set; }

        public int Auto2DefragOption { get; set; }

        public int ManualDefragOption { get; set; }

        public int TVEAutoDefragOption { get; set; }

        public int TVEAuto2DefragOption { get; set; }

        public int TVEManualDefragOption { get; set; }

        public int TveDefragOption { get; set; }

        public bool NewVolEnableAutoDefrag { get; set; }

        public bool NewVolEnableIntelliwrite { get; set; }

        public bool EnableDirConsolidation { get; set; }

        public bool AdminPermissionEnable { get; set; }

        public bool IsImprovedCachingEnabled { get; set; }

        public FragmentationMitigationMethod FragmentationMitigation { get; set; }

        public bool AutomaticallyReclaimSpace { get; set; }

        public bool IsUpdatesAndUpgradesEnabled { get; set; }

        public SpaceReclamationMethod SpaceReclamationOption { get; set; }

        public bool IntelliMemoryIsGP { get; set; }

        public bool FragEliminationIsGP { get; set; }

        public bool SpaceReclamationIsGP { get; set; }

        public bool SystemMonitorIsGP { get; set; }
    }
}
