/*
 * Sends the engine's per-volume job commands and keeps the engine's per-volume answers, keyed by
 * volume GUID. Commands go out through RpcCommMgr and return its result at once. Answers arrive
 * later on RpcCommMgr.UIUpdate, where OnUIUpdate stores any data in the matching dictionary before
 * raising that answer's event, so handlers can read the entry for the event's VolumeGuid.
 * RequestEngineData reads VolumeListManager's list, so the drive list has to be loaded before it
 * asks about any volume.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalvodor.Core;

namespace DkUserCtrl
{
    /// <summary>
    /// Starts, pauses and stops the engine's jobs on a volume and keeps what the engine reports about them.
    /// </summary>
    public class VolumeDataManager
    {
        // volume commands sent with DKRpcSendVolumeCommand
        private const uint CMD_START_DEFRAG = 0x2001;
        private const uint CMD_STOP_DEFRAG = 0x2002;
        private const uint CMD_PAUSE_DEFRAG = 0x2003;
        private const uint CMD_CONTINUE_DEFRAG = 0x2004;
        private const uint CMD_START_RECLAIM = 0x2005;
        private const uint CMD_STOP_RECLAIM = 0x2006;
        private const uint CMD_PAUSE_RECLAIM = 0x2007;
        private const uint CMD_CONTINUE_RECLAIM = 0x2008;
        private const uint CMD_REQUEST_ENGINE_DATA = 0x2009;

        // the engine's answers
        private const uint ID_ENGINE_START = 0x200D;
        private const uint ID_ENGINE_START_FAIL = 0x200E;
        private const uint ID_ENGINE_STATUS = 0x200F;
        private const uint ID_END_SCAN = 0x2010;
        private const uint ID_PAUSED = 0x2011;
        private const uint ID_TVE_DATA = 0x2012;
        private const uint ID_SPACE_RECLAM = 0x2013;
        /// <summary>
        /// The eight answer IDs run without gaps from ID_ENGINE_START to ID_RW_SUMMARY, and
        /// OnUIUpdate tests only that range. An answer ID outside it is ignored, so ID_RW_SUMMARY
        /// has to stay the highest.
        /// </summary>
        private const uint ID_RW_SUMMARY = 0x2014;

        private static VolumeDataManager _instance;
        /// <summary>
        /// GUIDs whose recently fragmented files are requested, each held once, in the order added.
        /// The list is also its own lock object.
        /// </summary>
        private readonly List<string> _mostRecFragFilesVolumes = new List<string>();

        public static event EventHandler<VolumeEventArgs> OnUpdatedEngineStart;
        public static event EventHandler<VolumeEventArgs> OnUpdatedEngineStartFail;
        public static event EventHandler<VolumeEventArgs> OnUpdatedEngineStatusData;
        public static event EventHandler<VolumeEventArgs> OnUpdatedEndScan;
        public static event EventHandler<VolumeEventArgs> OnUpdatedPaused;
        public static event EventHandler<VolumeEventArgs> OnUpdatedSpaceReclamData;
        public static event UpdateEventHandler OnUpdatedRwSummaryData;

        /// <summary>
        /// Keyed by VolGUID. Each answer replaces its volume's entry, and only engineStartError
        /// ever loses entries.
        /// </summary>
        public Dictionary<string, ERROR_DATA> engineStartError = new Dictionary<string, ERROR_DATA>();
        public Dictionary<string, ENGINE_STATUS_DATA> statusData = new Dictionary<string, ENGINE_STATUS_DATA>();
        public Dictionary<string, TVE_DATA> tveData = new Dictionary<string, TVE_DATA>();
        public Dictionary<string, SPACE_RECLAM_DATA> _spaceReclamData = new Dictionary<string, SPACE_RECLAM_DATA>();
        /// <summary>
        /// Replaced as a whole object on each summary answer; it is system-wide, not per volume.
        /// </summary>
        public RW_SUMMARY_DATA RWSummaryData = new RW_SUMMARY_DATA();

        private VolumeDataManager()
        {
            // Subscribes only once, because the private constructor runs only from GetInstance's
            // first call.
            RpcCommMgr.UIUpdate += OnUIUpdate;
        }

        public static VolumeDataManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new VolumeDataManager();
            }
            return _instance;
        }

        #region Requests

        /// <summary>
        /// The eight start, stop, pause and continue wrappers differ only in their command ID. Each
        /// sends just the volume GUID and returns RpcCommMgr's result without waiting for the
        /// engine's answer.
        /// </summary>
        public uint StartDefragVolume(string guid) { return SendVolumeCommand(CMD_START_DEFRAG, guid); }
        public uint StopDefragVolume(string guid) { return SendVolumeCommand(CMD_STOP_DEFRAG, guid); }
        public uint PauseDefragVolume(string guid) { return SendVolumeCommand(CMD_PAUSE_DEFRAG, guid); }
        public uint ContinueDefragVolume(string guid) { return SendVolumeCommand(CMD_CONTINUE_DEFRAG, guid); }
        public uint StartReclamationVolume(string guid) { return SendVolumeCommand(CMD_START_RECLAIM, guid); }
        public uint StopReclamationVolume(string guid) { return SendVolumeCommand(CMD_STOP_RECLAIM, guid); }
        public uint PauseReclamationVolume(string guid) { return SendVolumeCommand(CMD_PAUSE_RECLAIM, guid); }
        public uint ContinueReclamationVolume(string guid) { return SendVolumeCommand(CMD_CONTINUE_RECLAIM, guid); }

        private static uint SendVolumeCommand(uint command, string guid)
        {
            return RpcCommMgr.GetInstance().DKRpcSendVolumeCommand(command, guid);
        }

        /// <summary>
        /// Asks for the job status of every volume in the drive list.
        /// </summary>
        public uint RequestEngineData()
        {
            var volumes = VolumeListManager.GetInstance();
            string guids;
            // Holds the drive list's lock while joining, so a drive list that arrives meanwhile
            // cannot replace volumeList mid-enumeration. The send happens after the lock is
            // released.
            lock (volumes.VolumeListLock)
            {
                // Example: volumes with GUIDs A and B give "A;B". An empty or not-yet-loaded list
                // gives an empty string, which is still sent.
                guids = string.Join(";", volumes.volumeList.Select(v => v.VolGUID));
            }
            return RpcCommMgr.GetInstance().DKRpcSendMultiVolumeCommand(CMD_REQUEST_ENGINE_DATA, guids);
        }

        /// <summary>
        /// Asks for the system's read/write summary over the given days (0: today).
        /// </summary>
        public uint RequestRwSummaryData(uint days)
        {
            return RpcCommMgr.GetInstance().RequestRWSystemSummary(days, 0);
        }

        /// <summary>
        /// Adds a volume to those whose most recently fragmented files the engine reports.
        /// </summary>
        public uint AddRequestMostRecFragFilesVolume(string guid)
        {
            lock (_mostRecFragFilesVolumes)
            {
                // A GUID already in the list is not added twice, but the request goes out either
                // way.
                if (!_mostRecFragFilesVolumes.Contains(guid))
                    _mostRecFragFilesVolumes.Add(guid);
                // Every call sends the whole set, not only the new GUID. Example: adding A then B
                // sends "A" then "A;B"; adding A again resends "A;B".
                return RpcCommMgr.GetInstance().RequestRecentlyFraggedFileList(string.Join(";", _mostRecFragFilesVolumes));
            }
        }

        public uint RemoveRequestMostRecFragFilesVolume(string guid)
        {
            lock (_mostRecFragFilesVolumes)
            {
                // Removing a GUID that is not present changes nothing but still resends. Removing
                // the last one sends an empty list.
                _mostRecFragFilesVolumes.Remove(guid);
                return RpcCommMgr.GetInstance().RequestRecentlyFraggedFileList(string.Join(";", _mostRecFragFilesVolumes));
            }
        }

        #endregion

        #region Answers

        private void OnUIUpdate(object sender, DkUIEventArgs e)
        {
            if (e.CmdId < ID_ENGINE_START || e.CmdId > ID_RW_SUMMARY)
                return;
            var root = DataFields.Parse(e);
            if (root == null)
                return;
            // The read/write summary is system-wide and carries no VolGUID, so it is handled
            // before the GUID check.
            if (e.CmdId == ID_RW_SUMMARY)
            {
                RWSummaryData = DataFields.Fill(new RW_SUMMARY_DATA(), root);
                OnUpdatedRwSummaryData?.Invoke(this, EventArgs.Empty);
                return;
            }
            var guid = (string)root.Element("VolGUID");
            // Any other answer without a VolGUID is logged and dropped, with no event raised.
            if (string.IsNullOrEmpty(guid))
            {
                LogHelper.Log("Engine answer without VolGUID for command " + e.CmdId);
                return;
            }
            var args = new VolumeEventArgs(guid);
            switch (e.CmdId)
            {
                case ID_ENGINE_START:
                    // A successful start clears any failure that an earlier ID_ENGINE_START_FAIL
                    // stored for this volume.
                    engineStartError.Remove(guid);
                    OnUpdatedEngineStart?.Invoke(this, args);
                    break;
                case ID_ENGINE_START_FAIL:
                    engineStartError[guid] = DataFields.Fill(new ERROR_DATA { cVolumeName = guid }, root);
                    OnUpdatedEngineStartFail?.Invoke(this, args);
                    break;
                case ID_ENGINE_STATUS:
                    statusData[guid] = DataFields.Fill(new ENGINE_STATUS_DATA(), root);
                    OnUpdatedEngineStatusData?.Invoke(this, args);
                    break;
                // End of scan and pause store nothing; their handlers get only the GUID.
                case ID_END_SCAN:
                    OnUpdatedEndScan?.Invoke(this, args);
                    break;
                case ID_PAUSED:
                    OnUpdatedPaused?.Invoke(this, args);
                    break;
                case ID_TVE_DATA:
                    // Stored with no event raised, so only code that reads tveData later sees it.
                    tveData[guid] = DataFields.Fill(new TVE_DATA(), root);
                    break;
                case ID_SPACE_RECLAM:
                    _spaceReclamData[guid] = DataFields.Fill(new SPACE_RECLAM_DATA(), root);
                    OnUpdatedSpaceReclamData?.Invoke(this, args);
                    break;
            }
        }

        #endregion
    }
}
