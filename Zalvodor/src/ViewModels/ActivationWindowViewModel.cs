/*
 * Hosts the activation screens in one conductor window, exported through MEF as IActivationWindow
 * with a shared creation policy. On construction it resolves the product data and at once
 * activates the activation screen. ShowActivation and ShowActivationStatus switch between the two
 * screens, and each screen is given this object as its ActivationShell. The remaining properties
 * supply the window's title, icon and product details.
 */
namespace Zalvodor.ViewModels
{
    using System.ComponentModel.Composition;
    using System.Reflection;
    using System.Windows;
    using Zalvodor.Contracts;
    using Zalvodor.Framework;
    using Zalvodor.Utils;

    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IActivationWindow))]
    public class ActivationWindowViewModel : ScreenConductor, IActivationWindow, IActivationShell
    {
        private readonly ProductData _productData;

        public ActivationWindowViewModel()
        {
            // The cast to the concrete ProductData means a different IProductData implementation
            // in the container would throw InvalidCastException here.
            _productData = (ProductData)Container.Get<IProductData>();
            ShowActivation();
        }

        public string InstalledDate
        {
            get { return _productData.InstalledDateText; }
        }

        public string ProductImageSource
        {
            get { return _productData.ProductImageSource; }
        }

        public void ShowHelp()
        {
            AppHelper.ShowHelp("Activation.htm");
        }

        public bool IsTrialware
        {
            get { return _productData.IsTrialware; }
        }

        public string ProductName
        {
            get { return ProductInfoHelper.Product; }
        }

        public void ShowActivationStatus()
        {
            // Resolved through the interface, then cast to the concrete view model so
            // ActivationShell can be set before ActivateItem; the back-reference is therefore in
            // place when the screen is activated.
            var screen = (DkScreen)Container.Get<IActivationStatus>();
            ((ActivationStatusViewModel)screen).ActivationShell = this;
            ActivateItem(screen);
        }

        public void ShowActivation()
        {
            var screen = (DkScreen)Container.Get<IActivation>();
            ((ActivationViewModel)screen).ActivationShell = this;
            ActivateItem(screen);
        }

        public void CloseApplication()
        {
            // Set before Shutdown so that code running during shutdown sees IsAppClosing as true.
            IsAppClosing = true;
            Application.Current.Shutdown();
        }

        public bool CanCloseActivationWindow()
        {
            return true;
        }

        public void ShowScreenAfterActivation(bool isCalledFromLicenseProcess)
        {
            throw new System.InvalidOperationException();
        }

        public bool IsAppClosing { get; private set; }

        public string ScreenTitle
        {
            get
            {
                // Starts from the product name. When IsZalvodor is true it is replaced by the full
                // name, and at Debug log level the assembly version is appended after a dash.
                var title = ProductInfoHelper.Product;

                if (ProductInfoHelper.IsZalvodor)
                {
                    title = _productData.GetZalvodorFullName();
                }

                if (Core.LogHelper.LogLevel == Core.LogLevel.Debug)
                {
                    title += " – " + Assembly.GetExecutingAssembly().GetName().Version;
                }

                return title;
            }
        }

        public string GetProductIcon
        {
            get
            {
                return ProductInfoHelper.IsZalvodor ? "/Zalvodor12.ico" : "/V-locity4.ico";
            }
        }
    }
}
