using System;
using Zalvodor.Core;
using Zalvodor.Core.Interop;

namespace DkUserCtrl
{
    /// <summary>
    /// Keeps the engine's general and job configuration (DKConfig) and saves the UI's changes to it.
    /// </summary>
    public class ConfigManager
    {
        private static ConfigManager _instance;

        public static event UpdateEventHandler OnUpdatedData;

        /// <summary>
        /// The configuration; the engine's answer fills this same object (each element the property of its name).
        /// </summary>
        public readonly DKConfig DKConfigData = new DKConfig();

        private bool _isLoaded;

        private ConfigManager()
        {
            RpcCommMgr.UIUpdate += OnUIUpdate;
        }

        public static ConfigManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new ConfigManager();
            }
            return _instance;
        }

        /// <summary>
        /// Asks the engine for the configuration (answer: ID_RECEIVE_GEN_JOB_PROPERTY_DATA).
        /// </summary>
        public uint RequestData()
        {
            return RpcCommMgr.GetInstance().SendServiceCommand((uint)RPCCommandIDs.ID_REQUEST_GEN_JOB_PROPERTY_DATA);
        }

        /// <summary>
        /// Sends the configuration to the engine; nothing is sent before the engine's configuration has arrived.
        /// </summary>
        public uint SaveData()
        {
            if (!_isLoaded)
                return 0;
            return RpcCommMgr.GetInstance().DKRpcSaveConfigurations(DKConfigData);
        }

        private void OnUIUpdate(object sender, DkUIEventArgs e)
        {
            if (e.CmdId != (uint)RPCCommandIDs.ID_RECEIVE_GEN_JOB_PROPERTY_DATA)
                return;
            var root = DataFields.Parse(e);
            if (root == null)
                return;
            DataFields.Fill(DKConfigData, root);
            _isLoaded = true;
            OnUpdatedData?.Invoke(this, EventArgs.Empty);
        }
    }
}
