/*
 * The console's own settings (window placement, expanded sections, first-start flags, per-language
 * minimum window widths, the trialware benefit analysis' progress), kept per user by ApplicationSettingsBase. App upgrades them from the
 * previous version's file once (UpgradeRequired) and saves them on exit.
 */
namespace Zalvodor.Properties
{
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// The one shared instance, created when the class is first used. Synchronized marks it as
        /// synchronized, so access through the indexer is locked, and returns the same object,
        /// which is why the cast to Settings holds. Every property below reads and writes through
        /// this instance's indexer.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        /// <summary>
        /// WindowExtensions.RestoreWindowState reads the placement values from here. A value set on
        /// this instance is seen by every reader at once, but only Save writes it to the user's
        /// settings file.
        /// </summary>
        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// A user-scoped setting is kept per user, can be set at run time and is written by Save.
        /// The DefaultSettingValue text is converted to the property's type whenever this user has
        /// no stored value.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool UpgradeRequired
        {
            // The indexer key has to equal the property name, because ApplicationSettingsBase
            // builds its list of settings from the property names; renaming only one side makes
            // the indexer throw SettingsPropertyNotFoundException. The cast unboxes, so it has to
            // name the property's exact type.
            get { return ((bool)(this["UpgradeRequired"])); }
            // Defaults to True, so a settings store that holds nothing yet, as a new version's
            // store starts, reports that an upgrade is needed. Once it is set to false and saved,
            // later starts read false.
            set { this["UpgradeRequired"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsFirstTimeWelcomeScreen
        {
            // True for a user with nothing saved. It stays True until code sets it to false and
            // calls Save.
            get { return ((bool)(this["IsFirstTimeWelcomeScreen"])); }
            set { this["IsFirstTimeWelcomeScreen"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsFirstTimeHomeScreen
        {
            // Stored separately from IsFirstTimeWelcomeScreen, so clearing one leaves the other as
            // it was.
            get { return ((bool)(this["IsFirstTimeHomeScreen"])); }
            set { this["IsFirstTimeHomeScreen"] = value; }
        }

        /// <summary>
        /// An application-scoped setting has only a getter and is read from the application's
        /// configuration; Save never writes it. Every language defaults to 830, so the widths
        /// differ only when the configuration sets them.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("830")]
        public double MinWidth_en
        {
            // The default text "830" converts to the double 830.0.
            get { return ((double)(this["MinWidth_en"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("830")]
        public double MinWidth_de
        {
            get { return ((double)(this["MinWidth_de"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("830")]
        public double MinWidth_es
        {
            get { return ((double)(this["MinWidth_es"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("830")]
        public double MinWidth_fr
        {
            get { return ((double)(this["MinWidth_fr"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("830")]
        public double MinWidth_it
        {
            get { return ((double)(this["MinWidth_it"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("830")]
        public double MinWidth_ja
        {
            get { return ((double)(this["MinWidth_ja"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("830")]
        public double MinWidth_ru
        {
            // The list has seven language entries; a language without one has no minimum width
            // among these settings.
            get { return ((double)(this["MinWidth_ru"])); }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsMaximized
        {
            // Defaults to False. RestoreWindowState applies it after setting the saved bounds, so
            // those bounds are what the window returns to when it is no longer maximized.
            get { return ((bool)(this["IsMaximized"])); }
            set { this["IsMaximized"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double StartLeft
        {
            // Defaults to 0, but RestoreWindowState only applies it when StartWidth and
            // StartHeight are both above 0, so an unsaved left edge never moves the window.
            get { return ((double)(this["StartLeft"])); }
            set { this["StartLeft"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double StartTop
        {
            // Applied with StartLeft as the window's Top in WPF device-independent units.
            get { return ((double)(this["StartTop"])); }
            set { this["StartTop"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double StartWidth
        {
            // A value of 0 or less, the default, means nothing has been saved: RestoreWindowState
            // returns early. Example: on a first start StartWidth is 0, so the window keeps its
            // own startup location and size.
            get { return ((double)(this["StartWidth"])); }
            set { this["StartWidth"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double StartHeight
        {
            // Both sizes have to be positive. A saved width with a height of 0 still skips the
            // whole restore, IsMaximized included.
            get { return ((double)(this["StartHeight"])); }
            set { this["StartHeight"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool Activity_IsSystemPerformanceImprovementsExpanded
        {
            // Remembers whether this Activity section is expanded. Every Activity flag defaults to
            // True, so a new user sees all sections open.
            get { return ((bool)(this["Activity_IsSystemPerformanceImprovementsExpanded"])); }
            set { this["Activity_IsSystemPerformanceImprovementsExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool Activity_IsIntelliMemoryExpanded
        {
            // Read and written under its own key, independent of the other Activity flags.
            get { return ((bool)(this["Activity_IsIntelliMemoryExpanded"])); }
            set { this["Activity_IsIntelliMemoryExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool Activity_IsFragmentationMitigationExpanded
        {
            get { return ((bool)(this["Activity_IsFragmentationMitigationExpanded"])); }
            set { this["Activity_IsFragmentationMitigationExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool Activity_IsResourcesUsedByZalvodorExpanded
        {
            get { return ((bool)(this["Activity_IsResourcesUsedByZalvodorExpanded"])); }
            set { this["Activity_IsResourcesUsedByZalvodorExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool Activity_IsIOAveragesExpanded
        {
            // Has the same default and rules as the Activity flags above.
            get { return ((bool)(this["Activity_IsIOAveragesExpanded"])); }
            set { this["Activity_IsIOAveragesExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SystemReport_IsSystemPerformanceImprovementsExpanded
        {
            // The SystemReport flags use keys separate from the similarly named Activity flags, so
            // collapsing a section on one screen leaves the other screen's stored state as it is.
            get { return ((bool)(this["SystemReport_IsSystemPerformanceImprovementsExpanded"])); }
            set { this["SystemReport_IsSystemPerformanceImprovementsExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SystemReport_IsIntelliMemoryExpanded
        {
            // Defaults to True, like every SystemReport flag.
            get { return ((bool)(this["SystemReport_IsIntelliMemoryExpanded"])); }
            set { this["SystemReport_IsIntelliMemoryExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SystemReport_IsFragmentationMitigationExpanded
        {
            get { return ((bool)(this["SystemReport_IsFragmentationMitigationExpanded"])); }
            set { this["SystemReport_IsFragmentationMitigationExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SystemReport_IsIOAveragesExpanded
        {
            get { return ((bool)(this["SystemReport_IsIOAveragesExpanded"])); }
            set { this["SystemReport_IsIOAveragesExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SystemReport_IsSystemReadActvityExpanded
        {
            // Stored under this exact key text. Changing the key and the property name together
            // would leave users' saved values unread, and the flag would fall back to True.
            get { return ((bool)(this["SystemReport_IsSystemReadActvityExpanded"])); }
            set { this["SystemReport_IsSystemReadActvityExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SystemReport_IsWorkloadCapacityExpanded
        {
            get { return ((bool)(this["SystemReport_IsWorkloadCapacityExpanded"])); }
            set { this["SystemReport_IsWorkloadCapacityExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool TelemetryReport_FileTypesExpanded
        {
            // The TelemetryReport expanded flags all default to True, so every report section
            // starts open until a value is saved.
            get { return ((bool)(this["TelemetryReport_FileTypesExpanded"])); }
            set { this["TelemetryReport_FileTypesExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool TelemetryReport_FileTypesIOExpanded
        {
            // Kept apart from TelemetryReport_FileTypesSplitIOExpanded, so the two file-type
            // sections open and close independently.
            get { return ((bool)(this["TelemetryReport_FileTypesIOExpanded"])); }
            set { this["TelemetryReport_FileTypesIOExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool TelemetryReport_FileTypesSplitIOExpanded
        {
            get { return ((bool)(this["TelemetryReport_FileTypesSplitIOExpanded"])); }
            set { this["TelemetryReport_FileTypesSplitIOExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool TelemetryReport_HighestAverageCPUExpanded
        {
            // Defaults to True, like the other TelemetryReport flags.
            get { return ((bool)(this["TelemetryReport_HighestAverageCPUExpanded"])); }
            set { this["TelemetryReport_HighestAverageCPUExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool TelemetryReport_HighestCumulativeIOExpanded
        {
            get { return ((bool)(this["TelemetryReport_HighestCumulativeIOExpanded"])); }
            set { this["TelemetryReport_HighestCumulativeIOExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool TelemetryReport_IsCPUExpanded
        {
            get { return ((bool)(this["TelemetryReport_IsCPUExpanded"])); }
            set { this["TelemetryReport_IsCPUExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool TelemetryReport_IsCPUFindingsExpanded
        {
            get { return ((bool)(this["TelemetryReport_IsCPUFindingsExpanded"])); }
            set { this["TelemetryReport_IsCPUFindingsExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool TelemetryReport_IsFindingsAndRecommendationsExpanded
        {
            // Defaults to True, so this section starts open for a new user.
            get { return ((bool)(this["TelemetryReport_IsFindingsAndRecommendationsExpanded"])); }
            set { this["TelemetryReport_IsFindingsAndRecommendationsExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool TelemetryReport_IsIOExpanded
        {
            get { return ((bool)(this["TelemetryReport_IsIOExpanded"])); }
            set { this["TelemetryReport_IsIOExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool TelemetryReport_IsVolumeFindingsExpanded
        {
            get { return ((bool)(this["TelemetryReport_IsVolumeFindingsExpanded"])); }
            set { this["TelemetryReport_IsVolumeFindingsExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool TelemetryReport_ProcessesWithHighestResourceUtilizationExpanded
        {
            // Defaults to True; the value is stored under this property's full name.
            get { return ((bool)(this["TelemetryReport_ProcessesWithHighestResourceUtilizationExpanded"])); }
            set { this["TelemetryReport_ProcessesWithHighestResourceUtilizationExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool TelemetryReport_SplitIOExpanded
        {
            get { return ((bool)(this["TelemetryReport_SplitIOExpanded"])); }
            set { this["TelemetryReport_SplitIOExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool VlocitySettings_FragmentationMitigationExpanded
        {
            // The VlocitySettings expanded flags follow the same rule: True until a value is saved
            // for this user.
            get { return ((bool)(this["VlocitySettings_FragmentationMitigationExpanded"])); }
            set { this["VlocitySettings_FragmentationMitigationExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool VlocitySettings_ImprovedCachingExpanded
        {
            get { return ((bool)(this["VlocitySettings_ImprovedCachingExpanded"])); }
            set { this["VlocitySettings_ImprovedCachingExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool VlocitySettings_IntelliWriteExpanded
        {
            // Stored independently of the other VlocitySettings flags.
            get { return ((bool)(this["VlocitySettings_IntelliWriteExpanded"])); }
            set { this["VlocitySettings_IntelliWriteExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool VlocitySettings_IsDriveDetectionExpanded
        {
            get { return ((bool)(this["VlocitySettings_IsDriveDetectionExpanded"])); }
            set { this["VlocitySettings_IsDriveDetectionExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool VlocitySettings_SpaceReclamationExpanded
        {
            get { return ((bool)(this["VlocitySettings_SpaceReclamationExpanded"])); }
            set { this["VlocitySettings_SpaceReclamationExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool VlocitySettings_SpaceReclamationOptionsExpanded
        {
            // Stored separately from VlocitySettings_SpaceReclamationExpanded, so the options part
            // keeps its own state.
            get { return ((bool)(this["VlocitySettings_SpaceReclamationOptionsExpanded"])); }
            set { this["VlocitySettings_SpaceReclamationOptionsExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool VlocitySettings_UpdatesAndUpgradesExpanded
        {
            get { return ((bool)(this["VlocitySettings_UpdatesAndUpgradesExpanded"])); }
            set { this["VlocitySettings_UpdatesAndUpgradesExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AdvancedVolumeConfiguration_AutoFSPeformanceTimelineExpanded
        {
            // The AdvancedVolumeConfiguration flags default to True. As with any key here, the
            // property name and the key text have to stay identical for stored values to be found.
            get { return ((bool)(this["AdvancedVolumeConfiguration_AutoFSPeformanceTimelineExpanded"])); }
            set { this["AdvancedVolumeConfiguration_AutoFSPeformanceTimelineExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AdvancedVolumeConfiguration_FileExclusionsExpanded
        {
            get { return ((bool)(this["AdvancedVolumeConfiguration_FileExclusionsExpanded"])); }
            set { this["AdvancedVolumeConfiguration_FileExclusionsExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AdvancedVolumeConfiguration_ProxySettingsExpanded
        {
            get { return ((bool)(this["AdvancedVolumeConfiguration_ProxySettingsExpanded"])); }
            set { this["AdvancedVolumeConfiguration_ProxySettingsExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AdvancedVolumeConfiguration_TelemetryExpanded
        {
            // Defaults to True, like the other AdvancedVolumeConfiguration flags.
            get { return ((bool)(this["AdvancedVolumeConfiguration_TelemetryExpanded"])); }
            set { this["AdvancedVolumeConfiguration_TelemetryExpanded"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ManualOperations_LastProcessedVolumeGuid
        {
            // Reads as an empty string, not null, until a value is saved.
            get { return ((string)(this["ManualOperations_LastProcessedVolumeGuid"])); }
            set { this["ManualOperations_LastProcessedVolumeGuid"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ManualOperations_LastStartAction
        {
            // Kept as a plain int; a user who never saved one reads 0.
            get { return ((int)(this["ManualOperations_LastStartAction"])); }
            set { this["ManualOperations_LastStartAction"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("01/01/0001 00:00:00")]
        public global::System.DateTime ManualOperations_LastTimeStarted
        {
            // The default text "01/01/0001 00:00:00" converts to DateTime.MinValue, which is what
            // this setting reads until a time is saved.
            get { return ((global::System.DateTime)(this["ManualOperations_LastTimeStarted"])); }
            set { this["ManualOperations_LastTimeStarted"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("01/01/0001 00:00:00")]
        public global::System.DateTime ManualOperations_LastTimeStopped
        {
            // Defaults to DateTime.MinValue as well, and is set independently of the started time.
            get { return ((global::System.DateTime)(this["ManualOperations_LastTimeStopped"])); }
            set { this["ManualOperations_LastTimeStopped"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("01/01/0001 00:00:00")]
        public global::System.DateTime ManualOperations_LastTimeCompleted
        {
            // Also starts at DateTime.MinValue. Nothing in this class keeps the started, stopped
            // and completed times consistent with each other.
            get { return ((global::System.DateTime)(this["ManualOperations_LastTimeCompleted"])); }
            set { this["ManualOperations_LastTimeCompleted"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public ulong ManualOperations_ClustersMarked
        {
            // Stored as ulong and starting at 0, so it cannot hold a negative count, and the cast
            // has to be (ulong) to unbox it.
            get { return ((ulong)(this["ManualOperations_ClustersMarked"])); }
            set { this["ManualOperations_ClustersMarked"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public ulong ManualOperations_FragmentsEliminated
        {
            // The same ulong rules as ManualOperations_ClustersMarked, stored under its own key.
            get { return ((ulong)(this["ManualOperations_FragmentsEliminated"])); }
            set { this["ManualOperations_FragmentsEliminated"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int SelectedVolumeRowIndex
        {
            // Defaults to 0, the first row.
            get { return ((int)(this["SelectedVolumeRowIndex"])); }
            set { this["SelectedVolumeRowIndex"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DiskHealthSummary_SelectedDisk
        {
            // Defaults to 0, an int stored under its own key.
            get { return ((int)(this["DiskHealthSummary_SelectedDisk"])); }
            set { this["DiskHealthSummary_SelectedDisk"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ExclusionScheduleIsWeekly
        {
            // Defaults to True for a user with nothing saved.
            get { return ((bool)(this["ExclusionScheduleIsWeekly"])); }
            set { this["ExclusionScheduleIsWeekly"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ExclusionScheduleSelectedDates
        {
            // A single string holds all selected dates, so the code that writes it and the code
            // that reads it have to agree on its format. It reads as an empty string until saved.
            get { return ((string)(this["ExclusionScheduleSelectedDates"])); }
            set { this["ExclusionScheduleSelectedDates"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool Schedule_Is12HourClock
        {
            // Defaults to True for a user with nothing saved.
            get { return ((bool)(this["Schedule_Is12HourClock"])); }
            set { this["Schedule_Is12HourClock"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsBenefitAnalyzerStarted
        {
            // Defaults to False for a new user.
            get { return ((bool)(this["IsBenefitAnalyzerStarted"])); }
            set { this["IsBenefitAnalyzerStarted"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsBenefitAnalyzerCompleted
        {
            // Stored separately from IsBenefitAnalyzerStarted, and also False by default.
            get { return ((bool)(this["IsBenefitAnalyzerCompleted"])); }
            set { this["IsBenefitAnalyzerCompleted"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00:00:00")]
        public global::System.TimeSpan TimeToCompleteBenefitAnalysis
        {
            // The default text "00:00:00" converts to TimeSpan.Zero.
            get { return ((global::System.TimeSpan)(this["TimeToCompleteBenefitAnalysis"])); }
            set { this["TimeToCompleteBenefitAnalysis"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double IOSavedPctThresholdPct
        {
            // Application-scoped, so it has only a getter and Save never writes it. The default
            // text "1" converts to the double 1.0.
            get { return ((double)(this["IOSavedPctThresholdPct"])); }
        }
    }
}
