/*
 * Drives the screen where the user picks automatic or manual activation and starts it. It reads
 * the same container-provided ActivationData as the status screen and refreshes all bindings when
 * the activation string changes. Manual mode is one flag, and IsAutomaticActivation is its
 * inverse. In manual mode the user copies ActivationString to the clipboard and pastes back an
 * ActivationCode, with IsCopyEnabled and CanActivate gating those steps. StartActivation hands off
 * to ActivationData and then asks ActivationShell, which must be set first, to show the status
 * screen.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Zalvodor.Contracts;
using Zalvodor.Framework;
using Zalvodor.Properties;
using Zalvodor.Utils;

namespace Zalvodor.ViewModels
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IActivation))]
    public class ActivationViewModel : DkScreen, IActivation
    {
        private bool _isManualActivation;
        private string _activationCode;

        private readonly ActivationData _activationData;

        public IActivationShell ActivationShell { get; set; }
        /// <summary>
        /// Set by the caller before use; when true, CanCloseWindow refuses to close and the shell
        /// is told so after activation.
        /// </summary>
        public bool IsCalledFromLicenseProcess { get; set; }

        public bool IsExpired { get { return true; } }

        public ActivationViewModel()
        {
            _activationData = ((ProductData) Container.Get<IProductData>()).ActivationData;
            _activationData.ActivationStringUpdated += NotifyAllPropertiesChange;
        }

        public override string HelpTopic
        {
            get { return "Activation.htm"; }
        }

        public string DaysUntilActivationExpiresMessageText
        {
            get
            {
                // Before expiry the warning shows NumActivationDays with matching wording: 1 gives
                // the singular day text, while 0 or 3 give the plural. After expiry a fixed
                // message naming the product is returned instead.
                if (!IsActivationExpired)
                    return string.Format(Resources.Activation_WarningMessage, _activationData.NumActivationDays,
                                         _activationData.NumActivationDays == 1
                                             ? Resources.Common_DayLowercase
                                             : Resources.Common_DaysLowercase);
                return string.Format(Resources.ActivationViewModel_ExpiredMessage, (ProductInfoHelper.Product));
            }
        }

        public bool IsAutomaticActivation
        {
            get { return !IsManualActivation; }
            // Writing through IsManualActivation keeps one backing flag, so both radio-button
            // properties always agree and share one notification path.
            set { IsManualActivation = !value; }
        }

        public bool IsManualActivation
        {
            get { return _isManualActivation; }
            set
            {
                _isManualActivation = value;
                // Notifying every property refreshes IsAutomaticActivation, CanActivate and
                // IsCopyEnabled, which all read this flag.
                NotifyAllPropertiesChange();
            }
        }

        public string ActivationString
        {
            get { return _activationData.ActivationString; }
        }

        public string ActivationCode
        {
            get { return _activationCode; }
            set
            {
                _activationCode = value;
                NotifyOfPropertyChange(() => ActivationCode);
                // In manual mode CanActivate depends on the code, so it is re-evaluated on every
                // edit, including a paste.
                NotifyOfPropertyChange(() => CanActivate);
            }
        }

        public bool IsCopyEnabled
        {
            get { return !string.IsNullOrEmpty(ActivationString) && _isManualActivation; }
        }

        public bool CanActivate
        {
            // Automatic mode is always allowed; manual mode needs a non-empty code, so null or ""
            // disables activation.
            get { return !_isManualActivation || !string.IsNullOrEmpty(_activationCode); }
        }

        public bool ActivationFailed
        {
            get { return false; }
        }

        public void StartActivation()
        {
            if (IsManualActivation)
                _activationData.StartManualActivation(ActivationCode);
            else
                _activationData.StartAutomaticActivation();
            
            // The status screen is shown right after starting, in either mode.
            ActivationShell.ShowActivationStatus();
        }

        public bool IsActivationExpired
        {
            get { return _activationData.IsActivationExpired; }
        }

        public void ShowScreenAfterActivation()
        {
            ActivationShell.ShowScreenAfterActivation(IsCalledFromLicenseProcess);
        }

        public void Copy()
        {
            Clipboard.SetData(DataFormats.Text, ActivationString);
        }

        public void Paste()
        {
            // When the clipboard holds no text, the as cast yields null, which leaves CanActivate
            // false in manual mode.
            ActivationCode = Clipboard.GetData(DataFormats.Text) as string;
        }

        public bool CanCloseWindow()
        {
            // Closing is refused whenever the screen was opened from the license process;
            // otherwise the shell decides.
            return (!IsCalledFromLicenseProcess && ActivationShell.CanCloseActivationWindow());
        }

        public string ActivationUrl
        {
            get { return Resources.Activation_Step3Url; }
        }

        public string ProductImageSource
        {
            get
            {
                return ProductInfoHelper.IsZalvodor ? "../Images/Background_company_image.png" : "../Images/VlocityIcon.png";
            }
        }

        public string ActivationGracePeriodExpired
        {
            get { return string.Format(Resources.Activation_GracePeriodExpired, ProductInfoHelper.Product); }
        }

        public string ActivateAutomaticallyRadioButton
        {
            get { return string.Format(Resources.Activation_ActivateAutomatically_RadioButton_Text, ProductInfoHelper.Product); }
        }

        public string ActivateManuallyRadioButton
        {
            get { return string.Format(Resources.Activation_ActivateManually_RadioButton_Text, ProductInfoHelper.Product); }
        }

        public string ActivationRecommendationMessage
        {
            get
            {
                return ProductInfoHelper.IsZalvodor ? Resources.Activation_Recommendation_Message_Zalvodor : Resources.Activation_Recommendation_Message;
            }
        }

        public string ActivationActivateButtonToolTip
        {
            get { return string.Format(Resources.Activation_Activate_Button_ToolTip, ProductInfoHelper.Product); }
        }

    }
}
