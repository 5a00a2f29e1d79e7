using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using DkUserCtrl.DataList;
using Zalvodor.Core;
using Zalvodor.ViewModels;

namespace DkUserCtrl
{
    /// <summary>
    /// Keeps the engine's disk health data (per disk: health, S.M.A.R.T. state, volumes, monitoring) and its
    /// alert configuration, and saves the configuration changed in the UI.
    /// </summary>
    public class DiskHealthManager
    {
        private const uint CMD_REQUEST_DISK_HEALTH_DATA = 0x2201;
        private const uint CMD_REQUEST_DISK_HEALTH_CONFIG = 0x2202;
        private const uint CMD_SAVE_DISK_HEALTH_CONFIG = 0x2203;
        private const uint CMD_REQUEST_DISK_RAW_DATA = 0x2204;
        private const uint CMD_REQUEST_ALERT_HISTORY = 0x2205;
        private const uint ID_DISK_HEALTH_DATA = 0x2211;
        private const uint ID_DISK_HEALTH_CONFIG = 0x2212;
        private const uint ID_DISK_RAW_DATA = 0x2214;
        private const uint ID_ALERT_HISTORY = 0x2215;

        private static DiskHealthManager _instance;

        public static event UpdateEventHandler OnUpdatedDiskHealthData;
        public static event UpdateEventHandler OnUpdatedHealthConfigData;
        public static event UpdateEventHandler OnUpdatedDiskRawData;
        public static event UpdateEventHandler OnUpdatedAlertHistoryData;

        /// <summary>
        /// Lock to hold while reading or changing diskHealthDataList and diskMonitorDiskList.
        /// </summary>
        public readonly object DiskHealthDataLock = new object();

        /// <summary>Disks by their GUID.</summary>
        public Dictionary<string, DiskHealthData> diskHealthDataList = new Dictionary<string, DiskHealthData>();

        /// <summary>Monitoring state of the disks by their GUID.</summary>
        public Dictionary<string, MonitorDisk> diskMonitorDiskList = new Dictionary<string, MonitorDisk>();

        public DiskHealthConfigData healthConfigData = new DiskHealthConfigData();

        /// <summary>S.M.A.R.T. attributes of the ATA disks (elements SMARTDetails of the raw data answer), each with its disk's GUID.</summary>
        public List<SMARTDetails> smartDetailsList = new List<SMARTDetails>();

        /// <summary>Health log lines of the SCSI disks (elements SCSIDetail of the raw data answer).</summary>
        public List<SCSIDetail> scsiDetailsList = new List<SCSIDetail>();

        /// <summary>Alerts of the last alert history answer (elements Alert).</summary>
        public List<AlertHistory> alertHistoryList = new List<AlertHistory>();

        /// <summary>Time of the engine's last disk health check.</summary>
        public DateTime lastUpdateTime;

        /// <summary>The engine cannot give disk health on this system.</summary>
        public bool NotAvailable;

        private bool _isConfigLoaded;

        private DiskHealthManager()
        {
            RpcCommMgr.UIUpdate += OnUIUpdate;
        }

