using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Zalvodor.Core;

namespace DkUserCtrl
{
    /// <summary>
    /// Keeps the engine's list of files and folders excluded from processing, saves the UI's list, and lists
    /// folders for the file browser.
    /// </summary>
    public class FileExclusionManager
    {
        private const uint CMD_REQUEST_EXCLUSION_DATA = 0x2281;
        private const uint ID_EXCLUSION_DATA = 0x2291;

        private static FileExclusionManager _instance;

        public static event UpdateEventHandler OnUpdatedExclData;
        public static event UpdateEventHandler OnUpdatedDirContentData;

        /// <summary>
        /// Lock to hold while reading or changing excList.
        /// </summary>
        public readonly object FileExclusionLock = new object();

        /// <summary>Excluded items (elements Item: Name, IsDirectory).</summary>
        public readonly List<ExcData> excList = new List<ExcData>();

        /// <summary>Entries of the folder last listed (elements Item: Name, bDir).</summary>
        public List<DirContentData> dirList = new List<DirContentData>();

        private FileExclusionManager()
        {
            RpcCommMgr.UIUpdate += OnUIUpdate;
        }

        public static FileExclusionManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new FileExclusionManager();
            }
            return _instance;
        }

        /// <summary>
        /// Asks for the entries of a folder (answer: ID_RECEIVE_DIR_CONTENT_DATA).
        /// </summary>
        public uint RequestDirContent(string path)
        {
            return RpcCommMgr.GetInstance().RequestDirContent(path);
        }

        public uint RequestExclusionData()
        {
            return RpcCommMgr.GetInstance().SendServiceCommand(CMD_REQUEST_EXCLUSION_DATA);
        }

        /// <summary>
        /// Sends excList to the engine, in the form of its answer.
        /// </summary>
        public uint SendExclusionData()
        {
            XElement list;
            lock (FileExclusionLock)
            {
                list = new XElement("ExcludedItems", excList.Select(item => new XElement("Item",
                    new XElement("Name", item.Name),
                    new XElement("IsDirectory", item.IsDirectory ? 1 : 0))));
            }
            return RpcCommMgr.GetInstance().SaveExcludedItems(list.ToString(SaveOptions.DisableFormatting));
        }

        private void OnUIUpdate(object sender, DkUIEventArgs e)
        {
            if (e.CmdId != ID_EXCLUSION_DATA && e.CmdId != (uint)RPCCommandIDs.ID_RECEIVE_DIR_CONTENT_DATA)
                return;
            var root = DataFields.Parse(e);
            if (root == null)
                return;

            if (e.CmdId == (uint)RPCCommandIDs.ID_RECEIVE_DIR_CONTENT_DATA)
            {
                dirList = root.Elements("Item").Select(x => DataFields.Fill(new DirContentData(), x)).ToList();
                OnUpdatedDirContentData?.Invoke(this, EventArgs.Empty);
                return;
            }

            lock (FileExclusionLock)
            {
                excList.Clear();
                excList.AddRange(root.Elements("Item").Select(x => DataFields.Fill(new ExcData(), x)));
            }
            OnUpdatedExclData?.Invoke(this, EventArgs.Empty);
        }
    }
}
