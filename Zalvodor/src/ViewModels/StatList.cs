/*
 * Supplies bindable statistics for one time frame, today or this week, combining IntelliMemory
 * caching figures, average I/O figures and fragment-handling percentages. The stats objects for
 * each case are built once in the constructor, and the AverageIOStats and IntelliMemoryStats
 * getters choose between real, no-data and not-available versions on every read. Update refreshes
 * the chosen stats, recomputes the fragment-derived fractions in UpdateMitigation, then raises
 * change notifications. Assigning DefragmentationStats makes its Updated event run the same
 * recompute and notify. Text properties turn the stored fractions into percent strings or a
 * not-available resource.
 */
using DkUserCtrl;
using Zalvodor.Charts;
using Zalvodor.Contracts;
using Zalvodor.Framework;
using Zalvodor.Properties;
using Zalvodor.Utils;

namespace Zalvodor.ViewModels
{
    public class StatList : ViewModelBase
    {
        private readonly SettingsManager _settingsManager;
        private readonly StatTimeFrame _timeFrame;
        private readonly DkUserCtrl.IntelliMemoryMgr _intelliMemoryMgr;
        /// <summary>
        /// Returned by AverageIOStats when caching is enabled but no data is available.
        /// </summary>
        private readonly IAverageIOStats _noDataAverageIOStats;
        /// <summary>
        /// Returned by AverageIOStats when caching is disabled in the settings.
        /// </summary>
        private readonly IAverageIOStats _naAverageIOStats;
        private DefragmentationStats _defragmentationStats;
        private readonly AverageIOStats _averageIOStats;
        private readonly IIntelliMemoryStats _intelliMemoryStats;
        /// <summary>
        /// These two are the IntelliMemory counterparts of the no-data and not-available I/O
        /// objects, chosen by IntelliMemoryStats under the same conditions.
        /// </summary>
        private readonly IIntelliMemoryStats _noDataIntelliMemoryStats = new NoDataInteliMemoryStats();
        private readonly IIntelliMemoryStats _naIntelliMemoryStats = new NAInteliMemoryStats();

        /// <summary>
        /// These three hold fractions (a percentage divided by 100) and are written only by
        /// UpdateMitigation.
        /// </summary>
        private double _fragmentsPreventedOrEliminated;
        private double _fragmentsPrevented;
        private double _improvedDriveLifeSpan;

      
        /// <summary>
        /// The time frame is fixed for the object's lifetime and selects both the native
        /// calculation and the resource texts used.
        /// </summary>
        public StatList(StatTimeFrame timeFrame)
        {
            _timeFrame = timeFrame;
            _intelliMemoryMgr = IntelliMemoryMgr.GetInstance();
            _settingsManager = (SettingsManager)Container.Get<ISettingsManager>();
            _intelliMemoryStats = new IntelliMemoryStats(timeFrame);
            _averageIOStats = new AverageIOStats(timeFrame);
            _naAverageIOStats = new NAAverageIOStats(timeFrame);
            _noDataAverageIOStats = new NoDataAverageIOStats(timeFrame);
        }

        public DefragmentationStats DefragmentationStats
        {
            get { return _defragmentationStats; }
            set
            {
                // Null or the same instance is ignored, so reassigning the current object adds no
                // second Updated handler.
                if (value == null || _defragmentationStats == value) return;
                _defragmentationStats = value;
                // Each change in the defragmentation figures recomputes the fractions before
                // notifying, so bindings read the new values.
                _defragmentationStats.Updated += () =>
                {
                    UpdateMitigation();
                    NotifyAllPropertiesChange();
                };
            }
        }

        private bool IsIntelliMemoryEnabled
        {
            get { return _settingsManager.ConfigurationSettings.IsImprovedCachingEnabled;  }
        }

        private bool IsIntelliMemoryDataAvailable
        {
            get
            {
                return _intelliMemoryMgr.IntelliMemoryDataAvailable;            
            }
        }

        private bool IsAutoDefragmentationEnabled
        {
            get
            {
                return _settingsManager.ConfigurationSettings.IsAutoDefragmentationTurnedOn;                
            }
        }

