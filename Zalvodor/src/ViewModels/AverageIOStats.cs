/*
 * Supplies average I/O figures for one time frame through IAverageIOStats, in three forms that
 * share AverageIOStatsBase. NoDataAverageIOStats shows zeros, NAAverageIOStats shows the
 * not-available text with empty units, and AverageIOStats copies live figures from the
 * IntelliMemoryMgr singleton. The base Update does nothing, so the two placeholder classes never
 * change. AverageIOStats reads the manager only when Update is called, caches the values and
 * raises one change notification for all properties; until its first Update, all its figures are
 * zero.
 */
namespace Zalvodor.ViewModels
{
    using Zalvodor.Utils;
    using Zalvodor.Framework;

    using DkUserCtrl;

    public class AverageIOStatsBase : ViewModelBase
	{
		/// <summary>
		/// Selects today's figures or the 7-day figures; any value other than Today is treated as
		/// the week, both here and in AverageIOStats.
		/// </summary>
		protected readonly StatTimeFrame TimeFrame;

		public AverageIOStatsBase(StatTimeFrame timeframe)
		{
			TimeFrame = timeframe;
		}

		public string Description
		{
			get
			{
				return TimeFrame == StatTimeFrame.Today
						 ? Properties.Resources.ActivityMonitorView_IOAverageDescription
						 : Properties.Resources.AverageIOStats_DescriptionForWeek;
			}
		}

        public virtual string AverageIOTimeUnit { get { return Properties.Resources.AverageIOStats_MS; } }

        public virtual string AverageIOTimeImprovementUnit { get { return Properties.Resources.Common_Percent; } }
		
		public virtual string AverageIOThroughputImprovementUnit { get { return Properties.Resources.Common_Percent; } }

		/// <summary>
		/// Fills the per-second throughput resource with the MB unit text. AverageIOStats overrides
		/// this with the unit of its current throughput, and NAAverageIOStats overrides it with an
		/// empty string.
		/// </summary>
		public virtual string AverageIOThroughputUnit
		{
			get { return string.Format(Properties.Resources.AverageIOThroughputPerSecond, Properties.Resources.Common_MB); }
		}

		public virtual void Update()
		{ }
	}

	/// <summary>
	/// Placeholder for when no statistics exist: every number is 0 and every text is "0", percent
	/// texts add the percent sign, and units come unchanged from the base.
	/// </summary>
	public class NoDataAverageIOStats : AverageIOStatsBase, IAverageIOStats
	{
		public NoDataAverageIOStats(StatTimeFrame timeframe) : base(timeframe)
		{ }

		public int AverageIOTimeImprovement
		{
			get { return 0; }
		}

		public string AverageIOTimeImprovementText
		{
			get
			{
				return "0";
			}
		}

		public string AverageIOTimeImprovementPercentText
		{
			get
			{
				return "0" + Properties.Resources.Common_Percent;
			}
		}

		public int AverageIOThroughputImprovement
		{
			get { return 0; }
		}

		public string AverageIOThroughputImprovementText
		{
			get
			{
				return "0";
			}
		}

		public string AverageIOThroughputImprovementPercentText
		{
			get
			{
				return "0" + Properties.Resources.Common_Percent;
			}
		}

		public double AverageIOTime
		{
			get
			{
				return 0;
			}
		}

		public string AverageIOTimeText
		{
			get
			{
				return "0";
			}
		}

        public long AverageIOThroughput
        {
            get
            {
                return 0;
            }
        }

        public string AverageIOThroughputText
        {
            get
            {
                return "0";
            }
        }

		public string AverageIOPerSecondImprovementText
		{
			get { return "0"; }
		}
        public long AverageIOPerSecond { get { return 0; } }
		public string AverageIOPerSecondText { get { return "0"; } }
	}

	/// <summary>
	/// Placeholder for when statistics do not apply: numbers are 0, texts are the not-available
	/// resource, and the unit overrides return empty strings so nothing follows that text.
	/// </summary>
	public class NAAverageIOStats : AverageIOStatsBase, IAverageIOStats
	{
		public NAAverageIOStats(StatTimeFrame timeframe)
			: base(timeframe)
		{
		}

		public int AverageIOTimeImprovement
		{
			get { return 0; }
		}

		public string AverageIOTimeImprovementText
		{
			get
			{
				return Properties.Resources.Common_NA;
			}
		}

		public string AverageIOTimeImprovementPercentText
		{
			get
			{
				return Properties.Resources.Common_NA;
			}
		}

		public override string AverageIOTimeImprovementUnit
		{
			get
			{
				return string.Empty;
			}
		}

		public int AverageIOThroughputImprovement
		{
			get { return 0; }
		}

		public string AverageIOThroughputImprovementText
		{
			get
			{
				return Properties.Resources.Common_NA;
			}
		}

		public string AverageIOThroughputImprovementPercentText
		{
			get
			{
				return Properties.Resources.Common_NA;
			}
		}

		public override string AverageIOThroughputImprovementUnit
		{
			get
			{
                return string.Empty;
			}
		}

		public double AverageIOTime
		{
			get
			{
				return 0;
			}
		}

		public string AverageIOTimeText
		{
			get
			{
				return Properties.Resources.Common_NA;
			}
		}

        public long AverageIOThroughput
        {
            get
            {
                return 0;
            }
        }

