/*
 * Caches the engine's monitoring report and its monitoring setting, both filled from answers that
 * RpcCommMgr raises through UIUpdate. RequestData and RequestConfigData only send commands. The
 * answers arrive later in OnUIUpdate: a report answer replaces the report fields under
 * TelemetryDataLock and then raises OnUpdatedTelemetryData, while a setting answer fills
 * configData and raises no event. SaveConfigData sends configData back only after a setting answer
 * has come in, so RequestConfigData must have been answered before a save sends anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Zalvodor.Core;

namespace DkUserCtrl
{
    /// <summary>
    /// Keeps the engine's system monitoring (telemetry) report data and its monitoring setting.
    /// </summary>
    public class TelemetryManager
    {
        /// <summary>
        /// Command sent by RequestData. The engine answers with ID_TELEMETRY_DATA, which OnUIUpdate
        /// turns into the report fields below.
        /// </summary>
        private const uint CMD_REQUEST_TELEMETRY_DATA = 0x2261;
        private const uint ID_TELEMETRY_DATA = 0x2271;

        /// <summary>
        /// Created by the first GetInstance call; every later call returns the same object.
        /// </summary>
        private static TelemetryManager _instance;

        /// <summary>
        /// Raised after each report answer has been applied and the lock released. It is not raised
        /// for the setting answer.
        /// </summary>
        public static event UpdateEventHandler OnUpdatedTelemetryData;

        /// <summary>
        /// Lock to hold while reading or changing the report data.
        /// </summary>
        public readonly object TelemetryDataLock = new object();

        /// <summary>
        /// The reference is readonly and DataFields.Fill writes into this same object, so anyone
        /// holding configData sees the engine's values once the answer is in. Until then MonLevel
        /// is 0, the uint default.
        /// </summary>
        public readonly TelemetryConfigData configData = new TelemetryConfigData();

        /// <summary>The engine's status of the report data: 0 when it has data; -1 until an answer has arrived.</summary>
        public int telemetryDataStatus = -1;
        public bool ExcessiveCPUUsage;
        public bool IODataUnavailable;
        /// <summary>
        /// Each list is replaced by a new List on every report, not cleared. A reference taken
        /// earlier keeps the previous report, so code that wants the new data has to read the field
        /// again.
        /// </summary>
        public List<TrCPU_Usage> ExcessiveCpuUsageProcessList = new List<TrCPU_Usage>();
        public List<CPU_Usage> cpu_UsageList = new List<CPU_Usage>();
        public List<IO_Activity> io_activityList = new List<IO_Activity>();
        public List<TrProcessCPU_Usage> pwhru_cpu_UsageList = new List<TrProcessCPU_Usage>();
        public List<TrProcessIO_Usage> pwhru_io_UsageList = new List<TrProcessIO_Usage>();
        public List<TrProcessSplitIO_Usage> pwhru_splitIo_UsageList = new List<TrProcessSplitIO_Usage>();
        public List<TrProcessIO_Usage> ftwhr_io_UsageList = new List<TrProcessIO_Usage>();
        public List<TrProcessSplitIO_Usage> ftwhr_splitIo_UsageList = new List<TrProcessSplitIO_Usage>();

        /// <summary>
        /// Set by the first setting answer and never reset; SaveConfigData checks it.
        /// </summary>
        private bool _isConfigLoaded;

        private TelemetryManager()
        {
            // Subscribes only once, because the private constructor runs only from GetInstance's
            // first call.
            RpcCommMgr.UIUpdate += OnUIUpdate;
        }

        public static TelemetryManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new TelemetryManager();
            }
            return _instance;
        }

        public uint RequestData()
        {
            return RpcCommMgr.GetInstance().SendServiceCommand(CMD_REQUEST_TELEMETRY_DATA);
        }

        /// <summary>
        /// Asks for the monitoring setting (answer: ID_RECEIVE_COLLECTION_DATA_PROPERTY).
        /// </summary>
        public uint RequestConfigData()
        {
            return RpcCommMgr.GetInstance().SendServiceCommand((uint)RPCCommandIDs.ID_REQUEST_DATA_COLLECTION_PROPERTY);
        }

        /// <summary>
        /// Sends the monitoring setting to the engine; nothing is sent before the engine's setting has arrived.
        /// </summary>
        public uint SaveConfigData()
        {
            // Without this check, a save before the answer would send MonLevel 0, the field's
            // default, in place of the engine's real setting.
            if (!_isConfigLoaded)
                return 0;
            // Builds, for example, <TelemetryConfig><MonLevel>2</MonLevel></TelemetryConfig>;
            // DisableFormatting keeps it on one line without indentation.
            var config = new XElement("TelemetryConfig", new XElement("MonLevel", configData.MonLevel));
            return RpcCommMgr.GetInstance().DKRpcSendVolumeCommand((uint)RPCCommandIDs.ID_SAVE_DATA_COLLECTION_PROPERTY, config.ToString(SaveOptions.DisableFormatting));
        }

        private void OnUIUpdate(object sender, DkUIEventArgs e)
        {
            // Every manager subscribes to the same UIUpdate stream, so each handler ignores the
            // IDs it does not own.
            if (e.CmdId != ID_TELEMETRY_DATA && e.CmdId != (uint)RPCCommandIDs.ID_RECEIVE_COLLECTION_DATA_PROPERTY)
                return;
            var root = DataFields.Parse(e);
            // An answer that DataFields cannot parse is dropped, with no state change and no
            // event.
            if (root == null)
                return;

            if (e.CmdId == (uint)RPCCommandIDs.ID_RECEIVE_COLLECTION_DATA_PROPERTY)
            {
                DataFields.Fill(configData, root);
                // Set after Fill, so the flag only turns true once configData holds the engine's
                // values.
                _isConfigLoaded = true;
                return;
            }

            lock (TelemetryDataLock)
            {
                // A missing element falls back: DataStatus to 0, the bools to false. Text that is
                // present but not a number or bool makes the XElement cast throw; fields assigned
                // before it keep their new values and no event is raised.
                telemetryDataStatus = (int?)root.Element("DataStatus") ?? 0;
                ExcessiveCPUUsage = (bool?)root.Element("ExcessiveCPUUsage") ?? false;
                IODataUnavailable = (bool?)root.Element("IODataUnavailable") ?? false;
                // A list whose elements are absent becomes empty, not null.
                ExcessiveCpuUsageProcessList = ReadList<TrCPU_Usage>(root, "ExcessiveCPUProcess");
                cpu_UsageList = ReadList<CPU_Usage>(root, "CPUUsage");
                io_activityList = ReadList<IO_Activity>(root, "IOActivity");
                pwhru_cpu_UsageList = ReadList<TrProcessCPU_Usage>(root, "ProcessCPU");
                pwhru_io_UsageList = ReadList<TrProcessIO_Usage>(root, "ProcessIO");
                pwhru_splitIo_UsageList = ReadList<TrProcessSplitIO_Usage>(root, "ProcessSplitIO");
                ftwhr_io_UsageList = ReadList<TrProcessIO_Usage>(root, "FileTypeIO");
                ftwhr_splitIo_UsageList = ReadList<TrProcessSplitIO_Usage>(root, "FileTypeSplitIO");
            }
            OnUpdatedTelemetryData?.Invoke(this, EventArgs.Empty);
        }

        private static List<T> ReadList<T>(XElement root, string name) where T : new()
        {
            // Yields one T per child element with this name, in document order; the object
            // DataFields.Fill returns is what goes into the list. For example, three <CPUUsage>
            // children give a three-item cpu_UsageList.
            return root.Elements(name).Select(x => DataFields.Fill(new T(), x)).ToList();
        }
    }
}
