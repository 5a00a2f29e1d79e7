using System.Collections.Generic;
using System.Linq;
using Zalvodor.Core;

namespace DkUserCtrl
{
    /// <summary>
    /// Holds the engine's list of volumes.
    /// </summary>
    public class VolumeListManager
    {
        private static VolumeListManager _instance;

        /// <summary>
        /// Raised when a new drive list has arrived.
        /// </summary>
        public static event UpdateEventHandler OnUpdatedDriveData;

        /// <summary>
        /// Lock to hold while reading or changing volumeList.
        /// </summary>
        public readonly object VolumeListLock = new object();

        public List<VolumeData> volumeList = new List<VolumeData>();

        private VolumeListManager()
        {
            RpcCommMgr.UIUpdate += OnUIUpdate;
        }

        public static VolumeListManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new VolumeListManager();
            }
            return _instance;
        }

        /// <summary>
        /// Asks the engine for the drive list (answer: ID_RECEIVE_DRIVE_LIST).
        /// </summary>
        public uint RequestData()
        {
            return RpcCommMgr.GetInstance().RequestDriveData();
        }

        private void OnUIUpdate(object sender, DkUIEventArgs e)
        {
            if (e.CmdId != (uint)RPCCommandIDs.ID_RECEIVE_DRIVE_LIST)
                return;
            var root = DataFields.Parse(e);
            if (root == null)
                return;
            lock (VolumeListLock)
            {
                volumeList = root.Elements("Volume").Select(v => DataFields.Fill(new VolumeData(), v)).ToList();
            }
            OnUpdatedDriveData?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
