/*
 * Collects a license key typed into six segments, five of 5 characters and a last one of 4,
 * reports when all are filled, and passes the 29-character concatenation to the activation data.
 * The outcome does not come back from OK but through the LicenseUpdated event, whose handler
 * either navigates to the success page or marks the entry as failed and refreshes the messages.
 * The class is exported as a shared part for IEnterLicenseKey, so a container holds one instance
 * and subscribes once.
 */
using System;

using System.ComponentModel.Composition;
using Zalvodor.Contracts;
using Zalvodor.Framework;
using Zalvodor.Properties;
using Zalvodor.Utils;

namespace Zalvodor.ViewModels
{
    [Export(typeof(IEnterLicenseKey))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class EnterLicenseKeyViewModel : DkScreen, IEnterLicenseKey
    {
        /// <summary>
        /// Five segments of this length plus the last segment give 5 × 5 + 4 = 29 characters.
        /// </summary>
        private const int KEY_SEGMENT_MAX_LENGTH = 5;
        private const int LAST_KEY_LENGTH = 4;

        private readonly ActivationData _activationData;

        private String _keySegment1;
        private String _keySegment2;
        private String _keySegment3;
        private String _keySegment4;
        private String _keySegment5;
        private String _keySegment6;

        public EnterLicenseKeyViewModel()
        {
            // The cast requires the registered IProductData to be a ProductData; any other
            // implementation throws InvalidCastException here.
            _activationData = ((ProductData)Container.Get<IProductData>()).ActivationData;
            _activationData.LicenseUpdated += ActivationDataOnLicenseUpdated;
        }

        private void ActivationDataOnLicenseUpdated(DkUserCtrl.ProductStatus productStatus)
        {
            // Only paid or trial status counts as success; every other status is treated as a
            // failed key.
            if (productStatus == DkUserCtrl.ProductStatus.PlPaid || productStatus == DkUserCtrl.ProductStatus.PlTrial)
            {
                // Cleared on success so the messages return to the waiting-for-entry text.
                HasKeyFailed = false;
                Shell.ShowLicenseKeySuccess();
            }
            else
            {
                HasKeyFailed = true;
                // HasKeyFailed raises no notification itself, so all properties are refreshed to
                // update StatusMessage and InstructionMessage.
                NotifyAllPropertiesChange();
            }
        }

        public void OK()
        {
            // Sends the joined key even if IsKeyComplete is false.
            _activationData.LicenseProduct(LicenseKey);
        }

        public void Cancel()
        {
            Shell.ShowHomePage();
        }

        public String KeySegment1
        {
            get { return _keySegment1; }
            set
            {
                _keySegment1 = value;
                // Each segment setter notifies only IsKeyComplete, not the segment property
                // itself.
                NotifyOfPropertyChange(() => IsKeyComplete);
            }
        }

        public String KeySegment2
        {
            get { return _keySegment2; }
            set
            {
                _keySegment2 = value;
                NotifyOfPropertyChange(() => IsKeyComplete);
            }
        }

        public String KeySegment3
        {
            get { return _keySegment3; }
            set
            {
                _keySegment3 = value;
                NotifyOfPropertyChange(() => IsKeyComplete);
            }
        }

        public String KeySegment4
        {
            get { return _keySegment4; }
            set
            {
                _keySegment4 = value;
                NotifyOfPropertyChange(() => IsKeyComplete);
            }
        }

        public String KeySegment5
        {
            get { return _keySegment5; }
            set
            {
                _keySegment5 = value;
                NotifyOfPropertyChange(() => IsKeyComplete);
            }
        }

        public String KeySegment6
        {
            get { return _keySegment6; }
            set
            {
                _keySegment6 = value;
                NotifyOfPropertyChange(() => IsKeyComplete);
            }
        }

        public bool IsKeyComplete
        {
            get
            {
                // Lengths must match exactly: 5,5,5,5,5,4 gives true, while a null segment or a
                // last segment of 5 characters gives false.
                return _keySegment1 != null && _keySegment1.Length == KEY_SEGMENT_MAX_LENGTH
                    && _keySegment2 != null && _keySegment2.Length == KEY_SEGMENT_MAX_LENGTH
                    && _keySegment3 != null && _keySegment3.Length == KEY_SEGMENT_MAX_LENGTH
                    && _keySegment4 != null && _keySegment4.Length == KEY_SEGMENT_MAX_LENGTH
                    && _keySegment5 != null && _keySegment5.Length == KEY_SEGMENT_MAX_LENGTH
                    && _keySegment6 != null && _keySegment6.Length == LAST_KEY_LENGTH;
            }
        }

        public String LicenseKey
        {
            get
            {
                // Joined without separators; a null segment adds nothing, as C# string
                // concatenation treats null as empty.
                return _keySegment1 + _keySegment2 + _keySegment3 + _keySegment4 + _keySegment5 + _keySegment6;
            }
        }

        public bool HasKeyFailed { get; set; }

        public String StatusMessage
        {
            get { return HasKeyFailed ? Resources.License_Status_KeyFailed : Resources.License_Status_WaitingForEntry; }
        }

        public String InstructionMessage
        {
            get
            {
                // On failure the instruction text comes from the activation data's error message.
                return HasKeyFailed ? _activationData.LicenseErrorMessage : Resources.License_Message_WaitingForEntry;
            }
        }

        public void ShowHelp()
        {
            AppHelper.ShowHelp(@"After_the_Installation.htm");
        }
    }
}
