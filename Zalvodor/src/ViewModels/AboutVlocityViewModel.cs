/*
 * Backs the About page as one shared MEF export. It takes the product data service once in the
 * constructor and reads version, key, license state and licensee from it on each get. Product name
 * and image paths switch on the edition flags from ProductInfoHelper. Navigation goes back to the
 * home page through Shell.
 */
using System;
using System.ComponentModel.Composition;
using System.Reflection;
using Zalvodor.Contracts;
using Zalvodor.Framework;
using Zalvodor.Properties;
using Zalvodor.Utils;

namespace Zalvodor.ViewModels
{
    //Vlocity
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IAboutVlocity))]
    public class AboutVlocityViewModel : DkScreen, IAboutVlocity
    {
        private readonly ProductData _productData;

        public AboutVlocityViewModel()
        {
            // Cast to the concrete ProductData; if the registered IProductData were another type,
            // the cast would throw InvalidCastException.
            _productData = (ProductData)Container.Get<IProductData>();
        }

        #region Commands
        public void ShowHomePage()
        {
            Shell.ShowHomePage();
        }
        #endregion Commands


        #region Public Properties

        public string ProductVersion
        {
            get { return _productData.FullVersionNumber; }
        }

        public string ProductKey
        {
            get { return _productData.ProductKey; }
        }

        public bool IsLicenseNonActivating
        {
            get { return _productData.IsLicenseNonActivating; }
        }

        public string Licensee
        {
            get { return _productData.LicenseeName; }
        }

        public string AboutUrl
        {
            get { return Resources.HelpAbout_Url; }
        }

        public string ExecutingAssemblyVersion
        {
            // Read from this assembly's metadata on each get, separately from ProductVersion,
            // which comes from product data.
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }


        public string ProductImageUrl
        {
            get
            {
                // Relative image paths resolved by the view that binds them; one edition gets its
                // logo and every other edition shares the second image.
                return ProductInfoHelper.IsZalvodor ? "../Images/Icons/Logo.png" : "../Images/VlocityIconSmall.png";
            }
        }

        public string AboutProductName
        {
            // Formats the localized about-line with the current edition name.
            get { return String.Format(Resources.HelpAbout_Vlocity, ProductInfoHelper.Product); }
        }

        public string FullProductName
        {
            // One edition builds its full name through product data; all others show the plain
            // edition name.
            get { return ProductInfoHelper.IsZalvodor ? _productData.GetZalvodorFullName() : ProductInfoHelper.Product; }
        }
        #endregion

        #region DkScreen Members

        public override string HelpTopic
        {
            get { return "Welcome.htm"; }
        }

        public string ProductImageSource
        {
            get
            {
                return ProductInfoHelper.IsZalvodor ? "../Images/Background_company_image.png" : "../Images/VlocityIcon.png";
            }
        }
        #endregion
    }
}
