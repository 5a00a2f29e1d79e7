/*
 * Reads a fixed set of registry values through the RegistryManager service and turns them into
 * display text for boot timing and the product key. RequestData sends all registered keys to
 * ApiHelper. Each answer arrives as a static DWORD or string event, is moved to the UI thread, and
 * UpdateValue reads it from the singleton's current registryKey and value fields. Loaded is raised
 * once no required key is still missing; every key is registered as not required, so it fires
 * after each recognised answer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DkUserCtrl;
using Zalvodor.Core;
using Zalvodor.Framework;
using Zalvodor.Properties;
using Zalvodor.Utils;

namespace Zalvodor.ViewModels
{
    public class RegistryData
    {
        /// <summary>
        /// Keyed by value name only; the section is stored on the RegKey.
        /// </summary>
        private readonly Dictionary<string, RegKey> _keys = new Dictionary<string, RegKey>();
        public event Action Loaded;
        private readonly RegistryManager _registryManager;

        public RegistryData()
        {
            _registryManager = RegistryManager.GetInstance();
            InitKeys();
            RegistryManager.OnUpdatedRegistryDWordData += (sender, args) => Execute.OnUIThread(UpdateValue);
            RegistryManager.OnUpdatedRegistryStringData +=  (sender, args) => Execute.OnUIThread(UpdateValue);
        }

        public void RequestData()
        {
            ApiHelper.RegistryManager_RequestRegistryData(_keys.Values);
        }

        private void AddKey(string section, string name, bool isString, bool isRequired )
        {
            _keys.Add(name, new RegKey { Section = section, KeyName = name, IsStringValue = isString, IsRequired = isRequired });
        }

        public class RegKey
        {
            public string KeyName { get; set; }
            public string Section { get; set; }
            public bool IsStringValue { get; set; }
            public bool IsRetrieved { get; set; }
            public bool IsRequired { get; set; }
            public string StringValue { get; set; }
            public ulong DWordValue { get; set; }
            
            /// <summary>
            /// 0 marks a string value and 1 a DWORD value.
            /// </summary>
            public uint Type { get { return IsStringValue ? 0U : 1; } }
        }

        private static class KeyNames
        {
            public const string WORST_BOOT_TIME = "WorstBootTime";
            public const string WORST_BOOT_STAMP = "WorstBootStamp";
            public const string LAST_BOOT_TIME = "LastBootTime";
            public const string LAST_BOOT_STAMP = "LastBootStamp";
            public const string HAS_PERF_DATA = "HasPerfData";
            public const string PRODUCT_KEY = "PACKey";
        }

        private void InitKeys()
        {
            AddKey("\\UserSettings", KeyNames.PRODUCT_KEY, true, false);
            AddKey("\\BootPerformance", KeyNames.WORST_BOOT_TIME, false, false);
            AddKey("\\BootPerformance", KeyNames.WORST_BOOT_STAMP, true, false);
            AddKey("\\BootPerformance", KeyNames.LAST_BOOT_TIME, false, false);
            AddKey("\\BootPerformance", KeyNames.LAST_BOOT_STAMP, true, false);
            AddKey(string.Empty, KeyNames.HAS_PERF_DATA, false, false);
        }

        /// <summary>
        /// True only when the flag value has arrived and is nonzero.
        /// </summary>
        public bool HasPerformanceData { get { var key = _keys[KeyNames.HAS_PERF_DATA]; return key.IsRetrieved && key.DWordValue != 0; } }

        public string WorstBootTime { get { return GetBootTimeText(KeyNames.WORST_BOOT_TIME); } }
        public string WorstBootStamp { get { return GetBootStampText(KeyNames.WORST_BOOT_STAMP); } }
        public string LastBootTime { get { return GetBootTimeText(KeyNames.LAST_BOOT_TIME); } }
        public string LastBootStamp { get { return GetBootStampText(KeyNames.LAST_BOOT_STAMP); } }

        /// <summary>
        /// Falls back to the not-available text when the value is missing or zero.
        /// </summary>
        private string GetBootTimeText(string keyName)
        {
            var key = _keys[keyName];
            if (!key.IsRetrieved || key.DWordValue == 0)
                return Resources.Common_NotAvailable_Clause;

            // The DWORD holds milliseconds, and integer division truncates: 45500 gives 45 and
            // 1999 gives 1, which takes the singular unit, while 999 gives 0 with the plural unit.
            var bootSeconds = key.DWordValue / 1000;
            if (bootSeconds == 1)
                return bootSeconds.ToString("n0") + " " + Resources.Common_Second;

            return bootSeconds.ToString("n0") + " " + Resources.Common_Seconds;
        }

        private string GetBootStampText(string keyName)
        {
            var key = _keys[keyName];
            if (!key.IsRetrieved)
                return Resources.Common_NotAvailable_Clause;

            DateTime dateTaken;
            // Parses the stored text with invariant culture, then shows it in the current
            // culture's general date and time format, lowercased.
            if (!DateTime.TryParse(key.StringValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTaken))
                return Resources.Common_NotAvailable_Clause;

            return dateTaken.ToString("G").ToLower();
        }

        public string BootImprovedInPercent
        {
            get
            {
                if (!HasBootImproved)
                    return string.Empty;

                ulong lastBootTime = _keys[KeyNames.LAST_BOOT_TIME].DWordValue;
                ulong worstBootTime = _keys[KeyNames.WORST_BOOT_TIME].DWordValue;

                // Computes the share of the worst boot time saved by the last one: worst 60000 and
                // last 45000 give 0.25, shown as 25%. HasBootImproved guarantees last < worst, so
                // the unsigned subtraction cannot wrap and worst is not zero. A last time of 0
                // counts as 100%.
                var improvement = lastBootTime == 0 ? 1.0 : (double)(worstBootTime - lastBootTime) / worstBootTime;

                return improvement.ToString("0%");
            }
        }

        public bool HasBootImproved
        {
            // Requires both times to have arrived and the last to be strictly shorter; equal times
            // count as no improvement.
            get { return _keys[KeyNames.WORST_BOOT_TIME].IsRetrieved &&
                _keys[KeyNames.LAST_BOOT_TIME].IsRetrieved &&
                _keys[KeyNames.LAST_BOOT_TIME].DWordValue < _keys[KeyNames.WORST_BOOT_TIME].DWordValue; }
        }

        public string ProductKey
        {
            get { return _keys[KeyNames.PRODUCT_KEY].IsRetrieved ? _keys[KeyNames.PRODUCT_KEY].StringValue : Resources.Common_NotAvailable_Clause; }
        }

        /// <summary>
        /// Copies both value fields whatever the key's type, so the unused one holds whatever the
        /// manager last had. Answers for names not in _keys are ignored.
        /// </summary>
        private void UpdateValue()
        {
            LogHelper.Log(LogLevel.REGISTRIES, "<-- API Callback: RegistryManager OnUpdatedRegistryDWordData/OnUpdatedRegistryStringData");
            var key = _registryManager.registryKey;
            if (!_keys.ContainsKey(key))
                return;

            var regKey = _keys[key];
            regKey.DWordValue = _registryManager.registryValueWord;
            regKey.StringValue = _registryManager.registryValueString;            
            regKey.IsRetrieved = true;

            if (_keys.Values.Any(k => k.IsRetrieved == false && k.IsRequired))
                return;

            Execute.OnUIThread(Loaded);
        }
    }
}
