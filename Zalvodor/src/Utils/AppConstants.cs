/*
 * Holds shared UI constants: window size limits, a text-change delay, event-log and log-file
 * names, network API connection values, byte-size units, display strings, product names, and help
 * file and topic names.
 */
using System;
using System.Text;

namespace Zalvodor.Utils
{
    public class AppConstants
    {
        /// <summary>
        /// The height is a compile-time const, but WINDOW_MIN_WIDTH below is a plain static field
        /// that any code can reassign at run time.
        /// </summary>
        public const double WINDOW_MIN_HEIGHT = 600;
        public static double WINDOW_MIN_WIDTH = 830;
        /// <summary>
        /// 750 ms delay for text-change handling.
        /// </summary>
        public static readonly TimeSpan TextChangedDelayInterval = TimeSpan.FromMilliseconds(750);

        /// <summary>
        /// Source name and event id used when writing to the Windows event log.
        /// </summary>
        public static readonly string EVENT_LOG_SOURCE = "V-locity";
        public static readonly int EVENT_LOG_EVENT_ID = 53;


        public static readonly string COMPANY_DATA_FOLDER = "Priritix Technologies";

        public static readonly string LOG_FILE_NAME = "V-locityUI.log";

        /// <summary>
        /// readonly fixes only the references; the text inside each StringBuilder can still be
        /// changed through the shared instance, and every reader sees the change.
        /// </summary>
        public static readonly StringBuilder NetApiStartupType = new StringBuilder("VLUI/1.0");
        public static readonly StringBuilder NetApiName        = new StringBuilder("DK_Net");
        public static readonly StringBuilder NetApiPassword    = new StringBuilder("");
        public static readonly StringBuilder NetApiNodeName    = new StringBuilder("VLUI");

        /// <summary>
        /// Unicode character U+2022, the bullet.
        /// </summary>
        public const char Bullet = '\x2022';
        /// <summary>
        /// Binary units, each 1024 times the last: MB = 1,048,576, GB = 1,073,741,824, and TB =
        /// 1,099,511,627,776. TB is larger than int can hold, which is why these are long.
        /// </summary>
        public const long KB = 1024;
        public const long MB = KB * KB;
        public const long GB = KB * KB * KB;
        public const long TB = KB * KB * KB * KB;

        /// <summary>
        /// Minimum list view column width.
        /// </summary>
        public const int MIN_LISTVIEW_COLUMN_WIDTH = 40;

        /// <summary>
        /// The middle character is an en dash, not a hyphen, so replacing it with "-" changes the
        /// displayed text.
        /// </summary>
        public const string SpaceDashSpace = " – ";

        public const string Space = " ";

        public const string VLOCITY = "V-locity";
        public const string VLOCITY_VM_PROD_NAME = "V-locity VM";
        public const string VLOCITY_SERVER_PROD_NAME = "V-locity Server";
        public const string VLOCITY_ENDPOINT_PROD_NAME = "V-locity Endpoint";
        public const string ZALVODOR_PROD_NAME = "Zalvodor";


        /// <summary>
        /// Both are strings; NetApiServiceName is kept as text, not as an int.
        /// </summary>
        public const string LocalHost = "localhost";
        public const string NetApiServiceName = "8256";

        /// <summary>
        /// Compiled help file names for each product variant.
        /// </summary>
        public const string HELP_FILE_VLOCITY_SERVER = "VlocityServer.chm";
        public const string HELP_FILE_VLOCITY_VM = "Vlocity.chm";
        public const string HELP_FILE_VLOCITY_ENDPOINT = "VlocityEndpoint.chm";
        public const string HELP_FILE_ZALVODOR = "Zalvodor.chm";

        /// <summary>
        /// Topic page names that AppHelper.ShowHelp appends after "::/" to the help file path.
        /// </summary>
        public const string HelpTopicDefault = @"Welcome.htm";
        public const string HelpTopicWhatsNew = @"Whats_New.htm";
        public const string HelpTopicSystemOverview = @"System_Overview.htm";
        public const string HelpTopicRecentActivity = @"Recent_Activity_Report.htm";
        public const string HelpTopicManualOperations = @"Manual_Processes.htm";
        public const string HelpTopicBasicSystemConfiguration = @"Basic_Configuration_Settings.htm";
        public const string HelpTopicAdvancedSystemConfiguration = @"Advanced_Configuration_Settings.htm";
        public const string HelpTopicBasicDiscConfiguration = @"Basic_Disk_Health.htm";
        public const string HelpTopicAdvancedDiscConfiguration = @"Advanced_Disk_Health_Settings.htm";
        public const string HelpTopicTrialwareReport = @"Reports.htm";
        public const string HelpTopicSystemPerformanceReport = @"7_Day_Performance_History_Report.htm";
        public const string HelpTopicActivation = @"Activation.htm";
        public const string HelpTopicAbout = @"Software_License_Information.htm";
        public const string HelpTopicBenefitAnalysis = @"Benefit_Analysis_Report.htm";
        public const string HelpTopicTelemetryReport = @"System_Monitoring_Report.htm";
        public const string HelpTopicDiskHealthSummary = @"Disk_Health_Summary.htm";
        public const string HelpTopicDiskHealthDetails = @"Disk_Health_Details.htm";
        public const string HelpTopicDiskAlertReport = @"Disk_Alerts_Report.htm";
        public const string HelpTopicEnterLicenseKey = @"After_the_Installation.htm";
        public const string HelpTopicBenefits = @"Dashboard.htm";
        public const string HelpTopicIO_Performance = @"IO_Performance.htm";
        public const string HelpTopicAnalytics = @"Analytics.htm";
        public const string DebugTitle = @"Debug";

        public const string LoremIpsum = "Lorem Ipsum is simply dummy text of the printing and typesetting industry. Lorem Ipsum" +
                                         " has been the industry's standard dummy text ever since the 1500s, when an unknown printer" +
                                         " took a galley of type and scrambled it to make a type specimen book. It has survived not" +
                                         " only five centuries, but also the leap into electronic typesetting, remaining essentially" +
                                         " unchanged. It was popularised in the 1960s with the release of Letraset sheets " +
                                         "containing Lorem Ipsum passages, and more recently with desktop publishing software " +
                                         "like Aldus PageMaker including versions of Lorem Ipsum.";
    }
}