        public static DiskHealthManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new DiskHealthManager();
            }
            return _instance;
        }

        public uint RequestDiskHealthData()
        {
            return RpcCommMgr.GetInstance().SendServiceCommand(CMD_REQUEST_DISK_HEALTH_DATA);
        }

        public uint RequestDiskHealthConfigData()
        {
            return RpcCommMgr.GetInstance().SendServiceCommand(CMD_REQUEST_DISK_HEALTH_CONFIG);
        }

        public uint RequestDiskRawData()
        {
            return RpcCommMgr.GetInstance().SendServiceCommand(CMD_REQUEST_DISK_RAW_DATA);
        }

        /// <summary>
        /// Asks for the alerts of the past numDays days of one disk (level None: every level).
        /// </summary>
        public uint RequesAlertHistoryData(uint numDays, string guid, AlertLevel level)
        {
            var request = new XElement("AlertHistoryRequest",
                new XElement("NumDays", numDays),
                new XElement("DiskGuid", guid),
                new XElement("Level", level));
            return RpcCommMgr.GetInstance().DKRpcSendVolumeCommand(CMD_REQUEST_ALERT_HISTORY, request.ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>
        /// Sends the alert configuration and the disks' monitoring state to the engine; nothing is sent before the
        /// engine's configuration has arrived, so its values are never replaced by blanks.
        /// </summary>
        public uint SaveDiskHealthConfigData()
        {
            if (!_isConfigLoaded)
                return 0;

            var config = new XElement("DiskHealthConfig",
                typeof(DiskHealthConfigData).GetFields().Select(f => new XElement(f.Name, ToXmlValue(f.GetValue(healthConfigData)))));
            lock (DiskHealthDataLock)
            {
                config.Add(diskMonitorDiskList.Values.Select(m => new XElement("MonitorDisk",
                    new XElement("DiskGuid", m.DiskGuid),
                    new XElement("MonitorDiskHealth", m.MonitorDiskHealth))));
            }
            return RpcCommMgr.GetInstance().DKRpcSendVolumeCommand(CMD_SAVE_DISK_HEALTH_CONFIG, config.ToString(SaveOptions.DisableFormatting));
        }

        private static object ToXmlValue(object value)
        {
            if (value is bool)
                return (bool)value ? "1" : "0";
            return value ?? string.Empty;
        }

        private void OnUIUpdate(object sender, DkUIEventArgs e)
        {
            if (e.CmdId != ID_DISK_HEALTH_DATA && e.CmdId != ID_DISK_HEALTH_CONFIG && e.CmdId != ID_DISK_RAW_DATA && e.CmdId != ID_ALERT_HISTORY)
                return;
            var root = DataFields.Parse(e);
            if (root == null)
                return;

            if (e.CmdId == ID_DISK_HEALTH_CONFIG)
            {
                DataFields.Fill(healthConfigData, root);
                _isConfigLoaded = true;
                OnUpdatedHealthConfigData?.Invoke(this, EventArgs.Empty);
                return;
            }

            if (e.CmdId == ID_DISK_RAW_DATA)
            {
                var smartDetails = root.Elements("SMARTDetails").Select(x => DataFields.Fill(new SMARTDetails(), x)).ToList();
                var scsiDetails = root.Elements("SCSIDetail").Select(x => DataFields.Fill(new SCSIDetail(), x)).ToList();
                lock (DiskHealthDataLock)
                {
                    smartDetailsList = smartDetails;
                    scsiDetailsList = scsiDetails;
                }
                OnUpdatedDiskRawData?.Invoke(this, EventArgs.Empty);
                return;
            }

            if (e.CmdId == ID_ALERT_HISTORY)
            {
                var alerts = root.Elements("Alert").Select(x => DataFields.Fill(new AlertHistory(), x)).ToList();
                lock (DiskHealthDataLock)
                {
                    alertHistoryList = alerts;
                }
                OnUpdatedAlertHistoryData?.Invoke(this, EventArgs.Empty);
                return;
            }

            var disks = new Dictionary<string, DiskHealthData>();
            var monitorDisks = new Dictionary<string, MonitorDisk>();
            foreach (var element in root.Elements("Disk"))
            {
                var disk = DataFields.Fill(new DiskHealthData(), element);
                disk.volumeGuidList = element.Elements("Volume").Select(v => v.Value.Trim()).ToList();
                disks[disk.DiskGuid] = disk;
                MonitorDisk monitorDisk;
                diskMonitorDiskList.TryGetValue(disk.DiskGuid, out monitorDisk);
                monitorDisks[disk.DiskGuid] = DataFields.Fill(monitorDisk ?? new MonitorDisk(), element);
            }
            lock (DiskHealthDataLock)
            {
                diskHealthDataList = disks;
                diskMonitorDiskList = monitorDisks;
                NotAvailable = (bool?)root.Element("NotAvailable") ?? false;
                var updated = (string)root.Element("LastUpdateTime");
                lastUpdateTime = updated == null ? DateTime.Now : DateTime.Parse(updated, CultureInfo.InvariantCulture);
            }
            OnUpdatedDiskHealthData?.Invoke(this, EventArgs.Empty);
        }
    }
}
