/*
 * Forwards a request for one volume's fragmentation data to RpcCommMgr and, when an answer with
 * ID_PERF_REL_VOLUME_DATA comes through RpcCommMgr.UIUpdate, raises a static event that names only
 * the volume's GUID.
 */
using System;
using Zalvodor.Core;

namespace DkUserCtrl
{
    /// <summary>
    /// Asks the engine for a volume's performance related (fragmentation) data and tells when it has arrived.
    /// </summary>
    public class PerfRelDataManager
    {
        private const uint ID_PERF_REL_VOLUME_DATA = 0x2121;

        private static PerfRelDataManager _instance;

        public static event EventHandler<VolumeEventArgs> OnUpdatedPerfRelVolumeData;

        /// <summary>
        /// The UIUpdate handler is attached only here, so answers that arrive before GetInstance is
        /// first called are not seen.
        /// </summary>
        private PerfRelDataManager()
        {
            RpcCommMgr.UIUpdate += OnUIUpdate;
        }

        public static PerfRelDataManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new PerfRelDataManager();
            }
            return _instance;
        }

        public uint RequestPerfRelVolumesData(string volumeGuid)
        {
            return RpcCommMgr.GetInstance().RequestVolFragData(volumeGuid);
        }

        private void OnUIUpdate(object sender, DkUIEventArgs e)
        {
            if (e.CmdId != ID_PERF_REL_VOLUME_DATA)
                return;
            var root = DataFields.Parse(e);
            var guid = root == null ? null : (string)root.Element("VolGUID");
            // If no answer could be parsed or VolGUID is empty, no event is raised.
            if (string.IsNullOrEmpty(guid))
                return;
            OnUpdatedPerfRelVolumeData?.Invoke(this, new VolumeEventArgs(guid));
        }
    }
}
