/*
 * Turns a raw driver status word and a product status bit set into a health state and alert text.
 * Callers set the write-only DriverStatus and ProductStatus, then read ImHelthState, Message or
 * Description. Each getter recomputes from the two stored values, so the values must be set before
 * reading. Message is empty unless the state is Error. It then adds at most one product line and
 * at most one driver line. The driver line is built by decoding the word through DrvStatus and
 * naming the first field that holds a nonzero code.
 */
namespace Zalvodor.ViewModels
{
    public class IMAlert
    {
        #region driver error statuses

        //failed status/error codes 
        private const int DRVSTATUS_NOINST = 1; //error (driver instance could not be found) 
        private const int DRVSTATUS_NORUN = 2;  // error (driver could not be started) 
        private const int DRVSTATUS_NOATT = 3;  // error (driver was not attached) 

        #endregion

        #region product status's

        /// <summary>
        /// Each flag is a single bit, so several can be set in one product word and each is tested
        /// with a mask.
        /// </summary>
        public const int PRD_STATUS_TCE_LOAD = 0x0001;
        public const int PRD_STATUS_TCE_INIT = 0x0002;
        public const int PRD_STATUS_TCE_START = 0x0004;
        public const int PRD_STATUS_TCE_DUPID = 0x0008;
        public const int PRD_STATUS_TCE_CSV = 0x0010;
        public const int PRD_STATUS_MEM_LOW = 0x0020;
        public const int PRD_STATUS_MEM_CRITICAL = 0x0040;
        public const int PRD_STATUS_MEM_SQL = 0x0080;
        public const int PRD_STATUS_GEN_REBOOT  = 0x0100; 

        /// <summary>
        /// The sum comes to 0x11F: every flag except the three memory ones, and only these bits can
        /// make the state Error.
        /// </summary>
        private const int PRD_STATUS_MASK_NON_MEM = PRD_STATUS_TCE_LOAD |
                                                PRD_STATUS_TCE_INIT |
                                                PRD_STATUS_TCE_START |
                                                PRD_STATUS_TCE_DUPID |
                                                PRD_STATUS_TCE_CSV | 
                                                PRD_STATUS_GEN_REBOOT;//1 + 2 + 4 + 8 + 16 + 256

        private const int PRD_STATUS_MASK_MEM = PRD_STATUS_MEM_LOW |
                                            PRD_STATUS_MEM_CRITICAL |
                                            PRD_STATUS_MEM_SQL;//32 + 64 + 128

        #endregion

        /// <summary>
        /// Both start at zero, so a new instance reports Healthy and gives empty Message and
        /// Description.
        /// </summary>
        private ulong _driverStatus = 0;
        private ulong _productStatus = 0;
 
        public ulong DriverStatus
        {
            set { _driverStatus = value; }
        }

        public ulong ProductStatus
        {
            set { _productStatus = value; }
        }

        /// <summary>
        /// Error when the driver word is nonzero or any non-memory flag is set, and Healthy
        /// otherwise; Warning is never returned here. Example: product 0x40 masked with 0x11F is 0,
        /// which gives Healthy, while 0x41 gives Error.
        /// </summary>
        public IMState ImHelthState
        {
            get
            {
                // any Driver Status means bad
                if(_driverStatus > 0)
                    return IMState.Error;
                // any non-memory product status means bad
                if ((_productStatus & PRD_STATUS_MASK_NON_MEM) > 0)
                    return IMState.Error;
                // otherwise, everything is Alright
                else
                    return IMState.Healthy;
            }
        }

        public string Message
        {
            get
            {
                var _message = "";
                // Memory-only flags do not cause Error, so on their own they never produce any
                // text.
                if (ImHelthState != IMState.Error) return _message;
                
                /* NOT checking MEM status, only for display purpose */
                if (_productStatus > 0)
                {
                    // Any nonzero product word reaches the appender, but it may add nothing. For
                    // example, 0x20 together with a driver error yields only the driver line.
                    _message = AppendProductStatusMessage(_message);
                }
                    
                if (_driverStatus > 0)
                {
                    // The driver line always comes after any product line.
                    _message = AppendDriverStatusMessage(_message);
                }
                return _message;
            }
        }

