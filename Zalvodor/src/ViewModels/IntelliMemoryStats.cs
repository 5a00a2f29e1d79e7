/*
 * Supplies cache and drive read counts, with the percentages, texts and bar widths derived from
 * them, for one time frame. The counts come from the shared IntelliMemoryMgr instance only when
 * Update is called. Update copies today's or the seven-day figures into two fields and raises
 * change notifications for all properties. Every other getter derives its value from those two
 * fields. IntelliMemoryStatsBase supplies the empty Update that the placeholder variants keep.
 */
using Zalvodor.Contracts;
using DkUserCtrl;
using System.Windows.Threading;
using Zalvodor.Core;

namespace Zalvodor.ViewModels
{
    public class IntelliMemoryStatsBase : Framework.ViewModelBase
    {
        public virtual void Update() { }
    }

    public class IntelliMemoryStats : IntelliMemoryStatsBase, IIntelliMemoryStats
    {
        /// <summary>
        /// The width used for 100%, so a 35% share draws a bar 70 units wide.
        /// </summary>
        private const double MAX_PERCENT_WIDTH = 200; 
        private readonly StatTimeFrame _timeframe;
        private readonly IntelliMemoryMgr _manager;
        /// <summary>
        /// A counter shared by all instances; each constructor takes the next number as its id,
        /// which appears only in debug log lines.
        /// </summary>
        private static int _instanceCount;
        private int _instanceId;
        private object lockObject = new object();

        public IntelliMemoryStats(StatTimeFrame timeFrame)
        {

            lock(lockObject)
            {
                _instanceId = _instanceCount = _instanceCount + 1;
            }
            _timeframe = timeFrame;
            _manager = IntelliMemoryMgr.GetInstance();
        }

        public override void Update()
        {
            // Any time frame other than Today reads the seven-day counters.
            _ioOReadsFromCache = (_timeframe == StatTimeFrame.Today) ? _manager.IOReadFromCache : _manager.IOReadFromCache7Day;
            _ioReadsFromDrive = (_timeframe == StatTimeFrame.Today) ? _manager.IOReadFromDrive : _manager.IOReadFromDrive7Day;
            NotifyAllPropertiesChange();
        }

        private bool IsToday
        {
            get { return _timeframe == StatTimeFrame.Today; }
        }

        public string IntelliMemoryCachingText
        {
            get
            {
                return IOReadsFromCachePercentText;
            }
        }

        private long _ioOReadsFromCache;
        public long IOReadsFromCache
        {
            get
            {
                LogHelper.Log(LogLevel.Debug, string.Format("IOReadsFromCache Instance# {0}: {1} [{2}]",_instanceId, _ioOReadsFromCache, _timeframe));
                return _ioOReadsFromCache;
            }

        }

        public string IOReadsFromCacheText
        {
            get
            {
                return IOReadsFromCache.ToString("n0");
            }
        }

        public double IOReadsFromCachePercent
        {
            get
            {
                // A zero total returns 0 instead of dividing. Example: 300 cache reads and 100
                // drive reads give 0.75.
                double percent = TotalIOReads == 0 ? 0 : ((double)IOReadsFromCache / (double)TotalIOReads);
                LogHelper.Log(LogLevel.Debug, string.Format("IOReadsFromCache Instance# {0}: {1} [{2}]", _instanceId, _ioOReadsFromCache, _timeframe));
                return percent;
            }
        }

        private long _ioReadsFromDrive;
        public long IOReadsFromDrive
        {
            get
            {
                return _ioReadsFromDrive;
            }

        }

        public string IOReadsFromCachePercentText
        {
            get
            {
                // The "0%" format multiplies by 100 and rounds, so 0.754 shows as 75%.
                if (!double.IsNaN(IOReadsFromCachePercent))
                    return IOReadsFromCachePercent.ToString("0%");
                return "0" + Zalvodor.Properties.Resources.Common_Percent;
            }
        }

        public string IOReadsFromDriveText
        {
            get
            {
                return IOReadsFromDrive.ToString("n0");
            }
        }

        public double IOReadsFromDrivePercent
        {
            get
            {
                if (TotalIOReads == 0)
                    return 0;
                return (double)IOReadsFromDrive / (double)TotalIOReads;
            }
        }

        public string IOReadsFromDrivePercentText
        {
            get
            {
                if (!double.IsNaN(IOReadsFromDrivePercent))
                    return IOReadsFromDrivePercent.ToString("0%");
                return "0"+Zalvodor.Properties.Resources.Common_Percent;
            }
        }

        public long TotalIOReads
        {
            get
            {
                // Each read goes through the IOReadsFromCache getter, so it also writes a debug
                // log entry.
                return IOReadsFromCache + IOReadsFromDrive;
            }
        }

        public string TotalIOReadsText
        {
            get
            {
                return TotalIOReads.ToString("n0");
            }
        }

        public double IOReadsFromCachePercentWidth
        {
            // Example: a share of 0.75 gives a width of 150.
            get { return MAX_PERCENT_WIDTH * IOReadsFromCachePercent; }
        }

        public double IOReadsFromDrivePercentWidth
        {
            get { return MAX_PERCENT_WIDTH * IOReadsFromDrivePercent; }
        }
    }
}
