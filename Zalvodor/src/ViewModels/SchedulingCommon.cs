/*
 * Models a day as 48 half-hour slots marked included, excluded or mixed, plus exclusion spans
 * written to and read from trigger XML. DaySchedule edits slots by drag selection: StartSelection
 * snapshots the slots and toggles the anchor, UpdateSelection repaints from that snapshot up to
 * the current index, and EndSelection or CancelSelection finish or roll back. UpdateSelection
 * throws unless a selection was started. ExclusionSpan holds one weekly or one-time window, tests
 * whether a slot start falls inside it, and converts to and from a Trigger element.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using System.Xml;

namespace Zalvodor.ViewModels
{
    /// <summary>
    /// Index pair; Start &lt;= End holds only when built by DaySchedule.GetIndexRange.
    /// </summary>
    public struct Range
    {
        public Range(int start, int end)
        {
            this.Start = start;
            this.End = end;
        }
        public int Start;
        public int End;
    }

    public class DaySchedule
    {
        /// <summary>
        /// 48 units per day, so each slot spans 24*60/48 = 30 minutes.
        /// </summary>
        public const int UNITS = 48;
        public const byte SLOT_INCLUDED = 0;
        public const byte SLOT_EXCLUDED = 1;
        public const byte SLOT_MIXED = 2;

        private readonly DateTime _day;
        public DateTime Date
        { 
            get { return _day; } 
        }

        /// <summary>
        /// _timeSlots is the snapshot taken when a selection starts, and _currentTimeSlots is the
        /// live state returned to callers. TimeSlots hands out that same live array, not a copy.
        /// </summary>
        private readonly byte[] _timeSlots = new byte[UNITS];
        private readonly byte[] _currentTimeSlots = new byte[UNITS];
        private int? _startSelection = null;
        private byte _selectionStatus; // SLOT_INCLUDED or SLOT_EXCLUDED

        public DaySchedule(DateTime day)
        {
            // Only the date part is kept, so slot times count from midnight.
            _day = day.Date;
        }

        public byte[] TimeSlots { get { return _currentTimeSlots; } }
        public bool IsSelected { get { return _startSelection != null; } }


        public DateTime GetTimeSlot(int index)
        {
            // Adds the slot index times 30 minutes to midnight, so index 3 gives 01:30.
            return _day.AddMinutes(index * (24 * 60 / UNITS));
        }

        /// <summary>
        /// Maps a time to its half-hour slot: hour*2, plus 1 if the minute is 30 or more, so 13:45
        /// gives 27. At minute 59 before 23:00 one second is added, which moves only x:59:59 into
        /// the next hour: 10:59:59 gives 22 while 10:59:00 gives 21.
        /// </summary>
        public static int GetIndexFromTime(DateTime time)
        {
            //max index is 47 for maxTime hour=23 min=30
            DateTime roundedTime = time;
            if (time.Minute == 59 && time.Hour < 23)
                roundedTime = time.AddSeconds(1);
            return roundedTime.Hour*(UNITS/24) + (roundedTime.Minute >= (24 * 60 / UNITS) ? 1 : 0);
        }

        /// <summary>
        /// Orders the two slot indices so Start is never greater than End, letting a drag run in
        /// either direction.
        /// </summary>
        public Range GetIndexRange(DateTime start, DateTime end)
        {
            var startIndex = GetIndexFromTime(start);
            var endIndex = GetIndexFromTime(end);
            return startIndex <= endIndex ? new Range(startIndex, endIndex) : new Range(endIndex, startIndex);
        }

        public Range GetIndexRange(int startIndex, int endIndex)
        {
            return startIndex <= endIndex ? new Range(startIndex, endIndex) : new Range(endIndex, startIndex);
        }

        public byte[] StartSelection(int timeSlotIndex)
        {
            // Takes the snapshot before the anchor changes, because UpdateSelection and
            // CancelSelection restore from it.
            Array.Copy(_currentTimeSlots, _timeSlots, UNITS);
            _startSelection = timeSlotIndex;

            // Determine if we are excluding or including.
            byte stateOfAnchorIndex = _currentTimeSlots[timeSlotIndex];
            // An included anchor makes the drag exclude, and an excluded or mixed anchor makes it
            // include.
            _selectionStatus = (stateOfAnchorIndex == SLOT_INCLUDED) ? SLOT_EXCLUDED : SLOT_INCLUDED;

            // Run selection on anchor interval
            _currentTimeSlots[timeSlotIndex] = _selectionStatus;

            return _currentTimeSlots;
        }

        public byte[] UpdateSelection(int timeSlotIndex)
        {
            if (_startSelection == null)
                throw (new Exception("Invalid call. UpdateSelection can only be called when selection was started"));

            // Revert back to last unchanged state and then run selection between
            // initialanchor and new index
            Array.Copy(_timeSlots, _currentTimeSlots, UNITS);
            // Restoring from the snapshot first means a drag that shrinks repaints only the new
            // range. With anchor 10, moving to 14 and then back to 12 leaves only slots 10 to 12
            // changed.
            var range = GetIndexRange((int)_startSelection, timeSlotIndex);
            for (var i = range.Start; i <= range.End; i++)
            {
                _currentTimeSlots[i] = _selectionStatus;
            }
            return _currentTimeSlots;
        }

        /// <summary>
        /// Applies the final range and clears the anchor; the snapshot stays until the next
        /// StartSelection.
        /// </summary>
        public byte[] EndSelection(int timeSlotIndex)
        {
            var timeSlots = UpdateSelection(timeSlotIndex);
            _startSelection = null;

            return timeSlots;
        }

        public byte[] CancelSelection()
        {
            _startSelection = null;

            // Revert selection to last unchanged state
            Array.Copy(_timeSlots, _currentTimeSlots, UNITS);
            return TimeSlots;
        }

        public byte GetStatus(int timeSlotIndex)
        {
            return _currentTimeSlots[timeSlotIndex];
        }

        public void UpdateStatus(int timeSlotIndex, byte status)
        {
            _currentTimeSlots[timeSlotIndex] = status;
        }

        /// <summary>
        /// Changes only the live slots and leaves the snapshot as it was, so a later
        /// CancelSelection restores the older state.
        /// </summary>
        internal void ExcludeAll()
        {
            for (int i = 0; i < _timeSlots.Length; i++)
            {
                _currentTimeSlots[i] = SLOT_EXCLUDED;
            }
        }

        internal void IncludeAll()
        {
            for (int i = 0; i < _timeSlots.Length; i++)
            {
                _currentTimeSlots[i] = SLOT_INCLUDED;
            }
        }
    }

    /// <summary>
    /// One exclusion window, weekly on WeekDay or once on SelectedDate, from StartTime to EndTime.
    /// The range checks compare only the time-of-day parts of the two times.
    /// </summary>
    public class ExclusionSpan
    {
        const string HOUR_FORMAT = "HH:mm:ss";
        public bool IsWeekly { get; set; }
        public WeekDayEnum WeekDay { get; set; }
        public DateTime SelectedDate { get; set; }

        /// <summary>
        /// True when the span is weekly, on the same day, and startTime's time of day falls in the
        /// half-open window [StartTime, EndTime). A 09:00 to 10:00 span contains 09:00 and 09:30
        /// but not 10:00.
        /// </summary>
        public bool IsInWeeklyRange(WeekDayEnum weekDay, DateTime startTime)
        {
            if (!IsWeekly)
                return false;

            if (weekDay != WeekDay)
                return false;

            if (startTime.TimeOfDay < StartTime.TimeOfDay)
                return false;

            if (EndTime.TimeOfDay <= startTime.TimeOfDay)
                return false;

            return true;
        }

        /// <summary>
        /// Builds the trigger name from the day's numeric value and the slot indices of the two
        /// times. A day value of 3 with 09:00 to 17:30 gives UIGeneratedTrigger::3:18::3:35, and a
        /// one-time span leaves out the day.
        /// </summary>
        private string Name
        {
            get
            {
                var weekDay = Convert.ToString((int)WeekDay);
                var startTime = Convert.ToString(DaySchedule.GetIndexFromTime(StartTime));
                var endTime = Convert.ToString(DaySchedule.GetIndexFromTime(EndTime));
                if (IsWeekly)
                    return string.Format("UIGeneratedTrigger::{0}:{1}::{0}:{2}", weekDay, startTime, endTime);
                else
                    return string.Format("UIGOneTimeTrigger::{0}::{1}", startTime, endTime);
            }
        }

        /// <summary>
        /// Uses the same half-open window test as the weekly check, but SelectedDate must equal
        /// date exactly, time component included.
        /// </summary>
        public bool IsInSpecificDateRange(DateTime date, DateTime startTime)
        {
            if (IsWeekly)
                return false;

            if (SelectedDate != date)
                return false;

            if (startTime.TimeOfDay < StartTime.TimeOfDay)
                return false;

            if (EndTime.TimeOfDay <= startTime.TimeOfDay)
                return false;

            return true;
        }

        /// <summary>
        /// Writes both times in invariant HH:mm:ss. A weekly span writes its day name as both
        /// StartDay and EndDay, and a one-time span writes its date as year, month and day joined
        /// by commas.
        /// </summary>
        public XElement AddXmlTrigger()
        {
            if (IsWeekly)
            {
                return new XElement("Trigger",
                                new XElement("Name", Name),
                                new XElement("Type", "Weekly"),
                                new XElement("StartTime", StartTime.ToString(HOUR_FORMAT, CultureInfo.InvariantCulture)),
                                new XElement("EndTime", EndTime.ToString(HOUR_FORMAT, CultureInfo.InvariantCulture)),
                                new XElement("StartDay", WeekDay.ToString()),
                                new XElement("EndDay", WeekDay.ToString())
                                );
            }
            else
            {
                return new XElement("Trigger",
                                new XElement("Name", Name),
                                new XElement("Type", "OneTime"),
                                new XElement("StartTime", StartTime.ToString(HOUR_FORMAT, CultureInfo.InvariantCulture)),
                                new XElement("EndTime", EndTime.ToString(HOUR_FORMAT, CultureInfo.InvariantCulture)),
                                new XElement("Date", SelectedDate.ToString("yyyy,MM,dd", CultureInfo.InvariantCulture))
                                );
            }
        }

        public DateTime StartTime { get; set;}
        public DateTime EndTime { get; set; }

        public override string ToString()
        {
            if (IsWeekly)
                return string.Format("Weekly, on {0} from {1} to {2}", WeekDay, StartTime.ToString(HOUR_FORMAT), EndTime.ToString(HOUR_FORMAT));
            else
                return string.Format("Once on {0} from {1} to {2}", CustomWeekDay, StartTime.ToString(HOUR_FORMAT), EndTime.ToString(HOUR_FORMAT));
        }

        public WeekDayEnum CustomWeekDay { get { return (WeekDayEnum)SelectedDate.DayOfWeek; } }

        // <Trigger>
	    //   <Name>UIGeneratedTrigger::0:0::0:5</Name>
	    //   <Type>Weekly</Type>                       // TriggerType
	    //   <StartTime>00:00:00</StartTime>           // HH:MM:SS 24-Hour
	    //   <EndTime>2:30:30</EndTime>                // HH:MM:SS 24-Hour
	    //   <StartDay>Sun</StartDay>
        //   <EndDay>Sun</EndDay>
        // </Trigger>
        internal static ExclusionSpan Parse(XmlElement element)
        {
            // Only a Type of exactly Weekly makes a weekly span; anything else is read as one-time
            // and needs a Date child. EndDay is not read, and an unparsable StartDay leaves the
            // enum's default value. Times must match HH:mm:ss exactly or ParseExact throws, and
            // their date part becomes the current date, which the range checks ignore.
            var span = new ExclusionSpan();
            span.IsWeekly = GetChildText(element, "Type") == "Weekly";
            if (span.IsWeekly)
            {
                WeekDayEnum day;
                Enum.TryParse(GetChildText(element, "StartDay"), out day);
                span.WeekDay = day;
            }
            else
            {
                span.SelectedDate = DateTime.ParseExact(GetChildText(element, "Date"), "yyyy,MM,dd", CultureInfo.InvariantCulture);
            }
            span.StartTime = DateTime.ParseExact(GetChildText(element, "StartTime"), HOUR_FORMAT, CultureInfo.InvariantCulture);
            span.EndTime = DateTime.ParseExact(GetChildText(element, "EndTime"), HOUR_FORMAT, CultureInfo.InvariantCulture);
               
            return span;
        }

        /// <summary>
        /// Returns the inner text of the first child element with that name. A missing child
        /// throws, so a trigger without it fails instead of yielding a default span.
        /// </summary>
        private static string GetChildText(XmlElement element, string childName)
        {
            var child = element[childName];
            if (child == null)
                throw new Exception("Could not find expected child element: " + childName);
            return child.InnerText;
        }
    }
}
