/*
 * Backs the basic and advanced configuration tabs. Each setting property reads and writes straight
 * through to ScheduleManager, the settings manager's DKConfig, the telemetry configuration or the
 * proxy settings, while the expander states live in user settings. Group-policy flags in DKConfig
 * and an administrator check decide what the view may edit. Closing runs proxy validation, which
 * blanks an invalid address or port, then saves through the settings manager. The same file holds
 * the volume collection that routes engine callbacks to volumes by GUID, and a list of disks kept
 * sorted by disk id with the volumes found on each disk.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using Zalvodor.Core;
using Zalvodor.Framework;
using Zalvodor.Utils;
using LogHelper = Zalvodor.Core.LogHelper;
using System.Net;
using DkUserCtrl;
using System.Collections.ObjectModel;

namespace Zalvodor.ViewModels
{
    #region VLOCITYSETTINGSVIEWMODEL

    [Export(typeof(Contracts.IVlocitySettings))]
    public class VlocitySettingsViewModel : DkScreen, Contracts.IVlocitySettings
    {
        /// <summary>
        /// These values are passed to and from ScheduleManager as plain ints. A stored value other
        /// than 1, 2 or 3 makes all three option properties read false.
        /// </summary>
        public enum SpaceReclamationMethod
        {
            NotifyStorageManager = 1,
            ZeroBlocks = 2,
            UseBoth = 3,
        }

        private int _activeTabIndex;
        private readonly Properties.Settings _settings;
        public VolumeDiskList VolumeDiskList { get; internal set; }

        /// <summary>
        /// Set in Initialize, not the constructor, as are the schedule, the product data and the
        /// proxy settings.
        /// </summary>
        private DkUserCtrl.TelemetryManager _telemetryManager;
        private Schedule _schedule;
        private ProductData _productData;

        private readonly ScheduleManager _scheduleManager;
        private SettingsManager _settingsManager;
        private ProxySettings _proxySettings;

        private readonly IntelliMemoryMgr _intelliMemoryMgr;

        private AutoDefragSettingsViewModel _defragSettings;


        //constructor
        public VlocitySettingsViewModel()
            : base()
        {
            // The settings manager fetched here is replaced by the one passed to Initialize.
            _settings = Properties.Settings.Default;
            _settingsManager = (SettingsManager)Container.Get<Contracts.ISettingsManager>();
            _scheduleManager = ScheduleManager.GetInstance();

            _intelliMemoryMgr = IntelliMemoryMgr.GetInstance();
            _defragSettings = AutoDefragSettingsViewModel.GetInstance();
            // Subscribes to a static event, then asks for the current state. The answer arrives
            // through that event and re-notifies both caching properties on the UI thread.
            IntelliMemoryMgr.OnUpdatedIntelliMemoryEnabledState += (sender, args) => Execute.OnUIThread(IntelliMemoryMgrOnOnUpdatedEnabledState);
            _intelliMemoryMgr.RequestIntelliMemoryEnabledState();
        }

        public bool IsIntelliMemoryAvailable
        {
            get { return _intelliMemoryMgr.IsAvailable; }
        }

        private void IntelliMemoryMgrOnOnUpdatedEnabledState()
        {
            NotifyOfPropertyChange(() => IsImprovedCachingEnabled);
            NotifyOfPropertyChange(() => InIntelliMemoryCheckBoxEnabled);
        }

        private Zalvodor.Core.Interop.DKConfig Configuration
        {
            get { return _settingsManager.Configuration; }
        }

        //Automatic Defragmentation
        public AutoDefragSettingsViewModel DefragSettings
        {
            get
            {
                return _defragSettings;
            }
        }

        public int ActiveTabIndex
        {
            get { return _activeTabIndex; }
            set
            {
                // Switching tabs changes both header texts and, through HelpTopic, the help page.
                _activeTabIndex = value;
                NotifyOfPropertyChange(() => ActiveTabIndex);
                SetHeaderText();
            }
        }

        private void SetHeaderText()
        {
            // Tab 0 is the basic page; any other index shows the advanced title.
            PageHeaderText = (_activeTabIndex == 0) ? Properties.Resources.VlocityBasicSettingsView_PageTitle : Properties.Resources.VlocityAdvancedSettingsView_PageTitle;
            SubHeaderText = Properties.Resources.System;
            NotifyOfPropertyChange(() => PageHeaderText);
            NotifyOfPropertyChange(() => SubHeaderText);
        }

        public string PageHeaderText { get; private set; }
        public string SubHeaderText { get; private set; }

        //Improved Caching
        public bool IsImprovedCachingExpanded
        {
            get { return _settings.VlocitySettings_ImprovedCachingExpanded; }
            set { _settings.VlocitySettings_ImprovedCachingExpanded = value; }
        }

        //Improved Caching
        public bool IsImprovedCachingEnabled
        {
            get
            {
                // When group policy controls the setting or IntelliMemory is unavailable, the box
                // reads unchecked whatever the schedule manager holds.
                if (!InIntelliMemoryCheckBoxEnabled)
                    return false;

                return _scheduleManager.IsIntelliMemoryEnabled();
            }
            set
            {
                // Writes to the schedule manager without consulting
                // InIntelliMemoryCheckBoxEnabled; the notification makes bindings re-read through
                // the getter.
                _scheduleManager.SetIntelliMemoryEnabled(value);
                NotifyOfPropertyChange(() => IsImprovedCachingEnabled);
            }
        }


        //IntelliWrit
        public bool IsIntelliWriteExpanded
        {
            get { return _settings.VlocitySettings_IntelliWriteExpanded; }
            set { _settings.VlocitySettings_IntelliWriteExpanded = value; }
        }
        public bool IsIntelliWritEnabled
        {
            // Read and written through the schedule manager, with no change notification.
            get { return _scheduleManager.IsIntelliWritEnabled(); }
            set { _scheduleManager.SetIntelliWritEnabled(value); }
        }

        //Auto Fragmentation
        public bool IsAutoDefragmentationTurnedOn
        {
            // Delegates to the single AutoDefragSettingsViewModel instance, so this screen and
            // that view model share one value.
            get { return _defragSettings.IsAutoDefragmentationTurnedOn; }
            set { _defragSettings.IsAutoDefragmentationTurnedOn = value; }
        }

        public bool IsFragmentationMitigationExpanded
        {
            get { return _settings.VlocitySettings_FragmentationMitigationExpanded; }
            set { _settings.VlocitySettings_FragmentationMitigationExpanded = value; }
        }


        //Space Reclamation
        public bool IsSpaceReclamationExpanded
        {
            get { return _settings.VlocitySettings_SpaceReclamationExpanded; }
            set { _settings.VlocitySettings_SpaceReclamationExpanded = value; }
        }

        /// <summary>
        /// zero free space or partial template optimization
        /// </summary>
        public bool IsSpaceReclamationEnabled
        {
            get { return _scheduleManager.IsSpaceReclamationEnabled(); }
            set { _scheduleManager.SetSpaceReclamationEnabled(value); }
        }

        //Updates and Upgrades
        public bool IsUpdatesAndUpgradesExpanded
        {
            get { return _settings.VlocitySettings_UpdatesAndUpgradesExpanded; }
            set { _settings.VlocitySettings_UpdatesAndUpgradesExpanded = value; }
        }
        public bool IsUpdatesAndUpgradesEnabled
        {
            // Lives on the settings manager's DKConfig object rather than in user settings.
            get { return Configuration.AutoCheckWeekly; }
            set { Configuration.AutoCheckWeekly = value; }
        }

        public bool IsSpaceReclamationOptionsExpanded
        {
            get { return _settings.VlocitySettings_SpaceReclamationOptionsExpanded; }
            set { _settings.VlocitySettings_SpaceReclamationOptionsExpanded = value; }
        }

        public bool IsDriveDetectionExpanded
        {
            get { return _settings.VlocitySettings_IsDriveDetectionExpanded; }
            set { _settings.VlocitySettings_IsDriveDetectionExpanded = value; }
        }

        // reclamation method setting
        public VlocitySettingsViewModel.SpaceReclamationMethod SpaceReclamationOption
        {
            get
            { 
                // The int from the schedule manager is cast without any range check.
                return (VlocitySettingsViewModel.SpaceReclamationMethod)_scheduleManager.GetSpaceReclamation();
            }
            set
            {
                _scheduleManager.SetSpaceReclamation((int)value);
            }
        }

        //space reclamation options
        public bool IsNotifyStorageManagerEnabled
        {
            get { return SpaceReclamationOption == SpaceReclamationMethod.NotifyStorageManager; }
            // The three options behave as radio buttons. Writing true selects that method; writing
            // false changes nothing, so unchecking a button never leaves no method chosen.
            set { if (value == true) { SpaceReclamationOption = SpaceReclamationMethod.NotifyStorageManager; } }
        }

        public bool IsZeroBlocksEnabled
        {
            get { return SpaceReclamationOption == SpaceReclamationMethod.ZeroBlocks; }
            set { if (value == true) { SpaceReclamationOption = SpaceReclamationMethod.ZeroBlocks; } }
        }

        public bool IsUseBothReclamationsEnabled
        {
            get { return SpaceReclamationOption == SpaceReclamationMethod.UseBoth; }
            set { if (value == true) { SpaceReclamationOption = SpaceReclamationMethod.UseBoth; } }
        }

        // schedule
        public Schedule Schedule
        {
            get
            {
                return _schedule;
            }
        }

        public bool IsSystemMonitoringDisabled
        {
            get
            {
                // Monitoring level 1 means disabled. The setter writes 2 for enabled, and any
                // other stored level also reads as enabled.
                return _telemetryManager.configData.MonLevel == 1;
            }
            set
            {
                _telemetryManager.configData.MonLevel = value ? (uint)1 : 2;
                NotifyOfPropertyChange(() => IsSystemMonitoringDisabled);
            }
        }

        public FileSelectionViewModel ExcludeFileSelectionViewModel { get; internal set; }

        public bool IsTelemetryExpanded
        {
            get { return Properties.Settings.Default.AdvancedVolumeConfiguration_TelemetryExpanded; }
            set { Properties.Settings.Default.AdvancedVolumeConfiguration_TelemetryExpanded = value; }
        }

        public bool IsFileExclusionsExpanded
        {
            get { return Properties.Settings.Default.AdvancedVolumeConfiguration_FileExclusionsExpanded; }
            set { Properties.Settings.Default.AdvancedVolumeConfiguration_FileExclusionsExpanded = value; }
        }

        //proxy settings

        public bool UseProxyServerForYourLAN
        {
            get
            {
                return _proxySettings.bUseProxy;
            }
            set
            {
                _proxySettings.bUseProxy = value;
                // Also re-notifies BypassProxyServerForLocalAddresses, so any binding that depends
                // on both values is refreshed.
                this.NotifyOfPropertyChange(() => this.UseProxyServerForYourLAN);
                this.NotifyOfPropertyChange(() => this.BypassProxyServerForLocalAddresses);
            }
        }
        public bool BypassProxyServerForLocalAddresses
        {
            get
            {
                return _proxySettings.bByPassLocal;
            }
            set
            {
                _proxySettings.bByPassLocal = value;
                this.NotifyOfPropertyChange(() => this.BypassProxyServerForLocalAddresses);
            }
        }
        public bool ProxyServerRequiresAuthentication
        {
            get
            {
                return _proxySettings.bRequireAuthentication;
            }
            set
            {
                _proxySettings.bRequireAuthentication = value;
                this.NotifyOfPropertyChange(() => this.ProxyServerRequiresAuthentication);
            }
        }
        public string ProxyIPAddress
        {
            get
            {
                return _proxySettings.strAddress;
            }
            set
            {
                _proxySettings.strAddress = value;
                this.NotifyOfPropertyChange(() => this.ProxyIPAddress);
            }
        }
        public string ProxyPort
        {
            get
            {
                return _proxySettings.strPort;
            }
            set
            {
                _proxySettings.strPort = value;
                this.NotifyOfPropertyChange(() => this.ProxyPort);
            }
        }
        public string ProxyUserName
        {
            get
            {
                return _proxySettings.strUserName;
            }
            set
            {
                _proxySettings.strUserName = value;
                this.NotifyOfPropertyChange(() => this.ProxyUserName);
            }
        }
        public string ProxyUserNameRegexMask
        {
            get {
                return "^[^/\\\\\\[\\]:;|=,+*?<>\"]*$";
            }
        }
        public string ProxyPassword
        {
            get
            {
                return _proxySettings.strPassword;
            }
            set
            {
                _proxySettings.strPassword = value;
                this.NotifyOfPropertyChange(() => this.ProxyPassword);
            }
        }

        public bool IsReclaimSpaceAvailable
        {
            get
            {
                // Requires Initialize to have run, since that is where the product data is
                // fetched.
                return _productData.IsReclaimSpaceAvailable;
            }
        }

        public bool IsAutoFSPerformanceTimelineExpanded
        {
            get 
            { 
                // Reports expanded only while the timeline is enabled, so a saved expanded state
                // stays hidden while group policy sets both features.
                return  
                    Properties.Settings.Default.AdvancedVolumeConfiguration_AutoFSPeformanceTimelineExpanded && IsAutoFSPerformanceTimelineEnabled; 
            }
            set { Properties.Settings.Default.AdvancedVolumeConfiguration_AutoFSPeformanceTimelineExpanded = value; }
        }

        public bool IsProxySettingsExpanded
        {
            get { return Properties.Settings.Default.AdvancedVolumeConfiguration_ProxySettingsExpanded; }
            set { Properties.Settings.Default.AdvancedVolumeConfiguration_ProxySettingsExpanded = value; }
        }

        /// <summary>
        /// Called when this screen is closing
        /// </summary>
        /// <returns></returns>
        public override bool CanClose()
        {
            // Persist settings if they've changed so far
            if (!Validate())
            {
                return false;
            }

            // Saving happens on every close that validation lets through.
            _settingsManager.Save();
            return true;
        }

        /// <summary>
        /// Clears an invalid address or port instead of rejecting it, and returns true in every
        /// case.
        /// </summary>
        private bool Validate()
        {
            // hack for DKE-29174
            bool bOk = true;
            if (!ValidateIpAddress())
            {
                ProxyIPAddress = string.Empty;
            }
            if (!ValidatePort())
            {
                ProxyPort = string.Empty;
            }

            return bOk;
        }

        private bool ValidateIpAddress()
        {
            // An empty address passes unchanged.
            if (ProxyIPAddress.Length == 0)
                return true;                  //if it is empty then it is fine
            IPAddress adr;
            string strip = ProxyIPAddress.Trim();
            // Parses the trimmed text. Anything IPAddress.TryParse rejects, such as a host name,
            // fails here and is cleared by Validate.
            bool bIsValid = IPAddress.TryParse(strip, out adr);
            if (!bIsValid)
                return false;
            strip = adr.ToString();            // the static parse removes leading zeroes from each number group
                                                        // so if we don't update the .Text we get an error telling us we
                                                        // have to have numbers without leading zeroes, 
            if (strip.Length != ProxyIPAddress.Length)
                ProxyIPAddress = strip;         // update the callers .Text if we did the parse
            return true;
        }

        private bool ValidatePort()
        {
            // Unlike the address check, there is no empty shortcut here: an empty port fails
            // TryParse and Validate sets it to empty again.
            string strip = ProxyPort.Trim();

            UInt32 uPortNum;
            // Accepts 1 to 65535. For example, "0" and "70000" fail and are cleared, while "080"
            // parses to 80 and is written back as "80" because its length changed.
            bool bIsValid = (UInt32.TryParse(strip, out uPortNum) && (uPortNum >= 1 && uPortNum <= 65535));
            if (!bIsValid)
                return false;

            // Just to make sure it is nicely, normalized
            strip = uPortNum.ToString("0");

            if (strip.Length != ProxyPort.Length)
                ProxyPort = strip;         // update the callers .Text if we trim
            return true;
        }

        /// <summary>
        /// Must be called before any property reads telemetry, proxy, product or schedule state,
        /// since those fields are null until here. Each call also adds another Refresh subscription
        /// to VolumeChange on the manager passed in.
        /// </summary>
        public void Initialize(SettingsManager settingsManager, DkUserCtrl.ProxySettings proxySettings)
        {
            _settingsManager = settingsManager;
			
			_telemetryManager = TelemetryManager.GetInstance();
			_settingsManager.VolumeChange += Refresh;

            _productData = (ProductData)Container.Get<Contracts.IProductData>();
            _schedule = new Schedule();
			_proxySettings = proxySettings;
        }

        public string TelemetryPrivacyUrl
        {
            get
            {
                return Properties.Resources.AdvancedConfigurationSettings_Telemetry_Info_Privacy_Url;
            }
        }

        public override string HelpTopic
        {
            get
            {
                // Follows the tab like the page header: tab 0 is basic, any other index is
                // advanced.
                return _activeTabIndex == 0 ? "Basic_Configuration_Settings.htm" : "Advanced_Configuration_Settings.htm";
            }
        }

        

        public bool IsAutoFSPerformanceTimelineEnabled
        {
            // True unless group policy sets both fragmentation elimination and space reclamation.
            get { return !Configuration.FragEliminationIsGP || !Configuration.SpaceReclamationIsGP; }
        }

        public bool ShouldShowDriveDetection
        {
            get
            {
                return (ProductInfoHelper.IsVlocityServer || ProductInfoHelper.IsVlocityEndpoint || ProductInfoHelper.IsZalvodor);
            }
        }

        public bool IsIntelliMemoryVisible
        {
            get { return true; }
        }


        public bool InIntelliMemoryCheckBoxEnabled
        {
            get
            {
                // Editable only when group policy leaves IntelliMemory alone and the feature is
                // available; otherwise the caching getter reads false.
                return !Configuration.IntelliMemoryIsGP && IsIntelliMemoryAvailable;
            }
        }

        

        public bool IsAutoDefragmentationNotSetByGroupPolicy
        {
            get { return !Configuration.FragEliminationIsGP; }
        }

        public bool IsSpaceReclamationNotSetByGroupPolicy
        {
            get { return !Configuration.SpaceReclamationIsGP; }
        }

        public bool IsSystemMonitoringNotSetByGroupPolicy
        {
            get { return !Configuration.SystemMonitorIsGP; }
        }

        private bool _hasCheckedForAdmin;
        private bool _isAdmin;
        public bool CanEditSettings
        {
            get
            {
                // The admin check runs once, on first read, and its answer is kept for the life of
                // this instance, so a later change in rights is seen only by a new instance.
                if (!_hasCheckedForAdmin)
                {
                    _isAdmin = UserAdminHelper.IsAdmin();
                    _hasCheckedForAdmin = true;
                }
                return _isAdmin;
            }
        }

        #region Localized String Properties
        public string AdvancedConfigurationSettingsTelemetryInfoStart
        {
            // Resource texts whose placeholder is filled with the product name.
            get { return String.Format(Properties.Resources.AdvancedConfigurationSettings_Telemetry_Info_Start, ProductInfoHelper.Product); }
        }
        public string AdvancedConfigurationSettingsProxySettings
        {
            get { return String.Format(Properties.Resources.AdvancedConfigurationSettings_ProxySettings, ProductInfoHelper.Product); }
        }
        public string VlocitySettingsViewUpdatesUpgradesDescription
        {
            get { return String.Format(Properties.Resources.VlocitySettingsView_UpdatesUpgradesDescription, ProductInfoHelper.Product); }
        }
        public string VlocitySettingsViewDriveDetectionInfo1
        {
            get { return String.Format(Properties.Resources.VlocitySettingsView_DriveDetection_Info1, ProductInfoHelper.Product); }
        }
        public string VlocitySettingsViewDriveDetectionInfo3
        {
            get { return String.Format(Properties.Resources.VlocitySettingsView_DriveDetection_Info3, ProductInfoHelper.Product); }
        }
        #endregion
    }
    #endregion

    #region VOLUMELIST
    /// <summary>
    /// Holds the volume view models and turns engine callbacks, which name a volume by GUID, into
    /// calls on the matching volume on the UI thread. The constructor subscribes to three static
    /// manager events, so those events keep each instance reachable and keep delivering to it.
    /// </summary>
    public class VolumeCollectionViewModel : ObservableCollection<VolumeViewModel>
    {
        /// <summary>
        /// Raised on the UI thread after any volume's performance data update, provided the
        /// collection has volumes.
        /// </summary>
        public event Action VolumeDataRefresh;

        public VolumeCollectionViewModel()
        {
            PerfRelDataManager.OnUpdatedPerfRelVolumeData += PerfRelDataManagerOnUpdatedPerfRelVolumeData;
            VolumeDataManager.OnUpdatedPaused += VolumeDataManagerOnUpdatedPaused;
            VolumeDataManager.OnUpdatedEngineStart += VolumeDataManagerOnUpdatedEngineStart;
        }

        private void VolumeDataManagerOnUpdatedEngineStart(Object sender, VolumeEventArgs args)
        {
            LogHelper.Log(LogLevel.Full, "<-- API Callback: VolumeDataManager.OnUpdatedEngineStart Volume: " + args.VolumeGuid);
            // The GUID is captured in the closure before the call moves to the UI thread, where
            // the collection is read.
            Execute.OnUIThread(() => VolumeEngineStartCallback(args.VolumeGuid));
        }

        private void VolumeDataManagerOnUpdatedPaused(Object sender, VolumeEventArgs args)
        {
            LogHelper.Log(LogLevel.Full, "<-- API Callback: VolumeDataManager.OnUpdatedPaused Volume: " + args.VolumeGuid);
            Execute.OnUIThread(() => VolumeUpdatedPausedCallback(args.VolumeGuid));
        }

        private void PerfRelDataManagerOnUpdatedPerfRelVolumeData(Object sender, VolumeEventArgs args)
        {
            LogHelper.Log(LogLevel.Full, "<-- API Callback: PerfRelDataManager.OnUpdatedPerfRelVolumeData (VolumeListViewModel) Volume: " + args.VolumeGuid);
            Execute.OnUIThread(VolumeDataRefreshCallback);
        }

        public void NotifyAllPropertiesChange()
        {
            foreach (VolumeViewModel volume in this)
                volume.NotifyAllPropertiesChange();
        }

        private void VolumeEngineStartCallback(string volumeGuid)
        {
            // Callbacks that arrive before any volumes are added are dropped, and an unknown GUID
            // is ignored through the null-conditional call.
            if (Count == 0)
                return;

            Get(volumeGuid)?.OnStart();
        }

        private void VolumeUpdatedPausedCallback(string volumeGuid)
        {
			if(Count == 0)
				return;

            Get(volumeGuid)?.OnPaused();
        }

        /// <summary>
        /// Linear search by GUID string equality; returns the first match or null.
        /// </summary>
        private VolumeViewModel Get(string guid)
        {
            foreach (VolumeViewModel volume in this)
            {
                if (volume.GUID == guid)
                {
                    return volume;
                }
            }
            return null;
        }

		private void VolumeDataRefreshCallback()
        {
			if(Count == 0)
				return;

            // wrap the event raising with Execute since we get this from
            // triggers in volumeviewmodel
            Execute.OnUIThread(VolumeDataRefresh);
        }

        /// <summary>
        /// Asks every volume in turn; with no volumes nothing is requested.
        /// </summary>
        public void RequestVolumePerformanceData()
        {
            foreach (VolumeViewModel vm in this)
            {
                vm.RequestPerformanceData();
            }
        }

    }
    #endregion

    #region VOLUME DISK
    /// <summary>
    /// One physical disk as shown in the drive-detection list. It keeps the names and GUIDs of its
    /// volumes in matching order, because VolumeDiskList adds and removes them in pairs. The
    /// detected and user-designated types are read from the ScheduleManager singleton by DiskId on
    /// every access.
    /// </summary>
    public class VolumeDisk : ViewModelBase
    {
        private readonly SettingsManager _settingsManager;
        private readonly VolumeListManager _volumeListManager;

        // names are of the form "E" or "E:\mount\path\Point"
        public ObservableCollection<string> VolumeNames { get; set; }

        // guids are of the form "\\?\Volume{14a50f7b-15c5-11e7-8183-806e6f6e6963}\"
        public ObservableCollection<string> VolumeGuids { get; set; }

        public VolumeDisk()
        {
            VolumeNames = new ObservableCollection<string>();
            VolumeGuids = new ObservableCollection<string>();
            _settingsManager = (SettingsManager)Container.Get<Contracts.ISettingsManager>();
            _volumeListManager = VolumeListManager.GetInstance();
        }

        public UInt32 DiskId { get; set; }
        public String DiskIdName { get; set; }
        public String DiskGuid { get; set; }

        // DetectedDriveType is for display
        public string DetectedDriveTypeName { get { return GetDriveTypeName(DetectedDriveType); } }

        // makes a value into a string
        private static string GetDriveTypeName(DriveType typ)
        {
            // Any type other than the three listed shows as HDD.
            switch (typ)
            {
                case DriveType.HDD:
                    return Properties.Resources.Common_HDD;
                case DriveType.SSD:
                    return Properties.Resources.Common_SSD;
                case DriveType.RASD:
                    return Properties.Resources.Common_RASD;
            }
            return Properties.Resources.Common_HDD;
        }

        //convert between ScheduleManager.DISK_TYPE and DriveType
        private static DriveType ScheduleMgrDiskTypeToDriveType(DISK_TYPE typeScheduleManager)
        {
            // DISK_TYPE values other than HDD, SSD and RASD, including the invalid marker, map to
            // HDD, so an unrecognised disk reads as a hard disk.
            switch (typeScheduleManager)
            {
                case DISK_TYPE.HDD:
                    return DriveType.HDD;
                case DISK_TYPE.SSD:
                    return DriveType.SSD;
                case DISK_TYPE.RASD:
                    return DriveType.RASD;
            }
            return DriveType.HDD;
        }

        private DriveType DetectedDriveType
        {
            get
            {
                DISK_TYPE typeMgd = ScheduleManager.GetInstance().GetDiskDetectedType((int)DiskId);
                return ScheduleMgrDiskTypeToDriveType(typeMgd);
            }
        }

        public DriveType UserDesignatedDriveType
        {
            get
            {
                return GetUserDesignatedDriveType();
            }
            set
            {
                SetUserDesignatedDriveType(value);
            }
        }

        // directly derived from what the planner got back when it checked for SSD
        public bool IsDetectedAsSSD { get; set; }
        /// <summary>
        /// Copied from the volume by VolumeDiskList. DetectedDriveType asks the schedule manager
        /// and does not use these flags.
        /// </summary>
        public bool IsDetectedAsRASD { get; set; }

        //helper method to create an alert for when the user changes the drive type from the network-determined one
        public string UserDesignationDifferentToolTip { get { return string.Format(Properties.Resources.VlocitySettingsView_SSD_Tooltip_UserDesignationDifferent, GetDriveTypeName(UserDesignatedDriveType)); } }

        // gets a value indicating whether the Designation done by the user is different than what the network detected
        // needed for the alert for the ssd hybrid settings
        public bool IsUserDesignationDifferentThanDetected
        {
            get
            {
                // Both sides go through ScheduleMgrDiskTypeToDriveType, so an unrecognised
                // detected type compares as HDD.
                return !(UserDesignatedDriveType == DetectedDriveType);
            }
        }

        private DriveType GetUserDesignatedDriveType()
        {
            DISK_TYPE typeMgd = ScheduleManager.GetInstance().GetDiskUserDesignatedType((int)DiskId);
            return ScheduleMgrDiskTypeToDriveType(typeMgd);
        }

        private void SetUserDesignatedDriveType(DriveType typ)
        {
            // A DriveType outside the three cases is sent to the schedule manager as
            // DISK_TYPE_INVALID.
            DISK_TYPE typeMgd = DISK_TYPE.DISK_TYPE_INVALID;
            switch (typ)
            {
                case DriveType.HDD:
                    typeMgd = DISK_TYPE.HDD;
                    break;
                case DriveType.SSD:
                    typeMgd = DISK_TYPE.SSD;
                    break;
                case DriveType.RASD:
                    typeMgd = DISK_TYPE.RASD;
                    break;
            }
            ScheduleManager.GetInstance().SetDiskUserDesignatedType((int)DiskId, (int)typeMgd);

            // Both dependent properties are notified before the settings manager is told. The
            // settings manager gets a new list copied from the volume GUIDs, so later edits to the
            // collection do not change what it received.
            NotifyOfPropertyChange(() => IsUserDesignationDifferentThanDetected);
            NotifyOfPropertyChange(() => UserDesignationDifferentToolTip);
            _settingsManager.OnUserDesignatedDiskTypeChange(DiskId, DiskGuid, new List<string>(VolumeGuids));
        }
    }
    #endregion

    #region VOLUME DISK LIST
    /// <summary>
    /// Disks kept sorted by DiskId, one entry per id, so FindDiskIndex can binary-search them.
    /// Every insert goes through InsertInOrder to keep that order.
    /// </summary>
    public class VolumeDiskList : ObservableCollection<VolumeDisk>
    {
        public void AddVolume(VolumeViewModel volume)
        {
            // Creates and inserts the disk when its id is new. The disk's fields are overwritten
            // with this volume's values each time.
            VolumeDisk disk = GetOrCreateDisk(volume.DiskId);
            disk.DiskIdName = volume.DiskIdName;
            disk.DiskGuid = volume.DiskGuid;
            disk.IsDetectedAsSSD = volume.IsDetectedAsSSD;
            disk.IsDetectedAsRASD = volume.IsDetectedAsRASD;
            // The GUID and the name are appended together so one index refers to the same volume
            // in both lists, which RemoveVolume relies on.
            disk.VolumeGuids.Add(volume.GUID);
            disk.VolumeNames.Add(volume.Volume);
            disk.NotifyAllPropertiesChange();
        }

        public void UpdateVolume(VolumeViewModel volume)
        {
            // If the disk is not listed yet, an empty disk with no volumes is inserted, and no
            // change notification is raised.
            VolumeDisk disk = GetOrCreateDisk(volume.DiskId);
            disk.DiskIdName = volume.DiskIdName;
            disk.DiskGuid = volume.DiskGuid;
            disk.IsDetectedAsSSD = volume.IsDetectedAsSSD;
            disk.IsDetectedAsRASD = volume.IsDetectedAsRASD;
        }

        public void RemoveVolume(VolumeViewModel volume)
        {
            VolumeDisk disk = GetOrCreateDisk(volume.DiskId);
            // Precondition: the GUID must be on this disk. Otherwise IndexOf returns -1 and
            // RemoveAt throws.
            int ii = disk.VolumeGuids.IndexOf(volume.GUID);
            // don't have to worry about other volumes on this disk bc guid list is unique to this disk
            disk.VolumeNames.RemoveAt(ii);
            disk.VolumeGuids.RemoveAt(ii);

            // don't control disk guid or displayname - if we deleted the volume, it gets deleted
            // from the combobox listing the disks
            // We do, however, need to remove the item from the combobox if it is the last volume on
            // that disk
            if (disk.VolumeGuids.Count == 0)
                this.Remove(disk);

            disk.NotifyAllPropertiesChange();
        }

        // binary search
        private int FindDiskIndex(UInt32 diskId)
        {
            // accepted data: 0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 2...
            // more complicated than it needs to be; diskIds never swap and if it's not at the cursor location it won't ever return to it

            Func<int, int, int, int> search = null;
            search = new Func<int, int, int, int>((key, n1, n2) =>
            {
                // An empty range ends the search at n1, which is where the key would be inserted.
                if (n2 < n1)
                    return n1;
                int i1diskid = (int)this[n1].DiskId;
                int i2diskid = (int)this[n2].DiskId;
                System.Diagnostics.Debug.Assert(i1diskid <= i2diskid, "List is not in order!");
                // can successfully pass in keys below n1 or above n2
                // will return n1 or n2 always for those values
                // the n1 and n2 binary search index ends exactly on the ideal hit for a key
                int n = (n1 + n2) / 2;
                // With disk ids 0, 2, 5 and key 3: index 1 holds 2, so the range becomes 2..2;
                // index 2 holds 5, so it becomes 2..1, which returns 2, the insert position before
                // 5. Key 2 returns 1 directly, and key 7 returns 3, equal to Count.
                int examineddiskid = (int)this[n].DiskId;
                if (examineddiskid > key)
                    return search(key, n1, n - 1);
                else if (examineddiskid < key)
                    return search(key, n + 1, n2);
                else
                    return n;
            });

            // On an empty list the range is 0..-1, so the result is 0.
            return search((int)diskId, 0, this.Count - 1);
        }

        public VolumeDisk FindVolumeDisk(UInt32 diskId)
        {
            if (this.Count == 0)
                return null;

            int ii = FindDiskIndex(diskId);
            // A result equal to Count, or an index holding a different id, means the disk is not
            // listed.
            if(ii >= this.Count || this[ii].DiskId != diskId)
                return null;

            return this[ii];
        }

        private void InsertInOrder(VolumeDisk disk)
        {
            int indx = FindDiskIndex(disk.DiskId);
            // Inserting at the returned index keeps ascending order: a new id 3 in 0, 2, 5 goes to
            // index 2.
            this.Insert(indx, disk);
        }

        // if disk exists, return it; if not, create it
        private VolumeDisk GetOrCreateDisk(UInt32 diskId)
        {
            VolumeDisk disk = FindVolumeDisk(diskId);
            if (disk == null)
            {
                disk = new VolumeDisk() { DiskId = diskId };
                InsertInOrder(disk);
            }
            return disk;
        }
    }
    #endregion
}