        /// <summary>
        /// The choice is made on every read: caching off gives the not-available object, caching on
        /// without data gives the no-data object, otherwise the real stats. It can change between
        /// reads as settings or data change.
        /// </summary>
        public IAverageIOStats AverageIOStats{
            get
            {
                if(IsIntelliMemoryEnabled)
                {
                    if(IsIntelliMemoryDataAvailable)
                    {
                        return _averageIOStats;
                    }
                    return _noDataAverageIOStats;
                }
                return _naAverageIOStats;
            }  
        }

        /// <summary>
        /// Same three-way choice as AverageIOStats, made from the same two flags.
        /// </summary>
        public IIntelliMemoryStats IntelliMemoryStats
        {
            get
            {
                if(IsIntelliMemoryEnabled)
                {
                    if(IsIntelliMemoryDataAvailable)
                    {
                        return _intelliMemoryStats;
                    }
                    return _noDataIntelliMemoryStats;              
                }
                return _naIntelliMemoryStats;                
            }
        }

        public double FragmentsPreventedOrEliminatedImprovement
        {
            get
            {
                // Zero when auto defragmentation is off, when no DefragmentationStats is attached,
                // or when a non-Zalvodor product has no IntelliMemory data; only the Zalvodor
                // product skips the data check.
                if (!IsAutoDefragmentationEnabled || DefragmentationStats == null || (!ProductInfoHelper.IsZalvodor && !_intelliMemoryMgr.IntelliMemoryDataAvailable)) return 0;

                return _fragmentsPreventedOrEliminated;
            }
        }

        public void Update()
        {
            // Update goes through the selecting getters, so only the object currently chosen is
            // refreshed. The stats are updated before UpdateMitigation and the notification so
            // that bindings see fresh values.
            IntelliMemoryStats.Update();
            AverageIOStats.Update();
            UpdateMitigation();
            NotifyAllPropertiesChange();
        }

        private void UpdateMitigation()
        {
            // The Today frame uses the current-day calculation and any other frame the
            // past-seven-day one; the result is divided by 100 because the "0%" display format
            // multiplies by 100.
            _fragmentsPrevented = DefragmentationStats == null
                                      ? 0
                                      : (_timeFrame == StatTimeFrame.Today
                                             ? _intelliMemoryMgr.getFragElimImpForCurrentDay(
                                                 DefragmentationStats.PreventedByIntelliWriteValue,
                                                 DefragmentationStats.EliminatedByDefragmentationValue,
                                                 DefragmentationStats.EliminatedByInstantDefragmentationValue)/100
                                             : _intelliMemoryMgr.getFragElimImpForPast7Day(
                                                 DefragmentationStats.PreventedByIntelliWriteValue,
                                                 DefragmentationStats.EliminatedByDefragmentationValue,
                                                 DefragmentationStats.EliminatedByInstantDefragmentationValue)/100);
            // Unlike the prevented figure, this one also passes UnhandledFragmentsByJIT and does
            // not depend on the time frame.
            _fragmentsPreventedOrEliminated = DefragmentationStats == null
                                                  ? 0
                                                  : _intelliMemoryMgr.getFragsPrevOrElimPercent(
                                                      DefragmentationStats.PreventedByIntelliWriteValue,
                                                      DefragmentationStats.EliminatedByDefragmentationValue,
                                                      DefragmentationStats.EliminatedByInstantDefragmentationValue,
                                                      DefragmentationStats.UnhandledFragmentsByJIT)/100;
            // Scales the prevented fraction back to a whole percentage, for example 0.25 becomes
            // 25, so _fragmentsPrevented must be computed first. The flag is false for Today and
            // true otherwise.
            _improvedDriveLifeSpan = DefragmentationStats == null
                                         ? 0
                                         : _intelliMemoryMgr.getImprovedDriveLifespan((uint) (_fragmentsPrevented*100),
                                                                                         _timeFrame ==StatTimeFrame.Today?false:true) / 100;
        }