        public string AverageIOThroughputText
        {
            get
            {
                return Properties.Resources.Common_NA;
            }
        }

        public long AverageIOPerSecond { get { return 0; } }
		public string AverageIOPerSecondImprovementText { get { return Properties.Resources.Common_NA; } }
		public string AverageIOPerSecondText { get { return Properties.Resources.Common_NA; } }

		public override string AverageIOTimeUnit
		{
			get { return string.Empty; }
		}

		public override string AverageIOThroughputUnit
		{
			get { return string.Empty; }
		}
	}

    public class AverageIOStats : AverageIOStatsBase, IAverageIOStats
    {
        /// <summary>
        /// Read only in Update; the properties return the cached fields, not the manager's current
        /// values.
        /// </summary>
        private readonly IntelliMemoryMgr _manager;

        private int _averageIOTimeImprovement;

        private int _averageIOThroughputImprovement;

        private double _averageIOTime;

        private long _averageIOThroughput;

        private long _averageIOPerSecond;

        /// <summary>
        /// These two workload capacity fields are what the throughput properties and their texts
        /// return.
        /// </summary>
        private int _averageWorkloadCapacityImprovement;

        private long _averageWorkloadCapacity;

        public AverageIOStats(StatTimeFrame timeFrame)
            : base(timeFrame)
        {
            _manager = IntelliMemoryMgr.GetInstance();
        }

        private bool IsToday
        {
            get { return TimeFrame == StatTimeFrame.Today; }
        }

        // The following are used for stats area

        public int AverageIOTimeImprovement
        {
            get
            {
                return _averageIOTimeImprovement;
            }
        }

        public string AverageIOTimeImprovementText
        {
            get
            {
                // The "0" format prints the integer without grouping, so 37 becomes "37"; the
                // percent version appends the percent resource to the same text.
                return AverageIOTimeImprovement.ToString("0");
            }
        }

        public string AverageIOTimeImprovementPercentText
        {
            get
            {
                return AverageIOTimeImprovement.ToString("0") + Properties.Resources.Common_Percent;
            }
        }

        public int AverageIOThroughputImprovement
        {
            get
            {
                // NOTE: The AveWLCapImp stats represent the throughput improvements
                return _averageWorkloadCapacityImprovement;
            }
        }

        public string AverageIOThroughputImprovementText
        {
            get
            {
                return AverageIOThroughputImprovement.ToString("0");
            }
        }

        public string AverageIOThroughputImprovementPercentText
        {
            get
            {
                return AverageIOThroughputImprovement.ToString("0") + Properties.Resources.Common_Percent;
            }
        }

        // The following are used for tooltip only

        public double AverageIOTime
        {
            get
            {
                return _averageIOTime;
            }
        }

        public string AverageIOTimeText
        {
            get
            {
                // Shows two decimals plus a space and the unit; 2.5 becomes "2.50 " followed by
                // AverageIOTimeUnit in a culture that uses a dot.
                return AverageIOTime.ToString("n2") + " " + AverageIOTimeUnit;
            }
        }

        public long AverageIOThroughput
        {
            get
            {
                return _averageWorkloadCapacity;
            }
        }

        public string AverageIOThroughputText
        {
            get
            {
                // Fills the per-second throughput resource with the workload capacity as rendered
                // by ToFileSize; the unit override below is derived from the same value.
                return string.Format(Properties.Resources.AverageIOThroughputPerSecond, AverageIOThroughput.ToFileSize());
            }
        }

        public override string AverageIOThroughputUnit
        {
            get { return AverageIOThroughput.ToFileSizeUnit(); }
        }

        public string AverageIOPerSecondImprovementText
        {
            get
            {
                return AverageIOTimeImprovementPercentText;
            }
        }

        public long AverageIOPerSecond
        {
            get
            {
                return _averageIOPerSecond;
            }
        }

        public string AverageIOPerSecondText
        {
            get
            {
                // The "n0" format adds group separators, so 12345 becomes "12,345" in a culture
                // that groups with commas.
                return AverageIOPerSecond.ToString("n0");
            }
        }

        public override void Update()
        {
            // Each figure comes from the manager's today field when TimeFrame is Today and from
            // its 7Day field otherwise. Everything is copied first and NotifyAllPropertiesChange
            // is called last, so bindings refresh once against a complete set.
            _averageIOTimeImprovement = IsToday ? _manager.AveIOTimeImp : _manager.AveIOTimeImp7Day;
            // The raw average time is divided by 1000.0 before it is shown with AverageIOTimeUnit;
            // for example, 2500 becomes 2.5.
            _averageIOTime = (IsToday ? _manager.AveIOTimes : _manager.AveIOTimes7Day) / 1000.0;
            _averageIOPerSecond = IsToday ? _manager.AveIOPerSec : _manager.AveIOPerSec7Day;

            _averageIOThroughputImprovement = IsToday ? _manager.AveIOThrouputImp : _manager.AveIOThrouputImp7Day;
            _averageIOThroughput = IsToday ? _manager.AveIOThroughput : _manager.AveIOThroughput7Day;

            _averageWorkloadCapacityImprovement = IsToday ? _manager.AveWLCapImp : _manager.AveWLCapImp7Day;
            _averageWorkloadCapacity = IsToday ? _manager.AveWLCap : _manager.AveWLCap7Day;
            NotifyAllPropertiesChange();
        }
    }
}
