/*
 * Turns the engine's read/write summary into the fragment counts and shares the stats views show.
 * Update copies four counters from the volume data manager's latest summary, raises a change for
 * every property, then fires Updated; each text property is computed on read from those counters,
 * so all of them follow the latest Update.
 */
using System;
using DkUserCtrl;
using Zalvodor.Properties;

namespace Zalvodor.ViewModels
{
    /// <summary>
    /// Fragments prevented and eliminated, from the engine's read/write summary of the time frame.
    /// </summary>
    public class DefragmentationStats : Framework.ViewModelBase
    {
        private readonly VolumeDataManager _volumeDataManager;
        /// <summary>
        /// Fixed at construction; it chooses only the description text, not which summary is read.
        /// </summary>
        private readonly StatTimeFrame _timeFrame;

        /// <summary>
        /// Raised after the properties have been notified, so handlers see the new values.
        /// </summary>
        public event Action Updated;

        public DefragmentationStats(VolumeDataManager volumeDataManager, StatTimeFrame timeFrame)
        {
            _volumeDataManager = volumeDataManager;
            _timeFrame = timeFrame;
        }

        /// <summary>
        /// Takes the summary last received (the caller requested it for this time frame).
        /// </summary>
        public void Update()
        {
            var summary = _volumeDataManager.RWSummaryData;
            PreventedByIntelliWriteValue = summary.FragsPreventedByIntelliWrite;
            EliminatedByDefragmentationValue = summary.FragsEliminatedByDefrag;
            EliminatedByInstantDefragmentationValue = summary.FragsEliminatedByInstantDefrag;
            // Kept out of the total and so out of every percentage below.
            UnhandledFragmentsByJIT = summary.UnhandledFragsByJIT;
            NotifyAllPropertiesChange();
            Updated?.Invoke();
        }

        public ulong PreventedByIntelliWriteValue { get; private set; }
        public ulong EliminatedByDefragmentationValue { get; private set; }
        public ulong EliminatedByInstantDefragmentationValue { get; private set; }
        public ulong UnhandledFragmentsByJIT { get; private set; }

        public ulong TotalFragmentsHandledValue
        {
            // The base of every percentage, e.g. 30 prevented, 50 defragmented and 20 instantly
            // defragmented give 100.
            get { return PreventedByIntelliWriteValue + EliminatedByDefragmentationValue + EliminatedByInstantDefragmentationValue; }
        }

        public string TotalFragmentationHandled { get { return TotalFragmentsHandledValue.ToString("n0"); } }
        public string PreventedByIntelliWrite { get { return PreventedByIntelliWriteValue.ToString("n0"); } }
        public string PreventedByIntelliWritePercent { get { return Percent(PreventedByIntelliWriteValue); } }
        public string EliminatedByInstantDefragmentation { get { return EliminatedByInstantDefragmentationValue.ToString("n0"); } }
        public string EliminatedByInstantDefragmentationPercent { get { return Percent(EliminatedByInstantDefragmentationValue); } }
        public string EliminatedByDefragmentation { get { return EliminatedByDefragmentationValue.ToString("n0"); } }
        public string EliminatedByDefragmentationPercent { get { return Percent(EliminatedByDefragmentationValue); } }

        public string FragmentationEliminationDescription
        {
            get
            {
                // Any time frame other than Today gets the this-week text.
                return _timeFrame == StatTimeFrame.Today
                           ? Resources.DefragmentationStats_DescriptionToday
                           : Resources.DefragmentationStats_DescriptionThisWeek;
            }
        }

        // share of all fragments handled
        private string Percent(ulong value)
        {
            // A zero total gives 0 instead of dividing by zero; "0%" scales by 100 and rounds, so
            // 30 of 100 shows "30%" and 1 of 3 shows "33%".
            return (TotalFragmentsHandledValue == 0 ? 0 : (double)value / TotalFragmentsHandledValue).ToString("0%");
        }
    }
}
