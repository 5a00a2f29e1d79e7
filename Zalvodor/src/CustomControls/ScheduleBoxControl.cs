using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Zalvodor.CustomControls
{
    /// <summary>
    /// One half-hour box of the exclusion schedule grid. Its colour shows the slot status
    /// (0 included, 1 excluded, 2 mixed across volumes); TimeSlot is the start of the half hour
    /// and DayIndex the grid row it belongs to.
    /// </summary>
    public class ScheduleBoxControl : Border
    {
        private const int SLOTS_PER_HOUR = 2;

        private static readonly Brush IncludedBrush = Brushes.White;
        private static readonly Brush ExcludedBrush = new SolidColorBrush(Color.FromRgb(0x4F, 0x81, 0xBD));
        private static readonly Brush MixedBrush = new SolidColorBrush(Color.FromRgb(0xA7, 0xC0, 0xDE));

        private byte _scheduleStatus;

        public ScheduleBoxControl()
        {
            BorderBrush = (Brush)new BrushConverter().ConvertFrom("#AAAABB");
            BorderThickness = new Thickness(0, 0, 1, 0);
            Background = IncludedBrush;
        }

        public DateTime TimeSlot { get; set; }

        public int DayIndex { get; set; }

        public byte ScheduleStatus
        {
            get { return _scheduleStatus; }
            set
            {
                _scheduleStatus = value;
                Background = value == 0 ? IncludedBrush : value == 1 ? ExcludedBrush : MixedBrush;
            }
        }

        /// <summary>
        /// Index of this box's half hour within the day, 0 to 47.
        /// </summary>
        public int GetTimeSlotIndex()
        {
            return TimeSlot.Hour * SLOTS_PER_HOUR + TimeSlot.Minute / (60 / SLOTS_PER_HOUR);
        }
    }
}