        /// <summary>
        /// Appends one line, for the highest-priority flag that is set. The order is reboot
        /// pending, then load, init, start, duplicate ID and cluster, and any other set flags get
        /// no line. Example: 0x0104 yields only the reboot line.
        /// </summary>
        private string AppendProductStatusMessage(string strMessage)
        {
            string strTemp = strMessage;

            // Comparing the masked value with the flag itself tests that single bit.
            if(PRD_STATUS_GEN_REBOOT == (_productStatus & PRD_STATUS_GEN_REBOOT))
            {
                strTemp = strTemp + Zalvodor.Properties.Resources.Alert_PDT_Reboot_Pending + System.Environment.NewLine;
            }
            else if (PRD_STATUS_TCE_LOAD == (_productStatus & PRD_STATUS_TCE_LOAD))
            {
                strTemp = strTemp + Zalvodor.Properties.Resources.Alert_IM_Failed_Load_Msg + System.Environment.NewLine;
            }
            else if (PRD_STATUS_TCE_INIT == (_productStatus & PRD_STATUS_TCE_INIT))
            {
                strTemp = strTemp + Zalvodor.Properties.Resources.Alert_IM_Failed_Init_Msg + System.Environment.NewLine;
            }
            else if (PRD_STATUS_TCE_START == (_productStatus & PRD_STATUS_TCE_START))
            {
                strTemp = strTemp + Zalvodor.Properties.Resources.Alert_IM_Failed_Start_Msg + System.Environment.NewLine;
            }
            else if (PRD_STATUS_TCE_DUPID == (_productStatus & PRD_STATUS_TCE_DUPID))
            {
                strTemp = strTemp + Zalvodor.Properties.Resources.Alert_IM_Inactive_DUP_DRIVE_ID_Msg + System.Environment.NewLine;
            }
            else if (PRD_STATUS_TCE_CSV == (_productStatus & PRD_STATUS_TCE_CSV))
            {
                strTemp = strTemp + Zalvodor.Properties.Resources.Alert_IM_Inactive_ACTIVE_CLUST_MSG + System.Environment.NewLine;
            }
            
 
            return strTemp;
        }

        /// <summary>
        /// Decodes the driver word, names the first driver that has a fault, then adds the resource
        /// text for status codes 1 to 3. Any other code, such as 5, leaves only the name and the
        /// generic issue text, with no trailing newline.
        /// </summary>
        private string AppendDriverStatusMessage(string strMessage)
        {
            var strTemp = strMessage;

            // These defaults stay 0 and empty when every nibble is zero, as with word 0x100000
            // where only reserved bits are set. In that case only the generic issue text is added.
            ulong status = 0;
            string strDriver = "";
            DrvStatus driverStatus = DrvStatus.FromUint64(_driverStatus);

            GetDriverName(ref status, ref strDriver, ref driverStatus);

            strTemp =  strTemp + strDriver + Zalvodor.Properties.Resources.Alert_Driver_Issue;

            switch (status)
            {
                    case DRVSTATUS_NOINST :
                        strTemp = strTemp + Zalvodor.Properties.Resources.Alert_Driver_Issue_Instance_missing + System.Environment.NewLine;
                        break;
                    case DRVSTATUS_NORUN :
                        strTemp = strTemp + Zalvodor.Properties.Resources.Alert_Driver_Issue_not_running + System.Environment.NewLine;
                        break;
                    case DRVSTATUS_NOATT :
                        strTemp = strTemp + Zalvodor.Properties.Resources.Alert_Driver_Issue_not_attached + System.Environment.NewLine;
                        break;
                    default:
                        break;

            }


            return strTemp;
        }

        /// <summary>
        /// Checks the five fields in a fixed order and reports only the first nonzero one. Example:
        /// word 0x320 has dkdfm 0 and dktlfsmf 2, so the second name is chosen with code 2, and
        /// tcesd 3 is ignored.
        /// </summary>
        private static void GetDriverName(ref ulong status, ref string drvName, ref DrvStatus driverStatus)
        {
            if (driverStatus.dkdfm > 0)
            {           
                drvName = "Telemetry Storage Filter"; 
                status = driverStatus.dkdfm;
                return;
            }
            else if (driverStatus.dktlfsmf > 0)
            {           
                drvName = "Telemetry Mini-Filter"; 
                status = driverStatus.dktlfsmf;
                return;
            }
            else if (driverStatus.tcesd > 0)
            {           
                drvName = "IntelliMemory Storage Filter"; 
                status = driverStatus.tcesd;
                return;
            }
            else if (driverStatus.tcefs > 0)
            {           
                drvName = "IntelliMemory Mini-Filter"; 
                status = driverStatus.tcefs;
                return;
            }
            else if (driverStatus.dkrtwrt > 0)
            {           
                drvName = "IntelliWrite Mini-Filter"; 
                status = driverStatus.dkrtwrt;
                return;
            }
        }

        /// <summary>
        /// A fixed summary that is shown only in the Error state and is empty otherwise.
        /// </summary>
        public string Description
        {
            get
            {
               if (ImHelthState != IMState.Error) return "";
               return "Product is not running optimally. Click for more infomation.";
            }
        }

        public enum IMState
        {
            Healthy,
            Warning,
            Error
        }
    }
}
