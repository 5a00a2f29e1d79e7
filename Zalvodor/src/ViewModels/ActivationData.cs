/*
 * Wraps the ActivationManager singleton for the activation screens. It listens to the manager's
 * static update events, moves each onto the UI thread, and turns them into its own events and
 * state flags. The Start methods record whether a manual or an automatic attempt is under way;
 * when a result arrives, ActivationAttemptUpdate reads the matching status code and raises
 * ActivationSucceeded or ActivationFailed. The other properties read the manager's current values
 * on each access and map status enums to resource strings.
 */
namespace Zalvodor.ViewModels
{
    using System;
    using System.Windows;
    using Zalvodor;
    using Zalvodor.Framework;
    using Zalvodor.Utils;
    using Zalvodor.Views;
    using DkUserCtrl;

    public class ActivationData
    {
        private readonly ActivationManager _activationManager;

        public ActivationData()
        {
            // Handlers are attached before the two data requests at the end of the constructor, so
            // replies to those requests already have a listener; each handler runs through
            // Execute.OnUIThread.
            ActivationManager.OnUpdatedActivationStatusData += (sender, args) => Execute.OnUIThread(Load);
            ActivationManager.OnUpdatedActivationStringData += (sender, args) => Execute.OnUIThread(ActivationStringUpdated);
            ActivationManager.OnUpdatedProductStatus += (sender, args) => Execute.OnUIThread(HandleLicenseStatus);
            ActivationManager.OnUpdatedActivationAttemptStatusData += (sender, args) => Execute.OnUIThread(ActivationAttemptUpdate);
            ActivationManager.OnUpdatedManualActivationStatusData += (sender, args) => Execute.OnUIThread(ActivationAttemptUpdate);
            _activationManager = ActivationManager.GetInstance();
            ApiHelper.ActivationManager_RequestActivationData();
            ApiHelper.ActivationManager_RequestActivationStringData();
        }

        public event Action ActivationSucceeded;

        public event Action ActivationFailed;

        public event Action ActivationStringUpdated;

        public event Action<ProductStatus> LicenseUpdated;

        public bool IsActivating { get; private set; }
        public bool IsManualActivation { get; private set; }
        public bool IsLoaded { get; private set; }

        /// <summary>
        /// Does nothing when LicenseUpdated has no subscriber; otherwise passes the product status
        /// the manager holds at that moment.
        /// </summary>
        private void HandleLicenseStatus()
        {
            if (LicenseUpdated == null)
            {
                return;
            }
            LicenseUpdated(_activationManager.GetProductStatus());
        }

        /// <summary>
        /// Both the attempt-status and the manual-status events land here. IsManualActivation, set
        /// by the last Start call, decides which status code ActivatedSuccessfully reads, so a
        /// Start method must run before its result event.
        /// </summary>
        private void ActivationAttemptUpdate()
        {
            IsActivating = false;
            if (ActivatedSuccessfully)
            {
                Execute.OnUIThread(ActivationSucceeded);
            }
            else
            {
                Execute.OnUIThread(ActivationFailed);
            }
        }

        public string ActivationStatus
        {
            get
            {
                return ActivatedSuccessfully ? Properties.Resources.ActivationStatus_Success : Properties.Resources.ActivationStatus_Failure;
            }
        }

        /// <summary>
        /// Success, PartialSuccess and InvalidInput each get their own message; any other
        /// ManualStatus falls through to the general failure text.
        /// </summary>
        public string ManualActivationStatus
        {
            get
            {
                switch (_activationManager.GetManualActivationStatus())
                {
                    case ManualStatus.Success:
                        return Properties.Resources.ActivationStatus_Success;

                    case ManualStatus.PartialSuccess:
                        return Properties.Resources.ActivationStatus_PartialSuccessMessage;

                    case ManualStatus.InvalidInput:
                        return Properties.Resources.ActivationStatus_InvalidInputMessage;
                }
                return Properties.Resources.ActivationStatus_Failure;
            }
        }

        public bool ActivatedSuccessfully
        {
            get
            {
                // A status code of zero means success; for example, after StartManualActivation
                // only manualActivationStatusCode is checked, even if attemptStatusCode is
                // nonzero.
                return IsManualActivation ? _activationManager.manualActivationStatusCode == 0 : _activationManager.attemptStatusCode == 0;
            }
        }

        private void Load()
        {
            IsLoaded = true;
        }

        public bool IsActivationRequired
        {
            get { return _activationManager.IsActivationRequired; }
        }

        public string ActivationString
        {
            get { return _activationManager.activationString; }
        }

        public int NumActivationDays
        {
            // Gives whole days, rounded down: 47 hours left gives 1, and 23 hours gives 0, while
            // IsActivationExpired stays false until the hours reach exactly 0.
            get { return (int)(_activationManager.ActivationHoursLeft / 24); }
        }

        public bool IsActivationExpired
        {
            get { return _activationManager.ActivationHoursLeft == 0; }
        }

        public void StartManualActivation(string activationCode)
        {
            IsActivating = true;
            IsManualActivation = true;
            _activationManager.SendActivationCode(activationCode);
        }

        public void StartAutomaticActivation()
        {
            IsActivating = true;
            IsManualActivation = false;

            int SECONDS_IN_DAY = 24;

            _activationManager.SendActivationUserResponse(true, SECONDS_IN_DAY);
        }

        /// <summary>
        /// Returns nothing; callers learn the outcome only through LicenseUpdated, when the manager
        /// raises OnUpdatedProductStatus.
        /// </summary>
        internal void LicenseProduct(string licenseKey)
        {
            _activationManager.SendCdKey(licenseKey);
        }

        public string LicenseErrorMessage
        {
            get
            {
                // Only the four listed statuses yield a message, and LicenseNotSet shares the
                // upgrade-error text; every other status gives an empty string.
                switch (_activationManager.GetProductStatus())
                {
                    case ProductStatus.VerificationError:
                        return Properties.Resources.LicenseMessage_InvalidKey;

                    case ProductStatus.UpgradeError:
                        return Properties.Resources.LicenseMessage_UpgradeError;

                    case ProductStatus.LicenseNotSet:
                        return Properties.Resources.LicenseMessage_UpgradeError;

                    case ProductStatus.UnknownError:
                        return Properties.Resources.LicenseMessage_UnknownError;
                }

                return string.Empty;
            }
        }
    }
}
