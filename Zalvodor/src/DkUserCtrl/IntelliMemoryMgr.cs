/*
 * Holds IntelliMemory statistics on one lazily created instance whose constructor subscribes to
 * RpcCommMgr.UIUpdate. An ID_IM_ENABLED_STATE answer only sets IsAvailable. An ID_IM_DATA answer
 * fills the properties by element name, rebuilds both lists, marks the statistics available and
 * raises the data event. The improvement methods combine the stored read counters with fragment
 * counts passed in by the caller and return percentages from whatever the last answer left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalvodor.Core;

namespace DkUserCtrl
{
    /// <summary>
    /// Keeps the engine's IntelliMemory (read cache) statistics and works out the improvements shown from them.
    /// </summary>
    public class IntelliMemoryMgr
    {
        /// <summary>
        /// Request commands go out without a payload; the ID_ constants are the answer ids that
        /// OnUIUpdate accepts.
        /// </summary>
        private const uint CMD_REQUEST_IM_DATA = 0x2101;
        private const uint CMD_REQUEST_IM_ENABLED_STATE = 0x2102;
        private const uint ID_IM_DATA = 0x2111;
        private const uint ID_IM_ENABLED_STATE = 0x2112;

        private static IntelliMemoryMgr _instance;

        public static event UpdateEventHandler OnUpdatedIntelliMemoryData;
        public static event UpdateEventHandler OnUpdatedIntelliMemoryEnabledState;

        /// <summary>
        /// IntelliMemory runs on this platform.
        /// </summary>
        public bool IsAvailable { get; set; }

        /// <summary>
        /// Statistics have arrived from the engine.
        /// </summary>
        public bool IntelliMemoryDataAvailable { get; set; }

        /// <summary>
        /// Unsuffixed counters feed the current-day calculations below and the 7Day ones the
        /// past-7-days ones; all are copied from the answer, none computed here.
        /// </summary>
        public long IOReadFromCache { get; set; }
        public long IOReadFromCache7Day { get; set; }
        public long IOReadFromDrive { get; set; }
        public long IOReadFromDrive7Day { get; set; }
        public int AveIOTimeImp { get; set; }
        public int AveIOTimeImp7Day { get; set; }
        /// <summary>Average I/O time in microseconds.</summary>
        public long AveIOTimes { get; set; }
        public long AveIOTimes7Day { get; set; }
        public long AveIOPerSec { get; set; }
        public long AveIOPerSec7Day { get; set; }
        public int AveIOThrouputImp { get; set; }
        public int AveIOThrouputImp7Day { get; set; }
        public long AveIOThroughput { get; set; }
        public long AveIOThroughput7Day { get; set; }
        public int AveWLCapImp { get; set; }
        public int AveWLCapImp7Day { get; set; }
        public long AveWLCap { get; set; }
        public long AveWLCap7Day { get; set; }

        /// <summary>Hourly reads of the past days, oldest first.</summary>
        public List<IMSysReadActData> ReadActivityList = new List<IMSysReadActData>();

        /// <summary>Daily workload capacity gained, most recent first.</summary>
        public List<IMWorkloadCap> WorkloadCapacityList = new List<IMWorkloadCap>();

        private IntelliMemoryMgr()
        {
            RpcCommMgr.UIUpdate += OnUIUpdate;
        }

        public static IntelliMemoryMgr GetInstance()
        {
            if (_instance == null)
            {
                _instance = new IntelliMemoryMgr();
            }
            return _instance;
        }

        public uint RequestIntelliMemoryData()
        {
            return RpcCommMgr.GetInstance().SendServiceCommand(CMD_REQUEST_IM_DATA);
        }

        public uint RequestIntelliMemoryEnabledState()
        {
            return RpcCommMgr.GetInstance().SendServiceCommand(CMD_REQUEST_IM_ENABLED_STATE);
        }

        /// <summary>
        /// Tells the listeners that the statistics have changed.
        /// </summary>
        public static void IntelliMemoryDataChanged()
        {
            // Sender is _instance, which is null if GetInstance has never been called; being
            // static, the method lets other code raise the event after changing the statistics.
            OnUpdatedIntelliMemoryData?.Invoke(_instance, EventArgs.Empty);
        }

        #region Improvements (percent, 0..100)

        /// <summary>
        /// Share of today's I/Os that the handled fragments would have added.
        /// </summary>
        public double getFragElimImpForCurrentDay(ulong prevented, ulong eliminated, ulong instantEliminated)
        {
            // Example: prevented 100, eliminated 50 and instant 50 give 200 handled; 300 reads
            // from cache and 500 from drive give 800, so the result is 100*200/1000 = 20.
            return FragImprovement(prevented + eliminated + instantEliminated, IOReadFromCache + IOReadFromDrive);
        }

        public double getFragElimImpForPast7Day(ulong prevented, ulong eliminated, ulong instantEliminated)
        {
            return FragImprovement(prevented + eliminated + instantEliminated, IOReadFromCache7Day + IOReadFromDrive7Day);
        }

        private static double FragImprovement(ulong handled, long ios)
        {
            // A negative I/O total counts as 0, and when both sums are 0 the result is 0 rather
            // than a division by zero.
            return handled + (ulong)Math.Max(ios, 0) == 0 ? 0 : 100.0 * handled / (handled + (ulong)Math.Max(ios, 0));
        }

        /// <summary>
        /// Share of all fragments that were prevented or eliminated.
        /// </summary>
        public double getFragsPrevOrElimPercent(ulong prevented, ulong eliminated, ulong instantEliminated, ulong unhandled)
        {
            ulong handled = prevented + eliminated + instantEliminated;
            // Example: 30 prevented, 20 eliminated, 0 instant and 50 unhandled give 100*50/100 =
            // 50; no fragments at all give 0.
            return handled + unhandled == 0 ? 0 : 100.0 * handled / (handled + unhandled);
        }

        /// <summary>
        /// Share of drive I/Os saved: reads served from the cache, and of the rest the given fragment improvement.
        /// </summary>
        public double getImprovedDriveLifespan(uint fragImprovementPercent, bool past7Days)
        {
            long fromCache = past7Days ? IOReadFromCache7Day : IOReadFromCache;
            long fromDrive = past7Days ? IOReadFromDrive7Day : IOReadFromDrive;
            // With no reads at all, every I/O is treated as a drive I/O, so the result equals the
            // capped fragment percentage.
            double driveShare = fromCache + fromDrive == 0 ? 1 : (double)fromDrive / (fromCache + fromDrive);
            // Example: 300 from cache and 700 from drive give a drive share of 0.7; with a
            // fragment improvement of 20 the result is 100*(1 - 0.7*80/100) = 44. The cap keeps
            // the unsigned subtraction from wrapping for inputs above 100.
            return 100.0 * (1 - driveShare * (100 - Math.Min(fragImprovementPercent, 100u)) / 100.0);
        }

        #endregion

        private void OnUIUpdate(object sender, DkUIEventArgs e)
        {
            if (e.CmdId != ID_IM_DATA && e.CmdId != ID_IM_ENABLED_STATE)
                return;
            var root = DataFields.Parse(e);
            if (root == null)
                return;
            if (e.CmdId == ID_IM_ENABLED_STATE)
            {
                // A missing element reads as false; the XML cast accepts true, false, 1 and 0.
                IsAvailable = (bool?)root.Element("IsAvailable") ?? false;
                OnUpdatedIntelliMemoryEnabledState?.Invoke(this, EventArgs.Empty);
                return;
            }
            DataFields.Fill(this, root);
            // Both lists are replaced wholesale and keep the answer's element order, which the
            // oldest-first and most-recent-first notes rely on.
            ReadActivityList = root.Elements("ReadActivity").Select(x => DataFields.Fill(new IMSysReadActData(), x)).ToList();
            WorkloadCapacityList = root.Elements("WorkloadCapacity").Select(x => DataFields.Fill(new IMWorkloadCap(), x)).ToList();
            // Set once and never cleared here, so later failed answers leave the earlier
            // statistics marked available.
            IntelliMemoryDataAvailable = true;
            IntelliMemoryDataChanged();
        }
    }
}
