/*
 * Shows a read-only text summary of the committed dates and lets the user pick new ones in a popup
 * calendar whose past days are blacked out. The calendar's selection is only a draft: OK copies it
 * into the committed list, Cancel restores the calendar from that list, and both close the popup.
 * The SelectedDates setter loads a list from outside, and SelectedDatesChanged is raised only when
 * a press on the calendar is hit-tested onto the OK button.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Zalvodor.ViewModels;
using Zalvodor.Properties;

namespace Zalvodor.UserControls
{
    /// <summary>
    /// Interaction logic for ScheduleDatePicker.xaml
    /// </summary>
    public partial class ScheduleDatePicker
    {
        /// <summary>
        /// Committed dates, kept by reference from the SelectedDates setter, so CommitDates changes
        /// the caller's list in place.
        /// </summary>
        private List<DateTime> _selectedDates;

        public ScheduleDatePicker ()
        {
            InitializeComponent();

            CalDisplay.BlackoutDates.AddDatesInPast();
            CalDisplay.PreviewMouseDown += HandlePreviewMouseDown;
            OKButton.Click += (sender, args) => CommitDates();
            CancelButton.Click += (sender, args) => Cancel();
            Loaded += ScheduleDatePickerLoaded;
        }

        private void InitializeCalendar(List<DateTime> dates)
        {
            CalDisplay.SelectedDates.Clear();
            CalDisplay.BlackoutDates.Clear();
            CalDisplay.BlackoutDates.AddDatesInPast();
            // Only the first supplied date is re-selected; a past date is moved to today because
            // past days are blacked out and the calendar rejects selecting a blacked-out day.
            DateTime d = dates == null || dates.Count == 0 ? DateTime.Today : dates[0];
            if (d.Date < DateTime.Today)
                d = DateTime.Today;
            CalDisplay.SelectedDate = d;
        }

        private void Cancel()
        {
            InitializeCalendar(_selectedDates);
            CloseCalendar();
        }

        private void ScheduleDatePickerLoaded(object sender, RoutedEventArgs e)
        {
            UpdateTextDisplay();
        }

        private void HandlePreviewMouseDown(object sender, MouseEventArgs e)
        {
            // InputHitTest returns non-null only when the pointer position, taken relative to the
            // button, lies over it.
            IInputElement h = OKButton.InputHitTest(e.GetPosition(OKButton));
            if (h != null)
            {
                CommitDates();
                if (SelectedDatesChanged != null)
                    SelectedDatesChanged(SelectedDates);
                return;
            }

            h = CancelButton.InputHitTest(e.GetPosition(CancelButton));
            if (h != null)
                Cancel();
        }

        private static string GetDateString(DateTime date)
        {
            return date.ToStandardDateFormat();
        }

        private bool IsRandomSelection()
        {
            // Returns true when any neighbouring pair is not exactly one day apart: for days 1, 2,
            // 4 the gap between 2 and 4 gives true, while 1, 2, 3 gives false. Zero or one date is
            // never random.
            if (_selectedDates == null || _selectedDates.Count <= 1)
                return false;

            DateTime prevDate = _selectedDates[0];
            for (int i = 1;  i < _selectedDates.Count;  i++)
            {
                DateTime currDate = _selectedDates[i];
                if (currDate.AddDays(-1) != prevDate)
                    return true;
                prevDate = currDate;
            }
            return false;
        }

        private string GetDisplayText()
        {
            // Shows nothing while disabled. The range form uses the first and last entries, so it
            // relies on the list being in ascending order.
            if (_selectedDates == null || _selectedDates.Count == 0 || !IsEnabled)
                return string.Empty;
            DateTime startDate = _selectedDates[0].Date;
            if (_selectedDates.Count == 1)
            {
                if (startDate == DateTime.Today) 
                    return Properties.Resources.Scheduler_TodayDash + GetDateString(startDate);

                return GetDateString(startDate);
            }
            if (IsRandomSelection())
                return Properties.Resources.Scheduler_RandomDays;

            return GetDateString(startDate) + Properties.Resources.Common_SpaceDashSpace + GetDateString(_selectedDates[_selectedDates.Count - 1]);
        }

        public event Action<List<DateTime>> SelectedDatesChanged;

        private void CommitDates()
        {
            // With an empty calendar selection today is appended to the committed list; otherwise
            // the committed list is replaced by the calendar's selection.
            if (CalDisplay.SelectedDates == null || CalDisplay.SelectedDates.Count == 0)
                _selectedDates.Add(DateTime.Today);
            else
            {
                _selectedDates.Clear();
                _selectedDates.AddRange(CalDisplay.SelectedDates);
            }

            CloseCalendar();
        }

        public List<DateTime> SelectedDates
        {
            get { return _selectedDates; }
            set
            {
                _selectedDates = value;
                InitializeCalendar(value);
                UpdateTextDisplay();
            }
        }

        private void UpdateTextDisplay()
        {
            DateDisplay.Text = GetDisplayText();
        }

        private void CloseCalendar()
        {
            UpdateTextDisplay();
            // Unchecking the toggle closes the popup through its IsOpen binding; the calendar then
            // resets to today for the next opening.
            PopUpCalendarButton.IsChecked = false;
            CalDisplay.DisplayDate = DateTime.Today;
            CalDisplay.SelectedDate = DateTime.Today;
        }
    }
}
