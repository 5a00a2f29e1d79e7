/*
 * Gives screens read-through access to product and licence values. Nearly every property reads
 * ProductManager, ActivationData, ServiceManager or Settings.Default at call time instead of
 * caching, so a value changes as soon as its source does. The constructor hooks the static
 * ProductManager update event so that listeners of ProductDataLoaded hear about new engine data on
 * the UI thread. RegistryData is assigned from outside, and ProductKey stays empty until it is.
 */
using System;
using System.ComponentModel.Composition;
using System.Globalization;
using DkUserCtrl;
using Zalvodor.Contracts;
using Zalvodor.Framework;
using Zalvodor.Properties;
using Zalvodor.Utils;

namespace Zalvodor.ViewModels
{
    /// <summary>
    /// The product and licence data the screens read (MEF export of IProductData, one shared instance): the
    /// engine's product data as ProductManager keeps it, the activation state (ActivationData), the product
    /// key from the registry data SettingsManager hands over, and the reboot flag ServiceManager received.
    /// ProductDataLoaded is raised when the engine's product data has arrived. The trialware benefit analysis
    /// keeps its progress in the user settings, which App saves at exit, so a started analysis survives a restart.
    /// </summary>
    [Export(typeof(IProductData))]
    public class ProductData : IProductData
    {
        private readonly ProductManager _productManager;

        public ProductData()
        {
            _productManager = ProductManager.GetInstance();
            // The handler is added to a static event, so each constructed instance adds its own
            // subscription, and the event keeps that instance reachable.
            ProductManager.OnUpdatedProductData += (sender, args) => Execute.OnUIThread(ProductDataLoaded);
            ActivationData = new ActivationData();
        }

        public event Action ProductDataLoaded;

        public ActivationData ActivationData { get; private set; }

        public RegistryData RegistryData { get; set; }

        public bool DiskHealthNotAvailable { get; set; }

        #region Product and licence (from the engine)

        public int ProductCode
        {
            // Converts through object with the invariant culture, so a text value does not depend
            // on the user's locale.
            get { return Convert.ToInt32((object)_productManager.ProductCode, CultureInfo.InvariantCulture); }
        }

        public string FullVersionNumber { get { return _productManager.FullVersionNumber; } }
        public string LicenseeName { get { return _productManager.LicenseeName; } }
        public bool IsTrialware { get { return _productManager.IsTrialware; } }
        public bool IsExpired { get { return _productManager.IsExpired; } }
        public uint TrialDaysLeft { get { return (uint)_productManager.TrialDaysLeft; } }
        public uint TotalTrialDays { get { return (uint)_productManager.TotalTrialDays; } }
        public bool IsLicenseNonActivating { get { return _productManager.IsLicenseNonActivating; } }
        public bool HasDiskHealthFeature { get { return _productManager.HasDiskHealthFeature; } }
        public bool HasTelemetryFeature { get { return _productManager.HasTelemetryFeature; } }
        public bool IsReclaimSpaceAvailable { get { return _productManager.IsReclaimSpaceAvailable; } }
        public bool IsDefragAvailable { get { return _productManager.IsDefragAvailable; } }

        public bool IsActivationRequired { get { return ActivationData.IsActivationRequired; } }

        /// <summary>
        /// Asks the ServiceManager singleton on each access; nothing is stored here.
        /// </summary>
        public bool NeedsReboot { get { return ServiceManager.GetInstance().RebootRequired; } }

        /// <summary>
        /// Empty until RegistryData has been assigned.
        /// </summary>
        public string ProductKey { get { return RegistryData != null ? RegistryData.ProductKey : string.Empty; } }

        /// <summary>
        /// The product name with the version the engine reports.
        /// </summary>
        public string GetZalvodorFullName()
        {
            // A null or empty version gives the bare product name. A version of 9.1 gives the
            // product name, a space, then 9.1.
            return string.IsNullOrEmpty(FullVersionNumber) ? ProductInfoHelper.Product : ProductInfoHelper.Product + " " + FullVersionNumber;
        }

        #endregion

        #region Dates and web addresses (product registry settings)

        /// <summary>
        /// A missing date becomes DateTime.MinValue here, while the matching text property gives an
        /// empty string in the same case.
        /// </summary>
        public DateTime TrialwareExpiredDate { get { return _productManager.ExpirationDate.GetValueOrDefault(); } }

        public string TrialwareExpiredDateText
        {
            // ToShortDateString uses the current culture, so the text follows the user's locale.
            get { return _productManager.ExpirationDate.HasValue ? _productManager.ExpirationDate.Value.ToShortDateString() : string.Empty; }
        }

        public DateTime InstallationDate { get { return _productManager.InstallationDate.GetValueOrDefault(); } }

        public string InstalledDateText
        {
            get { return _productManager.InstallationDate.HasValue ? _productManager.InstallationDate.Value.ToShortDateString() : string.Empty; }
        }

        public string FeedbackUrl { get { return _productManager.FeedbackUrl; } }
        public string OnlineStoreUrl { get { return _productManager.OnlineStoreUrl; } }
        public string CheckForUpdatesUrl { get { return _productManager.CheckForUpdatesUrl; } }

        #endregion

        #region Product images

        public string ProductImageSource
        {
            // Relative image paths resolved by the view; the IsZalvodor flag picks which image set
            // is used.
            get { return ProductInfoHelper.IsZalvodor ? "../Images/Background_company_image.png" : "../Images/VlocityIcon.png"; }
        }

        public string ProductImageSourceSmall
        {
            get { return ProductInfoHelper.IsZalvodor ? "../Images/Icons/Logo.png" : "../Images/VlocityIconSmall.png"; }
        }

        #endregion

        #region Trialware benefit analysis

        public bool IsBenefitAnalyzerStarted
        {
            // No change notification is raised, so bound readers see a new value only when they
            // read it again.
            get { return Settings.Default.IsBenefitAnalyzerStarted; }
            set { Settings.Default.IsBenefitAnalyzerStarted = value; }
        }

        public bool IsBenefitAnalyzerCompleted
        {
            get { return Settings.Default.IsBenefitAnalyzerCompleted; }
            set { Settings.Default.IsBenefitAnalyzerCompleted = value; }
        }

        public TimeSpan TimeToCompleteBenefitAnalysis
        {
            get { return Settings.Default.TimeToCompleteBenefitAnalysis; }
            set { Settings.Default.TimeToCompleteBenefitAnalysis = value; }
        }

        #endregion
    }
}
