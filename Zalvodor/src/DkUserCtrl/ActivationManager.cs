/*
 * Tracks activation and licence state for the UI as a lazily created singleton that subscribes to
 * RpcCommMgr.UIUpdate as soon as it is constructed. Outgoing calls go through RpcCommMgr. When a
 * call returns nonzero, the code is logged, a failure state is recorded and the matching static
 * event is raised immediately. Engine answers arrive asynchronously in OnUIUpdate, which keeps
 * only ids 0x22E1 to 0x22E5, parses them with DataFields.Parse, updates the fields and raises one
 * event per id. The events are static while the state lives on the instance, so handlers read
 * results through GetInstance.
 */
using System;
using Zalvodor.Core;

namespace DkUserCtrl
{
    /// <summary>
    /// Sends licence keys, activation codes and activation answers to the engine and keeps the activation and
    /// licence status the engine gives back. A request the engine refuses counts as a failed attempt; nothing
    /// counts as activated or licensed until the engine says so.
    /// </summary>
    public class ActivationManager
    {
        private const uint CMD_REQUEST_ACTIVATION_STRING = 0x22D1;
        /// <summary>
        /// The answer ids are consecutive, and OnUIUpdate's range check uses ID_ACTIVATION_DATA and
        /// ID_PRODUCT_STATUS as the ends, so an id added outside 0x22E1 to 0x22E5 would be dropped.
        /// </summary>
        private const uint ID_ACTIVATION_DATA = 0x22E1;
        private const uint ID_ACTIVATION_STRING = 0x22E2;
        private const uint ID_ACTIVATION_ATTEMPT_STATUS = 0x22E3;
        private const uint ID_MANUAL_ACTIVATION_STATUS = 0x22E4;
        private const uint ID_PRODUCT_STATUS = 0x22E5;

        /// <summary>Status code before any attempt was made.</summary>
        private const uint NO_ATTEMPT = uint.MaxValue;

        /// <summary>
        /// Created on the first GetInstance call.
        /// </summary>
        private static ActivationManager _instance;

        /// <summary>
        /// These events are static, so subscribers need no instance, but the sender passed is the
        /// singleton, which holds the state they read.
        /// </summary>
        public static event UpdateEventHandler OnUpdatedActivationStatusData;
        public static event UpdateEventHandler OnUpdatedActivationStringData;
        public static event UpdateEventHandler OnUpdatedProductStatus;
        public static event UpdateEventHandler OnUpdatedActivationAttemptStatusData;
        public static event UpdateEventHandler OnUpdatedManualActivationStatusData;

        /// <summary>Engine's status code of the last automatic activation attempt; 0 is success.</summary>
        public uint attemptStatusCode = NO_ATTEMPT;

        /// <summary>Engine's status code of the last manual activation (activation code); 0 is success.</summary>
        public uint manualActivationStatusCode = NO_ATTEMPT;

        /// <summary>Text the user hands over for a manual activation.</summary>
        public string activationString;

        /// <summary>
        /// Starts as true, so activation counts as required until ID_ACTIVATION_DATA says
        /// otherwise; a missing element in that answer also gives true.
        /// </summary>
        public bool IsActivationRequired = true;
        public uint ActivationHoursLeft;

        /// <summary>
        /// These are the values before any engine answer; they change only through the Send
        /// methods' refusal paths or OnUIUpdate.
        /// </summary>
        private ProductStatus _productStatus = ProductStatus.LicenseNotSet;
        private ManualStatus _manualStatus = ManualStatus.Failure;

        /// <summary>
        /// The constructor is private so that only GetInstance creates the object. Because it
        /// subscribes here, answers are missed if they arrive before the first GetInstance call.
        /// </summary>
        private ActivationManager()
        {
            RpcCommMgr.UIUpdate += OnUIUpdate;
        }

