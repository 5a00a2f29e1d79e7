using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Zalvodor.CustomControls
{
    /// <summary>
    /// The hours ruler above the exclusion schedule grid: one label per hour, placed over the
    /// first of that hour's two half-hour boxes, in 12 or 24 hour form, greyed when not Enabled.
    /// </summary>
    public class HoursLabelControl : Canvas
    {
        private const int HOURS = 24;
        private const int SLOTS_PER_HOUR = 2;

        private bool _is12HourClock;
        private bool _enabled = true;
        private double _boxWidth = 20.0;

        public HoursLabelControl()
        {
            Loaded += (sender, args) => UpdateLabels();
        }

        public bool Is12HourClock
        {
            get { return _is12HourClock; }
            set
            {
                _is12HourClock = value;
                UpdateLabels();
            }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                UpdateLabels();
            }
        }

        /// <summary>
        /// Width of one half-hour box of the grid below.
        /// </summary>
        public double BoxWidth
        {
            get { return _boxWidth; }
            set
            {
                _boxWidth = value;
                UpdateLabels();
            }
        }

        private string GetHourText(int hour)
        {
            if (!_is12HourClock)
                return hour.ToString("00");

            int hour12 = hour % 12 == 0 ? 12 : hour % 12;
            return hour12 + (hour < 12 ? "a" : "p");
        }

        private void UpdateLabels()
        {
            Children.Clear();
            Brush foreground = _enabled ? Brushes.Black : Brushes.Gray;
            for (int hour = 0; hour < HOURS; hour++)
            {
                TextBlock label = new TextBlock
                {
                    Text = GetHourText(hour),
                    Foreground = foreground,
                    FontSize = 10
                };
                SetLeft(label, 2 + hour * SLOTS_PER_HOUR * _boxWidth);
                SetTop(label, 0);
                Children.Add(label);
            }
        }
    }
}