        public string FragmentsPreventedOrEliminatedImprovementText
        {
            get
            {
                // For the Zalvodor product the percentage shows whenever auto defragmentation is
                // on. Other products also need IntelliMemory data, and without it they show a
                // literal zero with the percent resource rather than the not-available text.
                if (ProductInfoHelper.IsZalvodor)
                {
                    if (IsAutoDefragmentationEnabled)
                    {
                        return FragmentsPreventedOrEliminatedImprovement.ToString("0%");
                    }
                    return Resources.Common_NA;
                }
                if (IsAutoDefragmentationEnabled)
                {
                    if (IsIntelliMemoryDataAvailable)
                    {
                        return FragmentsPreventedOrEliminatedImprovement.ToString("0%");
                    }
                    return "0" + Resources.Common_Percent;
                }
                return Resources.Common_NA;
            }
        }
       
        public double ImprovedDriveLifeSpan
        {
            get
            {
                return _improvedDriveLifeSpan;
            }
        }

        public string ImprovedDriveLifeSpanText
        {
            get
            {
                // Depends only on the caching setting and data availability, not on the product or
                // on auto defragmentation.
                if (IsIntelliMemoryEnabled)
                {
                    if (IsIntelliMemoryDataAvailable)
                    {
                        return ImprovedDriveLifeSpan.ToString("0%");
                    }
                    return "0" + Resources.Common_Percent;
                }
                return Resources.Common_NA;
            }
        }

        public string SystemPerformanceImprovementHeader
        {
            get { return string.Format(Resources.ActivityMonitorViewModel_SystemPerformanceImprovementHeader, ProductInfoHelper.Product); }
        }

        public string IntelliMemoryTechnologyHeader
        {
            get { return string.Format(Resources.ActivityMonitorViewModel_IntelliMemoryHeader, IntelliMemoryStats.IntelliMemoryCachingText); }
        }

        public string SystemPerformanceImprovementDescription
        {
            get
            {
                // Picks one of four texts: the product decides between Zalvodor and generic
                // wording, and the time frame decides between today and this week.
                return ProductInfoHelper.IsZalvodor ? _timeFrame == StatTimeFrame.Today ? Resources.ActivityMonitorView_SystemPerformanceImprovementDescription_Zalvodor : Resources.StatList_SystemPerformanceImprovementForThisWeekDescription_Zalvodor : _timeFrame == StatTimeFrame.Today ? Resources.ActivityMonitorView_SystemPerformanceImprovementDescription : Resources.StatList_SystemPerformanceImprovementForThisWeekDescription;
            }
        }

        public string IntelliMemoryTechnologyDescription
        {
            get
            {
                // Today maps to the today text and any other frame to the this-week text.
                return _timeFrame == StatTimeFrame.Today ? Resources.StatList_IntelliMemoryTechnologyDescriptionToday : Resources.StatList_IntelliMemoryTechnologyDescriptionThisWeek;
            }
        }

        public string IntelliMemoryTechnologyReportDescription
        {
            get
            {
                return _timeFrame == StatTimeFrame.Today ? Resources.StatList_IntelliMemoryTechnologyReportDescriptionToday : Resources.StatList_IntelliMemoryTechnologyReportDescriptionThisWeek;
            }
        }
        public bool Has7DayDataAvailable
        {
            get
            {
                // Always false for Today, and always true for the Zalvodor product in any other
                // frame. Otherwise true if any of the five averages of the currently selected I/O
                // stats is non-zero.
                if (_timeFrame == StatTimeFrame.Today) return false;
                if (ProductInfoHelper.IsZalvodor) return true;
                return  AverageIOStats.AverageIOPerSecond != 0 ||
                        AverageIOStats.AverageIOThroughput != 0 ||
                        AverageIOStats.AverageIOThroughputImprovement != 0 ||
                        AverageIOStats.AverageIOTimeImprovement != 0 ||
                        AverageIOStats.AverageIOTime != 0;
            }
        }

        public bool IsIntelliMemoryVisible
        {
            get
            {
                // IntelliMemory sections show only for products other than Zalvodor.
                return !ProductInfoHelper.IsZalvodor;
            }
        }
    }
}