        public static ActivationManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new ActivationManager();
            }
            return _instance;
        }

        public ProductStatus GetProductStatus()
        {
            return _productStatus;
        }

        public ManualStatus GetManualActivationStatus()
        {
            return _manualStatus;
        }

        /// <summary>
        /// Returns only the status of sending; the activation data arrives later through
        /// OnUIUpdate.
        /// </summary>
        public uint RequestActivationData()
        {
            return RpcCommMgr.GetInstance().SendServiceCommand((uint)RPCCommandIDs.ID_AL_CMD_GET_ACTIVATION_DATA);
        }

        public uint RequestActivationStringData()
        {
            return RpcCommMgr.GetInstance().SendServiceCommand(CMD_REQUEST_ACTIVATION_STRING);
        }

        /// <summary>
        /// On refusal the engine's code becomes the manual status code and Failure is set, with the
        /// event raised at once. On 0 nothing changes here; Success is set only when
        /// ID_MANUAL_ACTIVATION_STATUS arrives.
        /// </summary>
        public uint SendActivationCode(string code)
        {
            uint ret = RpcCommMgr.GetInstance().SendActivationCode(code);
            if (ret != 0)
            {
                LogHelper.Log(LogLevel.Error, "ActivationManager: the engine refused the activation code: " + ret);
                manualActivationStatusCode = ret;
                _manualStatus = ManualStatus.Failure;
                OnUpdatedManualActivationStatusData?.Invoke(this, EventArgs.Empty);
            }
            return ret;
        }

        /// <summary>
        /// On refusal the code is stored in attemptStatusCode, replacing NO_ATTEMPT, and the
        /// attempt event fires; a result of 0 leaves the state untouched.
        /// </summary>
        public uint SendActivationUserResponse(bool doActivateNow, int hoursTillNextReminder)
        {
            uint ret = RpcCommMgr.GetInstance().SendActivationUserResponse(doActivateNow, hoursTillNextReminder);
            if (ret != 0)
            {
                LogHelper.Log(LogLevel.Error, "ActivationManager: the engine refused the activation request: " + ret);
                attemptStatusCode = ret;
                OnUpdatedActivationAttemptStatusData?.Invoke(this, EventArgs.Empty);
            }
            return ret;
        }

        /// <summary>
        /// A refused key always sets UnknownError, whatever the code. A later ID_PRODUCT_STATUS
        /// answer overwrites it.
        /// </summary>
        public uint SendCdKey(string cdKey)
        {
            uint ret = RpcCommMgr.GetInstance().SendCdKey(cdKey);
            if (ret != 0)
            {
                LogHelper.Log(LogLevel.Error, "ActivationManager: the engine refused the licence key: " + ret);
                _productStatus = ProductStatus.UnknownError;
                OnUpdatedProductStatus?.Invoke(this, EventArgs.Empty);
            }
            return ret;
        }

        private void OnUIUpdate(object sender, DkUIEventArgs e)
        {
            // Every manager shares UIUpdate, so ids outside this manager's range are dropped
            // before any parsing.
            if (e.CmdId < ID_ACTIVATION_DATA || e.CmdId > ID_PRODUCT_STATUS)
                return;
            // When the answer can't be parsed, the method returns with no state change and no
            // event.
            var root = DataFields.Parse(e);
            if (root == null)
                return;

            switch (e.CmdId)
            {
                case ID_ACTIVATION_DATA:
                    // The nullable casts let missing elements fall back to defaults: activation
                    // stays required and hours left becomes 0.
                    IsActivationRequired = (bool?)root.Element("IsActivationRequired") ?? true;
                    ActivationHoursLeft = (uint?)root.Element("ActivationHoursLeft") ?? 0;
                    OnUpdatedActivationStatusData?.Invoke(this, EventArgs.Empty);
                    break;
                case ID_ACTIVATION_STRING:
                    // Can become null when the element is missing, so listeners must handle a null
                    // string.
                    activationString = (string)root.Element("ActivationString");
                    OnUpdatedActivationStringData?.Invoke(this, EventArgs.Empty);
                    break;
                case ID_ACTIVATION_ATTEMPT_STATUS:
                    // A missing code resets the status to NO_ATTEMPT, the same as before any
                    // attempt.
                    attemptStatusCode = (uint?)root.Element("StatusCode") ?? NO_ATTEMPT;
                    OnUpdatedActivationAttemptStatusData?.Invoke(this, EventArgs.Empty);
                    break;
                case ID_MANUAL_ACTIVATION_STATUS:
                    manualActivationStatusCode = (uint?)root.Element("StatusCode") ?? NO_ATTEMPT;
                    ManualStatus manualStatus;
                    // Enum.TryParse also accepts numeric text such as "7", which yields an
                    // undefined value, hence the IsDefined check. On any failure the status
                    // follows the code: 0 gives Success and, for example, 5 gives Failure.
                    if (!Enum.TryParse((string)root.Element("ManualStatus"), out manualStatus) || !Enum.IsDefined(typeof(ManualStatus), manualStatus))
                        manualStatus = manualActivationStatusCode == 0 ? ManualStatus.Success : ManualStatus.Failure;
                    _manualStatus = manualStatus;
                    OnUpdatedManualActivationStatusData?.Invoke(this, EventArgs.Empty);
                    break;
                case ID_PRODUCT_STATUS:
                    ProductStatus status;
                    // Missing, unparsable or numeric-but-undefined text, such as "99", all become
                    // UnknownError.
                    _productStatus = Enum.TryParse((string)root.Element("ProductStatus"), out status) && Enum.IsDefined(typeof(ProductStatus), status)
                        ? status : ProductStatus.UnknownError;
                    OnUpdatedProductStatus?.Invoke(this, EventArgs.Empty);
                    break;
            }
        }
    }
}
