/*
 * Holds two kinds of product state that arrive by separate paths. The product answer
 * (ID_PRODUCT_DATA) comes from RpcCommMgr.UIUpdate and is handed whole to DataFields.Fill. Single
 * registry values come one at a time through RegistryManager's shared string and DWORD events.
 * Each Request method only starts an asynchronous request, and the value appears later in a field.
 * Only the product data, the feedback URL and the update URL raise events of their own, so the
 * dates, the store URL and the dashboard settings change without notice.
 */
using System;
using System.Globalization;
using Zalvodor.Core;

namespace DkUserCtrl
{
    /// <summary>
    /// Keeps the product and licence data as the engine sends them, and the product's registry settings
    /// (install and expiration dates, web addresses, dashboard options), which come through RegistryManager.
    /// </summary>
    public class ProductManager
    {
        private const uint CMD_REQUEST_PRODUCT_DATA = 0x22B1;
        private const uint ID_PRODUCT_DATA = 0x22C1;

        private const string PRODUCT_REG_PATH = "";
        private const string EXPIRATION_DATE = "ExpirationDate";
        private const string INSTALL_DATE = "InstallDate";
        private const string FEEDBACK_URL = "FeedbackURL";
        private const string ONLINE_STORE_URL = "OnlineStoreURL";
        private const string CHECK_FOR_UPDATE_URL = "CheckForUpdateURL";
        private const string DASHBOARD_DFRG_SUMMARY_ENABLED = "DashBoardUIDfrgSummaryEnabled";
        private const string DASHBOARD_REFRESH_TIMEOUT_SEC = "DashBoardRefreshTimeout_sec";

        private static ProductManager _instance;

        /// <summary>Raised when the product data (ID_PRODUCT_DATA) has arrived.</summary>
        public static event UpdateEventHandler OnUpdatedProductData;
        /// <summary>
        /// Static events let listeners subscribe before the instance exists, but they fire only
        /// after GetInstance has attached the handlers.
        /// </summary>
        public static event UpdateEventHandler OnUpdatedFeedbackURL;
        public static event UpdateEventHandler OnUpdatedUpdateURL;

        #region Product data, as the engine sends it (each element fills the field of its name)

        public string ProductCode;
        public string FullVersionNumber;
        public string LicenseeName;
        public bool IsTrialware;
        public bool IsExpired;
        public int TrialDaysLeft;
        public int TotalTrialDays;
        public bool IsLicenseNonActivating;
        public bool HasDiskHealthFeature;
        public bool HasTelemetryFeature;
        public bool IsReclaimSpaceAvailable;
        public bool IsDefragAvailable;

        #endregion

        #region Registry settings

        public DateTime? ExpirationDate;
        public DateTime? InstallationDate;
        public string FeedbackUrl;
        public string OnlineStoreUrl;
        public string CheckForUpdatesUrl;

        /// <summary>The dashboard hides its defragmentation summary (setting present and 0).</summary>
        public bool DisableDashboardDfrgSummary;

        /// <summary>Seconds between dashboard refreshes; 0: no automatic refresh.</summary>
        public double DashboardRefreshIntervalSec;

        #endregion

        /// <summary>
        /// All three handlers are attached once, when GetInstance creates the single instance;
        /// answers that arrive earlier are missed.
        /// </summary>
        private ProductManager()
        {
            RpcCommMgr.UIUpdate += OnUIUpdate;
            RegistryManager.OnUpdatedRegistryStringData += OnRegistryString;
            RegistryManager.OnUpdatedRegistryDWordData += OnRegistryDWord;
        }

