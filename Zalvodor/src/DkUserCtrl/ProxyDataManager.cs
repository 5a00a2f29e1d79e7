using System;
using System.Text;
using Zalvodor.Core;

namespace DkUserCtrl
{
    /// <summary>
    /// Keeps the engine's proxy settings and saves the UI's changes to them, the password encrypted by the engine library.
    /// </summary>
    public class ProxyDataManager
    {
        private const uint CMD_REQUEST_PROXY_DATA = 0x2241;
        private const uint ID_PROXY_DATA = 0x2251;
        private const int ENCRYPTED_PASSWORD_CAPACITY = 1024;

        private static ProxyDataManager _instance;

        public static event UpdateEventHandler OnUpdatedProxyData;

        /// <summary>
        /// The settings; the engine's answer fills this same object.
        /// </summary>
        public readonly ProxySettings proxySettings = new ProxySettings();

        private bool _isLoaded;

        private ProxyDataManager()
        {
            RpcCommMgr.UIUpdate += OnUIUpdate;
        }

        public static ProxyDataManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new ProxyDataManager();
            }
            return _instance;
        }

        public uint RequestData()
        {
            return RpcCommMgr.GetInstance().SendServiceCommand(CMD_REQUEST_PROXY_DATA);
        }

        /// <summary>
        /// Sends the settings to the engine; nothing is sent before the engine's settings have arrived, nor when the
        /// password could not be encrypted.
        /// </summary>
        public uint SendData()
        {
            if (!_isLoaded)
                return 0;
            var rpc = RpcCommMgr.GetInstance();
            var encrypted = new StringBuilder(ENCRYPTED_PASSWORD_CAPACITY);
            uint ret = rpc.EncryptPwd(encrypted, proxySettings.strPassword ?? string.Empty);
            if (ret != 0)
            {
                LogHelper.Log(LogLevel.Error, "ProxyDataManager: password encryption failed: " + ret);
                return ret;
            }
            return rpc.SaveProxyData(proxySettings.strAddress, proxySettings.strPort, proxySettings.strUserName, encrypted.ToString(),
                proxySettings.bRequireAuthentication, proxySettings.bUseProxy, proxySettings.bByPassLocal);
        }

        private void OnUIUpdate(object sender, DkUIEventArgs e)
        {
            if (e.CmdId != ID_PROXY_DATA)
                return;
            var root = DataFields.Parse(e);
            if (root == null)
                return;
            DataFields.Fill(proxySettings, root);
            _isLoaded = true;
            OnUpdatedProxyData?.Invoke(this, EventArgs.Empty);
        }
    }
}
