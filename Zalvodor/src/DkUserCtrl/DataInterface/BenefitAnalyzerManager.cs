/*
 * Runs the engine's benefit analysis through one lazily created instance. The command methods send
 * bare service commands, and results come back later as RpcCommMgr.UIUpdate events. The
 * constructor subscribes to those events, so answers that arrive before GetInstance is first
 * called are not seen. An ID_BENEFIT_ANALYZER_DATA answer is parsed and copied into the properties
 * by element name under BenefitAnalyzerDataLock. Its BeforeAndAfter elements are gathered into a
 * fresh dictionary, and the static event fires after the lock is released.
 */
using System;
using System.Collections.Generic;
using Zalvodor.Core;

namespace DkUserCtrl.DataInterface
{
    /// <summary>
    /// Runs the engine's benefit analysis and keeps its state and results.
    /// </summary>
    public class BenefitAnalyzerManager
    {
        /// <summary>
        /// These command codes carry no payload; each method returns the uint result of
        /// SendServiceCommand unchanged.
        /// </summary>
        private const uint CMD_START = 0x2161;
        private const uint CMD_CANCEL = 0x2162;
        private const uint CMD_RESET = 0x2163;
        private const uint CMD_SKIP = 0x2164;
        private const uint CMD_REQUEST_STATE = 0x2165;
        /// <summary>
        /// Answer id that OnUIUpdate accepts; it ignores every other id.
        /// </summary>
        private const uint ID_BENEFIT_ANALYZER_DATA = 0x2171;

        private static BenefitAnalyzerManager _instance;

        /// <summary>
        /// Lock to hold while reading the results.
        /// </summary>
        public static readonly object BenefitAnalyzerDataLock = new object();

        /// <summary>
        /// Raised after each accepted answer, outside the lock, with this instance as sender;
        /// handlers should take BenefitAnalyzerDataLock before reading the properties.
        /// </summary>
        public static event UpdateEventHandler OnUpdatedBenefitAnalyzerData;

        /// <summary>
        /// A property is set only when the answer has a non-empty child element of the same name,
        /// otherwise it keeps its last value; CurrentState goes through Enum.Parse, so either a
        /// member name or a number is accepted.
        /// </summary>
        public BenefitAnalyzerState CurrentState { get; set; }
        public DateTime LastUpdateTime { get; set; }
        /// <summary>Minutes left of the run; negative when unknown.</summary>
        public int MinutesRemaining { get; set; } = -1;
        public DateTime AnalysisPhaseStartTime { get; set; }
        public DateTime ImprovementPhaseStartTime { get; set; }
        public DateTime PostAnalysisPhaseStartTime { get; set; }
        public double CachingImprovement { get; set; }
        public double FragmentationMitigation { get; set; }
        public ulong FragsPreventedPercentage { get; set; }
        public long IosSaved { get; set; }
        public double AvgIoThroughput { get; set; }
        public double AvgIoTime { get; set; }
        public double AvgIosPerSec { get; set; }
        public double DriveLifeSpan { get; set; }
        public int Error { get; set; }
        public bool IsIntelliMemoryEnabled { get; set; }
        public bool IsAutoFragMitigationEnabled { get; set; }
        public int AutoFragMitigationLevel { get; set; }
        /// <summary>
        /// Null until the first answer arrives, then replaced by a new dictionary on each answer
        /// rather than changed in place.
        /// </summary>
        public Dictionary<BeforeAndAfterItemType, BeforeAndAfterItem> BeforeAndAfterDict { get; set; }

        private BenefitAnalyzerManager()
        {
            RpcCommMgr.UIUpdate += OnUIUpdate;
        }

        public static BenefitAnalyzerManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new BenefitAnalyzerManager();
            }
            return _instance;
        }

        /// <summary>
        /// Starts the analysis; the engine runs it with the caching and auto defragmentation settings it holds
        /// (RpcCommMgr has no call that carries them).
        /// </summary>
        public uint StartBenefitAnalysis(bool intelliMemoryEnabled, bool autoDefragEnabled, int autoDefragLevel)
        {
            LogHelper.Log(string.Format("Benefit analysis start: IntelliMemory={0} AutoDefrag={1} Level={2}", intelliMemoryEnabled, autoDefragEnabled, autoDefragLevel));
            return RpcCommMgr.GetInstance().SendServiceCommand(CMD_START);
        }

        public uint CancelBenefitAnalysis() { return RpcCommMgr.GetInstance().SendServiceCommand(CMD_CANCEL); }
        public uint ResetBenefitAnalysis() { return RpcCommMgr.GetInstance().SendServiceCommand(CMD_RESET); }
        public uint SkipBenefitAnalysis() { return RpcCommMgr.GetInstance().SendServiceCommand(CMD_SKIP); }
        public uint RequestState() { return RpcCommMgr.GetInstance().SendServiceCommand(CMD_REQUEST_STATE); }

        private void OnUIUpdate(object sender, DkUIEventArgs e)
        {
            if (e.CmdId != ID_BENEFIT_ANALYZER_DATA)
                return;
            var root = DataFields.Parse(e);
            if (root == null)
                return;
            // Fill and the dictionary swap share one lock, so a reader holding it sees scalar
            // results and before/after items from the same answer.
            lock (BenefitAnalyzerDataLock)
            {
                DataFields.Fill(this, root);
                var items = new Dictionary<BeforeAndAfterItemType, BeforeAndAfterItem>();
                // For example, <BeforeAndAfter
                // Type="IoResponseTimeItem"><Before>120</Before><After>80</After></BeforeAndAfter>
                // becomes items[IoResponseTimeItem] with Before 120 and After 80.
                foreach (var item in root.Elements("BeforeAndAfter"))
                {
                    BeforeAndAfterItemType type;
                    // A missing or unknown Type skips the element; a repeated Type keeps the last
                    // one, since the indexer overwrites.
                    if (Enum.TryParse((string)item.Attribute("Type"), out type))
                        items[type] = DataFields.Fill(new BeforeAndAfterItem(), item);
                }
                BeforeAndAfterDict = items;
            }
            OnUpdatedBenefitAnalyzerData?.Invoke(this, EventArgs.Empty);
        }
    }
}
