/*
 * Exposes product and licensing details to the What's New window, reading the name and icon choice
 * from ProductInfoHelper and the image, expiry, trial and install-date text from the product data
 * held in the container.
 */
using System.ComponentModel.Composition;
using Zalvodor.Contracts;
using Zalvodor.Framework;
using Zalvodor.Properties;
using Zalvodor.UserControls;
using Zalvodor.Utils;
using DkUserCtrl;

namespace Zalvodor.ViewModels
{
    [Export(typeof(IWhatsNewWindow))]
    public class WhatsNewWindowViewModel : ViewModelBase, IWhatsNewWindow
    {
        private readonly ProductData _productData;

        public WhatsNewWindowViewModel()
        {
            // Casting to the concrete ProductData throws InvalidCastException if the container
            // holds another IProductData implementation.
            _productData = (ProductData)Container.Get<IProductData>();
        }

        public string ProductName { get { return ProductInfoHelper.Product; } }

        public string ProductImageSource { get { return _productData.ProductImageSource; } }

        public bool IsExpired { get { return _productData.IsExpired; } }

        public bool IsTrialware { get { return _productData.IsTrialware; } }

        public string TrialwareExpiredDate { get { return _productData.TrialwareExpiredDateText; } }

        public string InstalledDate { get { return _productData.InstalledDateText; } }

        public string FullProductName { get { return ProductInfoHelper.Product; } }

        /// <summary>
        /// ProductInfoHelper.IsZalvodor picks the Zalvodor icon path; every other product gets the
        /// V-locity icon.
        /// </summary>
        public string GetProductIcon
        {
            get
            {
                if (ProductInfoHelper.IsZalvodor)
                    return @"/Zalvodor12.ico";
                return @"/V-locity4.ico";
            }
        }
    }
}