        public static ProductManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new ProductManager();
            }
            return _instance;
        }

        public uint RequestData()
        {
            return RpcCommMgr.GetInstance().SendServiceCommand(CMD_REQUEST_PRODUCT_DATA);
        }

        public uint RequestProductExpirationDate() { return RequestString(EXPIRATION_DATE); }
        public uint RequestProductInstallDate() { return RequestString(INSTALL_DATE); }
        public uint RequestFeedbackURL() { return RequestString(FEEDBACK_URL); }
        public uint RequestOnlineStoreURL() { return RequestString(ONLINE_STORE_URL); }
        public uint RequestCheckForUpdateURL() { return RequestString(CHECK_FOR_UPDATE_URL); }
        public uint RequestDashBoardUIDfrgSummaryEnabled() { return RequestDWord(DASHBOARD_DFRG_SUMMARY_ENABLED); }
        public uint RequestDashBoardRefreshTimeout_sec() { return RequestDWord(DASHBOARD_REFRESH_TIMEOUT_SEC); }

        /// <summary>
        /// The returned value is RegistryManager's result for sending the request; the value itself
        /// comes back later through OnRegistryString.
        /// </summary>
        private static uint RequestString(string key)
        {
            return RegistryManager.GetInstance().RequestRegistryData(RegistryManager.TYPE_STRING, PRODUCT_REG_PATH, key);
        }

        /// <summary>
        /// As RequestString, but the answer arrives as a DWORD through OnRegistryDWord.
        /// </summary>
        private static uint RequestDWord(string key)
        {
            return RegistryManager.GetInstance().RequestRegistryData(RegistryManager.TYPE_DWORD, PRODUCT_REG_PATH, key);
        }

        /// <summary>
        /// Reads the value RegistryManager keeps from its latest answer, so it must run inside that
        /// event. The switch matches on the key name only, not the path, and keys that are not the
        /// product's are ignored.
        /// </summary>
        private void OnRegistryString(object sender, EventArgs e)
        {
            var registry = RegistryManager.GetInstance();
            string value = registry.registryValueString;
            switch (registry.registryKey)
            {
                case EXPIRATION_DATE:
                    // An unparseable or missing value sets the date to null instead of keeping an
                    // earlier one.
                    ExpirationDate = ParseDate(value);
                    break;
                case INSTALL_DATE:
                    InstallationDate = ParseDate(value);
                    break;
                case FEEDBACK_URL:
                    FeedbackUrl = value;
                    OnUpdatedFeedbackURL?.Invoke(this, EventArgs.Empty);
                    break;
                case ONLINE_STORE_URL:
                    OnlineStoreUrl = value;
                    break;
                case CHECK_FOR_UPDATE_URL:
                    CheckForUpdatesUrl = value;
                    OnUpdatedUpdateURL?.Invoke(this, EventArgs.Empty);
                    break;
            }
        }

        private void OnRegistryDWord(object sender, EventArgs e)
        {
            var registry = RegistryManager.GetInstance();
            switch (registry.registryKey)
            {
                case DASHBOARD_DFRG_SUMMARY_ENABLED:
                    // The setting counts as enabled unless it equals 0: a value of 1 leaves the
                    // summary shown and 0 hides it. An answer without a DWord element also arrives
                    // as 0, so it hides the summary too.
                    DisableDashboardDfrgSummary = registry.registryValueWord == 0;
                    break;
                case DASHBOARD_REFRESH_TIMEOUT_SEC:
                    // The ulong value widens to double; for example, 30 becomes 30.0 seconds.
                    DashboardRefreshIntervalSec = registry.registryValueWord;
                    break;
            }
        }

        /// <summary>
        /// Parses with the invariant culture so the text is read the same under any system locale;
        /// null or unreadable text yields null.
        /// </summary>
        private static DateTime? ParseDate(string value)
        {
            DateTime date;
            return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : (DateTime?)null;
        }

        /// <summary>
        /// A parse failure drops the answer silently: no fields change and no event is raised.
        /// </summary>
        private void OnUIUpdate(object sender, DkUIEventArgs e)
        {
            if (e.CmdId != ID_PRODUCT_DATA)
                return;
            var root = DataFields.Parse(e);
            if (root == null)
                return;
            DataFields.Fill(this, root);
            OnUpdatedProductData?.Invoke(this, EventArgs.Empty);
        }
    }
}
