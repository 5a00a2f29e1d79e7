/*
 * Sends the performance and volume threshold commands to the engine and handles two answers from
 * RpcCommMgr.UIUpdate. The I/O answer only notifies listeners. The resource usage answer is copied
 * into the public usage fields before its event is raised.
 */
using System;
using Zalvodor.Core;

namespace DkUserCtrl
{
    /// <summary>
    /// Keeps the share of the system's resources used by the product, by other programs and from outside.
    /// </summary>
    public class PerformanceManager
    {
        private const uint CMD_REQUEST_PERF_DATA = 0x2131;
        private const uint CMD_REQUEST_VOLUME_THRESHOLD_DATA = 0x2132;
        private const uint ID_IO_DATA = 0x2141;
        private const uint ID_RES_USED_BY_DK = 0x2142;

        private static PerformanceManager _instance;

        public static event UpdateEventHandler OnUpdatedIoData;
        public static event UpdateEventHandler OnUpdatedResUsedByDk;

        public double resUsageZalvodorPerCent;
        public double resUsageOthersPerCent;
        public uint uExternalResUsage;

        /// <summary>
        /// Subscribing in the private constructor ties the handler to the single instance, so
        /// nothing is received until GetInstance has been called.
        /// </summary>
        private PerformanceManager()
        {
            RpcCommMgr.UIUpdate += OnUIUpdate;
        }

        public static PerformanceManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new PerformanceManager();
            }
            return _instance;
        }

        public uint RequestData()
        {
            return RpcCommMgr.GetInstance().SendServiceCommand(CMD_REQUEST_PERF_DATA);
        }

        public uint RequestVolumeTresholdData()
        {
            return RpcCommMgr.GetInstance().SendServiceCommand(CMD_REQUEST_VOLUME_THRESHOLD_DATA);
        }

        private void OnUIUpdate(object sender, DkUIEventArgs e)
        {
            if (e.CmdId != ID_IO_DATA && e.CmdId != ID_RES_USED_BY_DK)
                return;
            var root = DataFields.Parse(e);
            if (root == null)
                return;
            // The I/O answer is not stored here; listeners get only the notice.
            if (e.CmdId == ID_IO_DATA)
            {
                OnUpdatedIoData?.Invoke(this, EventArgs.Empty);
                return;
            }
            // DataFields.Fill takes the parsed answer into this object, so the usage fields are
            // set before listeners read them.
            DataFields.Fill(this, root);
            OnUpdatedResUsedByDk?.Invoke(this, EventArgs.Empty);
        }
    }
}
