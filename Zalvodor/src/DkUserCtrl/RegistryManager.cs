using System;
using System.Globalization;
using Zalvodor.Core;

namespace DkUserCtrl
{
    /// <summary>
    /// Reads values of the engine's registry settings. Each answer carries one value; the manager keeps the last one
    /// (registryKey, registryValueWord or registryValueString) while it raises the event of its type.
    /// </summary>
    /// <example>
    /// &lt;Registry&gt;&lt;Type&gt;1&lt;/Type&gt;&lt;Path&gt;\BootPerformance&lt;/Path&gt;&lt;Key&gt;LastBootTime&lt;/Key&gt;&lt;DWord&gt;41000&lt;/DWord&gt;&lt;/Registry&gt;
    /// </example>
    public class RegistryManager
    {
        /// <summary>Type of a string value (as RegistryData.RegKey.Type).</summary>
        public const uint TYPE_STRING = 0;
        /// <summary>Type of a DWORD value.</summary>
        public const uint TYPE_DWORD = 1;

        private const uint ID_REGISTRY_DATA = 0x22A1;

        private static RegistryManager _instance;

        public static event UpdateEventHandler OnUpdatedRegistryDWordData;
        public static event UpdateEventHandler OnUpdatedRegistryStringData;

        public string registryKey;
        public ulong registryValueWord;
        public string registryValueString;

        private RegistryManager()
        {
            RpcCommMgr.UIUpdate += OnUIUpdate;
        }

        public static RegistryManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new RegistryManager();
            }
            return _instance;
        }

        /// <summary>
        /// Asks for one value (type TYPE_STRING or TYPE_DWORD) of the engine's registry settings; path is below the engine's key.
        /// </summary>
        public uint RequestRegistryData(uint type, string path, string key)
        {
            return RpcCommMgr.GetInstance().RequestRegistryData(type, path, key);
        }

        private void OnUIUpdate(object sender, DkUIEventArgs e)
        {
            if (e.CmdId != ID_REGISTRY_DATA)
                return;
            var root = DataFields.Parse(e);
            if (root == null)
                return;

            uint type = (uint?)root.Element("Type") ?? TYPE_STRING;
            registryKey = (string)root.Element("Key");
            registryValueWord = type == TYPE_DWORD ? ulong.Parse(((string)root.Element("DWord") ?? "0").Trim(), CultureInfo.InvariantCulture) : 0;
            registryValueString = type == TYPE_STRING ? (string)root.Element("String") ?? string.Empty : null;

            if (type == TYPE_DWORD)
                OnUpdatedRegistryDWordData?.Invoke(this, EventArgs.Empty);
            else
                OnUpdatedRegistryStringData?.Invoke(this, EventArgs.Empty);
        }
    }
}
