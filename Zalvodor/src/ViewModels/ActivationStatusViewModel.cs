/*
 * Backs the screen that reports the result of an activation attempt. It reads the shared
 * ActivationData held by the container's product data and hooks NotifyAllPropertiesChange to both
 * its success and failure events, so the status bindings are re-read when an attempt ends. OK then
 * uses ActivationShell, which must be assigned before OK is called: after a failure it returns to
 * the activation screen, otherwise it closes the application.
 */
using System.ComponentModel.Composition;
using Zalvodor.Contracts;
using Zalvodor.Framework;
using Zalvodor.Properties;
using Zalvodor.Utils;

namespace Zalvodor.ViewModels
{
    [Export(typeof(IActivationStatus))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ActivationStatusViewModel : DkScreen, IActivationStatus
    {
        private readonly ActivationData _activationData;

        public IActivationShell ActivationShell { get; set; }

        public ActivationStatusViewModel()
        {
            // The cast assumes the registered IProductData is a ProductData; any other
            // implementation makes the constructor throw InvalidCastException.
            _activationData = ((ProductData) Container.Get<IProductData>()).ActivationData;
            _activationData.ActivationFailed += NotifyAllPropertiesChange;
            _activationData.ActivationSucceeded += NotifyAllPropertiesChange;
        }
        
        public void OK()
        {
            if (ActivationFailed)
                ActivationShell.ShowActivation();
            else
                ActivationShell.CloseApplication();
        }

        public bool IsActivating { get { return _activationData.IsActivating; } }

        public bool ActivationFailed { get { return !_activationData.ActivatedSuccessfully; } }

        public string ActivationStatusMessage
        {
            get
            {
                // While IsActivating is true, the fixed in-progress text is used, so the text from
                // ActivationData appears only once activation is no longer in progress.
                return IsActivating ? Resources.ActivationStatus_InProgress : _activationData.ActivationStatus;
            }
        }

        public string ManualActivationFailureMessage { get { return _activationData.ManualActivationStatus; } }

        public bool IsManualActivation { get { return false; } }

        public string ProductImageSource
        {
            get
            {
                return ProductInfoHelper.IsZalvodor ? "../Images/Background_company_image.png" : "../Images/VlocityIcon.png";
            }
        }

        public string Activation_Failed_Message
        {
            get
            {
                return string.Format(Resources.Activation_ZalvodorLicenseHasChanged_Message,
                    ProductInfoHelper.Product);
            }
        }
    }
}
