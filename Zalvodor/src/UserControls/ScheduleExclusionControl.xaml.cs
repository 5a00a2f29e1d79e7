/*
 * Edits a Schedule taken from DataContext as a grid with one row per day and 48 clickable boxes
 * per row, with day labels on the left, an hours ruler above and a date picker on top. Dates
 * chosen in the picker are sorted and handed to the Schedule, whose DatesChanged, StatusChanged
 * and ClockChanged events then rebuild the grid, repaint box statuses or switch the ruler's clock.
 * A mouse drag over the boxes runs the Schedule's start, update and end or cancel selection calls,
 * and each returned list of day schedules is painted back onto the boxes. All wiring happens in
 * the Loaded handler, which also creates the ruler before the first build.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Zalvodor.CustomControls;
using Zalvodor.ViewModels;

namespace Zalvodor.UserControls
{
    /// <summary>
    /// Interaction logic for ScheduleExclusionControl.xaml
    /// </summary>
    public partial class ScheduleExclusionControl
    {
        private Schedule _schedule;
        /// <summary>
        /// Indexed by day and then slot, rebuilt with every grid build; UpdateStatus and
        /// GetFromPosition both read it.
        /// </summary>
        private ScheduleBoxControl[][] _boxes;
        private HoursLabelControl _hoursLabel;

        public ScheduleExclusionControl()
        {
            InitializeComponent();
            Loaded += SchedulingControlLoaded;
        }

        private void DatePickerSelectedDatesChanged(List<DateTime> changedDates)
        {
            // Copied before sorting so the picker's own list is not reordered; the Schedule, and
            // the picker's range text, then see dates in ascending order.
            List<DateTime> d = new List<DateTime>(changedDates);
            d.Sort();
            _schedule.Dates = d;
        }

        private void InitializeSchedule()
        {
            _schedule = (Schedule)DataContext;
            _schedule.DatesChanged -= ScheduleDatesChanged;
            _schedule.DatesChanged += ScheduleDatesChanged;
            _schedule.StatusChanged -= ScheduleStatusChanged;
            _schedule.StatusChanged += ScheduleStatusChanged;
            _schedule.ClockChanged -= ScheduleClockChanged;
            _schedule.ClockChanged += ScheduleClockChanged;
        }

        private void ScheduleClockChanged()
        {
            _hoursLabel.Is12HourClock = _schedule.Is12HourClock;
        }

        private void ScheduleStatusChanged()
        {
            UpdateStatuses(_schedule.CurrentDaySchedules);
        }

        private void ScheduleDatesChanged()
        {
            UpdateDisplay();
        }

        /// <summary>
        /// Used for box width as well as height, and for both day rows and label rows so they line
        /// up.
        /// </summary>
        private const double ROW_HEIGHT = 20.0;

        private void UpdateDisplay()
        {
            // Order matters: stacks must exist before PopulateGrid looks them up, and boxes must
            // exist before UpdateStatuses writes to them. Setting the picker's SelectedDates does
            // not raise SelectedDatesChanged, so this does not loop back into the Schedule.
            InitializeGrid();
            PopulateGrid();
            UpdateStatuses(_schedule.CurrentDaySchedules);
            DatePicker.SelectedDates = _schedule.Dates;

            // SizeLabels measures the first day's stack, and GetDayStack throws when there is
            // none.
            if (_schedule.NumberOfDays > 0)
                SizeLabels();
        }

        public void InitializeGrid()
        {
            // With no dates the splitter is hidden and the ruler disabled; the row count itself
            // follows NumberOfDays.
            bool hideSplitter = _schedule.Dates.Count == 0;
            ScheduleBoxesGrid.Children.Clear();
            ScheduleBoxesGrid.RowDefinitions.Clear();
            ScheduleSplitter.Visibility = (hideSplitter) ? Visibility.Hidden : Visibility.Visible;
            _hoursLabel.Enabled = !hideSplitter;
            _hoursLabel.MinHeight = ROW_HEIGHT;
            _boxes = new ScheduleBoxControl[_schedule.NumberOfDays][];
            for (int dayIndex = 0;  dayIndex < _schedule.NumberOfDays;  dayIndex++)
            {
                ScheduleBoxesGrid.RowDefinitions.Add(new RowDefinition
                {
                    Height = new GridLength(ROW_HEIGHT), 
                    MinHeight = ROW_HEIGHT, 
                    MaxHeight = ROW_HEIGHT
                });
                StackPanel stack = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Height = ROW_HEIGHT,
                    MinHeight = ROW_HEIGHT,
                    MaxHeight = ROW_HEIGHT,
                    Margin = new Thickness(2, 0, 0, 2)
                };

                // GetDayStack locates stacks by row and column 1 rather than by this name.
                stack.SetValue(NameProperty, "DayStack" + dayIndex);
                stack.SetValue(Grid.RowProperty, dayIndex);
                stack.SetValue(Grid.ColumnProperty, 1);
                ScheduleBoxesGrid.Children.Add(stack);
            }

            AddDays();
        }

        private void AddDays()
        {
            Style headerStyle = (Style)Application.Current.FindResource("SchedulerDayText");
            DayLabels.Children.Clear();
            DayLabels.RowDefinitions.Clear();

            Brush brush = (Brush)new BrushConverter().ConvertFrom("#AAAABB");
            // Label rows follow GetDayLabels rather than NumberOfDays, with the same fixed height
            // as the box rows.
            List<string> dayLabels = _schedule.GetDayLabels();

            UIElementCollection kids = DayLabels.Children;
            for (int i = 0; i < dayLabels.Count; i++)
            {
                DayLabels.RowDefinitions.Add(new RowDefinition
                                                 {
                                                     MinHeight = ROW_HEIGHT,
                                                     MaxHeight = ROW_HEIGHT
                                                 });
                Border border = new Border
                {
                    BorderBrush = brush,
                    BorderThickness = new Thickness(0, 2, 2, 0)
                };
                border.SetValue(Grid.RowProperty, i);
                TextBlock hdr = new TextBlock { Text = dayLabels[i], Style = headerStyle, HorizontalAlignment = HorizontalAlignment.Center };
                border.Child = hdr;
                kids.Add(border);
            }
        }

        private void PopulateGrid()
        {
            for (int i = 0;  i < _schedule.NumberOfDays;  i++)
                    AddBoxes(i);
        }

        private void SchedulingControlLoaded(object sender, RoutedEventArgs e)
        {
            InitializeSchedule();
            // The ruler is created here, before UpdateDisplay, because InitializeGrid sets its
            // Enabled and MinHeight.
            _hoursLabel = new HoursLabelControl { Is12HourClock = _schedule.Is12HourClock };
            HoursLabelControlContainer.Children.Clear();
            HoursLabelControlContainer.Children.Add(_hoursLabel);
            DatePicker.SelectedDatesChanged -= DatePickerSelectedDatesChanged;
            DatePicker.SelectedDatesChanged += DatePickerSelectedDatesChanged;
            // Checked and Click share a handler, so clicking an item sets its clock mode even when
            // that click unchecks it.
            Is12HourClock.Checked -= Is12HourClockChecked;
            Is12HourClock.Checked += Is12HourClockChecked;
            Is12HourClock.Click -= Is12HourClockChecked;
            Is12HourClock.Click += Is12HourClockChecked;
            Is24HourClock.Checked -= Is24HourClockChecked;
            Is24HourClock.Checked += Is24HourClockChecked;
            Is24HourClock.Click -= Is24HourClockChecked;
            Is24HourClock.Click += Is24HourClockChecked;
            UpdateDisplay();
        }

        private StackPanel GetDayStack(int dayIndex) 
        {
            foreach (UIElement uiElement in ScheduleBoxesGrid.Children)
                if ((int) uiElement.GetValue(Grid.RowProperty) == dayIndex && (int) uiElement.GetValue(Grid.ColumnProperty) == 1 && uiElement is StackPanel)
                    return uiElement as StackPanel;
            throw new Exception("Did not find stack panel for day index: " + dayIndex);
        }

        private void AddBoxes(int dayIndex)
        {
            _boxes[dayIndex] = new ScheduleBoxControl[DaySchedule.UNITS];
            DaySchedule daySchedule = _schedule.GetDaySchedule(dayIndex);
            StackPanel stack = GetDayStack(dayIndex);

            for (int i = 0;  i < DaySchedule.UNITS;  i++)
            {
                // Each box gets its TimeSlot from the day's schedule plus its DayIndex, which the
                // mouse handlers use to address the Schedule.
                ScheduleBoxControl box = new ScheduleBoxControl { Height = ROW_HEIGHT, Width = ROW_HEIGHT, TimeSlot = daySchedule.GetTimeSlot(i) };
                box.DayIndex = dayIndex;
                box.MouseDown += BoxMouseDown;
                _boxes[dayIndex][i] = box;
                stack.Children.Add(box);
            }
        }

        private void SizeLabels()
        {
            double height = GetDayStack(0).ActualHeight;
            // Stacks just created have not been laid out, so ActualHeight is 0 and the ruler gets
            // height 20; the int cast also sends anything below 1 to this fallback.
            height = double.IsNaN(height) || (int)height == 0 ? ROW_HEIGHT : height;
            _hoursLabel.Height = height;
            double width = GetDayStack(0).ActualWidth;
            // Width falls back first to the stack's declared Width, which is NaN when unset, then
            // to 480.
            width = double.IsNaN(width) || (int)width == 0 ? GetDayStack(0).Width : width;
            width = double.IsNaN(width) || (int)width == 0 ? 480.0 : width;
            _hoursLabel.Width = width;
            _hoursLabel.BoxWidth = ROW_HEIGHT;
        }

        private void UpdateStatuses(List<DaySchedule> daySchedules) 
        {
            // The list passed in is indexed by day and must hold at least NumberOfDays entries,
            // each with 48 slot statuses.
            for (int dayIndex = 0;  dayIndex < _schedule.NumberOfDays;  dayIndex++)
                UpdateStatus(dayIndex, daySchedules[dayIndex].TimeSlots);
        }

        private void UpdateStatus(int dayIndex, byte[] status) 
        {
            for (int i = 0;  i < DaySchedule.UNITS;  i++)
                _boxes[dayIndex][i].ScheduleStatus = status[i];
        }

        private void BoxMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!_schedule.IsEnabled)
                return;
            ScheduleBoxControl box = (ScheduleBoxControl)sender;
            // Capturing on the grid makes later MouseMove and MouseUp reach the grid handlers even
            // when the pointer leaves the boxes or the control.
            ScheduleBoxesGrid.CaptureMouse();
            int row = box.DayIndex;
            List<DaySchedule> changed = _schedule.StartSelection(row, box.GetTimeSlotIndex());
            UpdateStatuses(changed);
        }

        private ScheduleBoxControl GetFromPosition(MouseEventArgs e)
        {
            Point mousePoint = e.GetPosition(ScheduleBoxesGrid);
            // Under capture, events arrive for points outside the grid; those are rejected before
            // hit-testing every box, a scan of NumberOfDays times 48 boxes.
            if (mousePoint.X < 0 || mousePoint.X > ScheduleBoxesGrid.ActualWidth || mousePoint.Y < 0 || mousePoint.Y > ScheduleBoxesGrid.ActualHeight)
                return null;
            foreach (ScheduleBoxControl[] rowBoxes in _boxes)
                foreach (ScheduleBoxControl box in rowBoxes)
                    if (box.InputHitTest(e.GetPosition(box)) != null)
                        return box;
            return null;
        }

        private void ScheduleBoxesGridMouseMove(object sender, MouseEventArgs e)
        {
            if (_schedule.NumberOfDays == 0 || !_schedule.IsSelected || !_schedule.IsEnabled)
                return;
            ScheduleBoxControl box = GetFromPosition(e);
            if (!_schedule.IsSelected || box == null)
                return;
            List<DaySchedule> changed = _schedule.UpdateSelection(box.DayIndex, box.GetTimeSlotIndex());
            UpdateStatuses(changed);
        }

        private void ScheduleBoxesGridMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!_schedule.IsEnabled)
                return;
            ScheduleBoxesGrid.ReleaseMouseCapture();

            if (_schedule.NumberOfDays == 0)
                return;

            ScheduleBoxControl box = GetFromPosition(e);

            // Releasing outside every box cancels the drag and repaints whatever the Schedule
            // reports as changed.
            if (box == null)
            {
                List<DaySchedule> changedCancel = _schedule.CancelSelection();
                UpdateStatuses(changedCancel);
                return;
            }

            int row = box.DayIndex;
            List<DaySchedule> changed = _schedule.EndSelection(row, box.GetTimeSlotIndex());
            UpdateStatuses(changed);
        }

        private void ExcludeAllClick(object sender, RoutedEventArgs e)
        {
            _schedule.ExcludeAll();
        }

        private void IncludeAllClick(object sender, RoutedEventArgs e)
        {
            _schedule.IncludeAll();
        }

        private void Is12HourClockChecked(object sender, RoutedEventArgs e)
        {
            _schedule.Is12HourClock = true;
        }

        private void Is24HourClockChecked(object sender, RoutedEventArgs e)
        {
            _schedule.Is12HourClock = false;
        }
    }
}
