/*
 * Holds the dashboard's totals and hourly rows for the last requested range as a lazily created
 * singleton subscribed to RpcCommMgr.UIUpdate. RequestDashboardData only forwards the range and
 * filter arguments to RpcCommMgr. The answer, id 0x2151, is parsed and handed to DataFields.Fill
 * to fill this object's public fields. Each HourlyData element becomes a new entry in a freshly
 * built list, and then the static event tells the screens to read the fields through GetInstance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalvodor.Core;

namespace DkUserCtrl
{
    /// <summary>
    /// Keeps the dashboard's totals and hourly data for the range last requested.
    /// </summary>
    public class DashboardDataMgr
    {
        private const uint ID_DASHBOARD_DATA = 0x2151;

        private static DashboardDataMgr _instance;

        public static event UpdateEventHandler OnUpdatedDashboardData;

        /// <summary>
        /// Replaced, not appended to, on each answer, so a reference kept by a caller still points
        /// to the old list. It is empty when an answer has no HourlyData elements.
        /// </summary>
        public List<HourlyData> HourlyDataList = new List<HourlyData>();

        public uint totalIOEliminatedPercent;
        public ulong ioEliminatedTotal;
        public uint readIOEliminatedPercent;
        public ulong ioEliminatedRead;
        public uint writeIOEliminatedPercent;
        public ulong ioEliminatedWrite;
        public ulong totalMemorySize;
        public ulong current_SystemMemSize;
        public ulong avaiMemAvg;
        public ulong avaiMemMin;
        public ulong avaiMemMax;
        public ulong usedMemAvg;
        public ulong usedMemMin;
        public ulong usedMemMax;
        public int percentIOReads;
        public double ioResponseTime;
        public double ioResponseTimeMin;
        public double ioResponseTimeMax;
        public ulong throughputTotal;
        public ulong cacheHitIOSize;
        public uint cacheHitPercent;
        public ulong throughputPerSec;
        public ulong throughputPerSecMin;
        public ulong throughputPerSecMax;
        public double Iops;
        public double IopsMin;
        public double IopsMax;
        public ulong fragPreventedbyIntelliWrite;
        public ulong criticalFragEliminated;
        public ulong freeSpaceConsolidated;
        public ulong IOSavedCount;
        public uint IOSavedPct;
        public uint IOSavedTimePct;
        public ulong IOSavedTimeUSec;
        /// <summary>When the engine's database started (FILETIME, UTC).</summary>
        public ulong DBInitTimeGMT;
        public uint ProductStatus;
        public ulong DriverStatus;

        private DashboardDataMgr()
        {
            RpcCommMgr.UIUpdate += OnUIUpdate;
        }

        public static DashboardDataMgr GetInstance()
        {
            if (_instance == null)
            {
                _instance = new DashboardDataMgr();
            }
            return _instance;
        }

        /// <summary>
        /// The return value is the send status only; the figures arrive later through OnUIUpdate.
        /// </summary>
        public uint RequestDashboardData(int dayType, ulong startGMTTime, ulong endGMTTime, int hourType, int startHour, int endHour, int peakType)
        {
            return RpcCommMgr.GetInstance().RequestDashboardData(dayType, startGMTTime, endGMTTime, hourType, startHour, endHour, peakType);
        }

        private void OnUIUpdate(object sender, DkUIEventArgs e)
        {
            if (e.CmdId != ID_DASHBOARD_DATA)
                return;
            var root = DataFields.Parse(e);
            // An unparsable answer leaves every field and the list as they were and raises no
            // event.
            if (root == null)
                return;
            // Fill runs on this manager itself, so the answer's elements are written into the
            // public fields above.
            DataFields.Fill(this, root);
            // Select relies on Fill returning the object it filled, so that each element yields
            // one HourlyData in document order.
            HourlyDataList = root.Elements("HourlyData").Select(x => DataFields.Fill(new HourlyData(), x)).ToList();
            // Raised only after both fill steps, so handlers see the totals and the hourly list
            // from the same answer.
            OnUpdatedDashboardData?.Invoke(this, EventArgs.Empty);
        }
    }
}
