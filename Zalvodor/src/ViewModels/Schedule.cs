using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Zalvodor.Contracts;
using Zalvodor.Framework;
using Zalvodor.Properties;

namespace Zalvodor.ViewModels
{
	public class Schedule : ViewModelBase
	{
		private const string DATE_FORMAT = "yyyyMMdd";
		private int? _startDaySelectedIndex;
		private int? _startTimeSelectedIndex;
		private byte _selectionStatus;
		public event Action        DatesChanged;
		public event Action        ClockChanged;
		public event Action        StatusChanged;
		public event Action        SaveRequested;

		private readonly Properties.Settings _settings = Properties.Settings.Default;
		private readonly List<DaySchedule> _daySchedules;
		private readonly List<DaySchedule> _currentDaySchedules;
		private List<DateTime> _selectedDayList;
		private readonly List<VolumeViewModel> _selectedVolumes;
		public Schedule()
		{
			_daySchedules = new List<DaySchedule>();
			_currentDaySchedules = new List<DaySchedule>();
			_selectedVolumes = new List<VolumeViewModel>();

			SetWeeklyDates();
			if (!IsWeekly)
			{
				SetSelectedDates();
				if (_selectedDayList.Count == 0)
				{
					_settings.ExclusionScheduleIsWeekly = true;
					//the weekly days are set as a failsafe in case the user settings are somehow blank
					SetWeeklyDates();
				}
			}

			InitializeDaySchedules();
		}

		private void SetSelectedDates()
		{
			_selectedDayList = new List<DateTime>();
			if (String.IsNullOrEmpty(_settings.ExclusionScheduleSelectedDates))
			{
				return;
			}
			var dateStringArray = _settings.ExclusionScheduleSelectedDates.Split(';');
			foreach(var dayString in dateStringArray)
			{
				DateTime date;
				if (DateTime.TryParseExact(dayString, DATE_FORMAT, null, DateTimeStyles.None, out date))
				{
					//values in the settings older than today
					//are ignored so we never populate them in the list	
					if (date.Date >= DateTime.Today)
					{
						_selectedDayList.Add(date);
					}
				}
			}
		}
		public List<VolumeViewModel> SelectedVolumes
		{
			get
			{
				//SchedulerWindow needs to support only one volume because C++ api uses VolumeHealthDetails[0]
				if (_selectedVolumes.Count == 1)
				{
					return _selectedVolumes;
				}
				var volume = ((SettingsManager)Container.Get<ISettingsManager>()).VolumeHealthDetails[0];
				_selectedVolumes.Add(volume);
				return _selectedVolumes;
			}
		}
		public void LoadExclusions()
		{
			//VolumeHealthDetails.Length is always 0 in design time
			if (SelectedVolumes == null || SelectedVolumes.Count == 0)
			{
				return;
			}
			int count = SelectedVolumes.Count;
			foreach (var daySchedule in _daySchedules)
			{
				var date = daySchedule.Date;
				var weekday = (WeekDayEnum)date.DayOfWeek;
				for (int index = 0; index < DaySchedule.UNITS; index++)
				{
					var currentTime = DateTime.Today.AddMinutes(30 * index);
					var exclusionHourIndex = 0;
					foreach(var volume in SelectedVolumes)
					{
						if (IsWeekly)
						{
							exclusionHourIndex += volume.HasWeekdayExclusion(weekday, currentTime) ? 1 : 0;
						}
						else
						{
							exclusionHourIndex += volume.HasSpecificDateExclusion(date, currentTime) ? 1 : 0;
						}
					}				
					if (exclusionHourIndex == 0)
					{
						daySchedule.TimeSlots[index] = (byte)BoolTriple.FALSE;
					}
					//Some volumes excluded and some not excluded for the current day
					else if (exclusionHourIndex != count)
					{
						daySchedule.TimeSlots[index] = (byte)BoolTriple.HALF;
					}
					else
					{
						daySchedule.TimeSlots[index] = (byte)BoolTriple.TRUE;
					}
				}
			}
		}
		public List<DateTime> Dates
		{
			get { return new List<DateTime>(_selectedDayList); }
			set
			{
				//As a safety measure, we do not allow to set an empty list
				//for Dates. If the value comes in empty, the method does not continue
				if (!HasChanged(_selectedDayList, value) || value.Count == 0)
				{
					return;
				}
				_settings.ExclusionScheduleSelectedDates = string.Join(";", value.Select(d => d.ToString(DATE_FORMAT)).ToList());

				Execute.OnUIThread(SaveRequested);
				_selectedDayList = new List<DateTime>(value);
				InitializeDaySchedules();
				LoadExclusions();
				NotifyOfPropertyChange(() => Dates);
				NotifyDatesChanged();
			}
		} 
		
		private bool HasChanged(List<DateTime> originalList, List<DateTime> newList)
		{
			if (originalList.Count != newList.Count)
			{
				return true;
			}

			//compare the original and the new selection. We need to sort it because the listPicker could
			//Return the same dates but in different order
			var original = new List<DateTime>(originalList);
			original.Sort();
			var updated = new List<DateTime>(newList);
			updated.Sort();

			for (int i = 0; i < originalList.Count; i++)
			{
				if(original[i] != updated[i])
				{
					return true;
				}
			}

			return false;
		}
		public List<DaySchedule> CurrentDaySchedules { get { return _currentDaySchedules; } }
		public bool IsWeekly
		{
			get { return _settings.ExclusionScheduleIsWeekly; }
			set
			{
				if (value == _settings.ExclusionScheduleIsWeekly)
				{
					return;
				}
				Execute.OnUIThread(SaveRequested);
				if (value)
				{
					SetWeeklyDates();
				}
				else
				{					
					//in this case the controller will decide what to show since
					//we can add or remove dates by user input
					_selectedDayList = new List<DateTime>{DateTime.Today};
				}
				_settings.ExclusionScheduleIsWeekly = value;
				
				InitializeDaySchedules();
				LoadExclusions();
				NotifyOfPropertyChange(() => IsWeekly);
				NotifyOfPropertyChange(() => IsCustomDates);
				NotifyOfPropertyChange(() => CanPickDate);
				NotifyDatesChanged();
			}
		}
		public bool Is12HourClock
		{
			get { return Settings.Default.Schedule_Is12HourClock; }
			set
			{
				if (value == Settings.Default.Schedule_Is12HourClock)
				{
					return;
				}

				SaveStateToAPI();

				Settings.Default.Schedule_Is12HourClock = value;					
				NotifyOfPropertyChange(() => Is12HourClock);
				NotifyOfPropertyChange(() => Is24HourClock);
				NotifyClockChanged();
			}
		}
		public bool Is24HourClock
		{
			get { return !Is12HourClock; }
			set { Is12HourClock = !value; }
		}
		public bool IsCustomDates
		{
			get { return !IsWeekly; }
			set { IsWeekly = !value; }
		}
		private static readonly string[] DayLabels;
		static Schedule()
		{
			DayLabels = new string[7];
			var sunday = LastWeekSunday();
			for(int i = 0; i < 7; i++)
			{
				DayLabels[i] = sunday.AddDays(i).ToString("dddd");
			}
		}
		public List<string> GetDayLabels()
		{
			var dayLabelList = new List<string>();
			dayLabelList.AddRange(_settings.ExclusionScheduleIsWeekly ? DayLabels :
				_selectedDayList.Select(date => date.ToString("ddd") + " – " + date.ToString("d")));
			return dayLabelList;
		}
		private void SetWeeklyDates()
		{
			var list = new List<DateTime>();
			var sunday = LastWeekSunday();
			for (int i = 0; i < 7; i++)
			{
				list.Add(sunday.AddDays(i));
			}
			_selectedDayList = list;
		}
		private void InitializeDaySchedules()
		{
			_currentDaySchedules.Clear();
			_daySchedules.Clear();
			//For custom dates version we don't initialize the days unless the user selects some dates
			//The user might not select any dates and setting 0 exclusions is not an option
			if (Dates.Count == 0)
			{
				return;
			}
			foreach(var date in _selectedDayList)
			{
				var ds = new DaySchedule(date);

				_currentDaySchedules.Add(ds);
				_daySchedules.Add(ds);
			}
		}
		public void SaveStateToAPI()
		{
			//SelectedVolumes.Length is always 0 in design time
			if (SelectedVolumes == null || SelectedVolumes.Count == 0 || _daySchedules == null || _daySchedules.Count == 0)
			{
				return;
			}

			var exclusionHours = new byte[_daySchedules.Count,DaySchedule.UNITS];
			foreach (var volume in SelectedVolumes)
			{
				int dayIndex = 0;
				foreach (var daySchedule in _daySchedules)
				{
					var curWeekdayTime = daySchedule.Date;
					var weekday = (WeekDayEnum)curWeekdayTime.DayOfWeek;
					for (int index = 0; index < DaySchedule.UNITS; index++)
					{
						var currentTime = DateTime.Today.AddMinutes(30 * index);
						switch (daySchedule.TimeSlots[index])
						{
							case DaySchedule.SLOT_INCLUDED:
								exclusionHours[dayIndex, index] = (byte)BoolTriple.FALSE;
								break;
							case DaySchedule.SLOT_EXCLUDED:
								exclusionHours[dayIndex, index] = (byte)BoolTriple.TRUE;
								break;
							default:
								{
									if (IsWeekly)
									{
										//assuming user did not click on the time cell (if they had, the block above would've been executed)
										//A user might click a cell that was already checked, e.g not excluded, and then move the mouse away with the button pressed
										//in this case, we want to mantain the original value for the time range. If we were previously checked and we moved away with button up
										//then this code snipped sets the field as checked accordingly
										exclusionHours[dayIndex, index] = volume.HasWeekdayExclusion(weekday, currentTime) ? (byte)BoolTriple.TRUE : (byte)BoolTriple.FALSE;
									}
									else
									{
										exclusionHours[dayIndex, index] = volume.HasSpecificDateExclusion(curWeekdayTime, currentTime) ? (byte)BoolTriple.TRUE : (byte)BoolTriple.FALSE;
									}
								}
								break;
						}
					}
					dayIndex++;
				}
				volume.UpdateExclusions(IsWeekly, Dates, exclusionHours);
			}
		}

		public bool IsSelected
		{
			get { return _startDaySelectedIndex != null; }
		}
		private static DateTime LastWeekSunday()
		{
			DateTime date = DateTime.Today;
			return date.AddDays(-1*(7+(int)DateTime.Today.DayOfWeek));
		}
		//We need to have this indirecton this UI is a litle bit different about just visualizing dates
		//with a custom days flag at the top level we need to add the concept of picking a date
		public bool CanPickDate
		{
			get { return IsEnabled && IsCustomDates; }
		}
		public int NumberOfDays
		{
			get
			{
				if (_currentDaySchedules != null)
				{
					return _currentDaySchedules.Count;
				}
				return 0;
			}
		}
		public bool IsEnabled
		{
			get { return true; }
		}
		public DaySchedule GetDaySchedule(int index)
		{
			return _currentDaySchedules[index];
		}
		private void CopyCurrentToOriginalStatus()
		{
			_daySchedules.Clear();
			_daySchedules.AddRange(_currentDaySchedules);
		}

		public List<DaySchedule> StartSelection(int dayIndex, int timeSlotIndex)
		{
			_daySchedules.Clear();          				//backup the current datasource
			_daySchedules.AddRange(_currentDaySchedules.Select(day =>
			{
				var backup = new DaySchedule(day.Date);
				day.TimeSlots.CopyTo(backup.TimeSlots, 0);
				return backup;
			}));

			_startDaySelectedIndex = dayIndex;
			_startTimeSelectedIndex = timeSlotIndex;
			var status = _currentDaySchedules[dayIndex].GetStatus(timeSlotIndex);
			//switch the status of the cell. When the user begins to move across the grid
			//this value is used so the new cells have the same status as the initial cell
			_selectionStatus = status == DaySchedule.SLOT_INCLUDED ? DaySchedule.SLOT_EXCLUDED : DaySchedule.SLOT_INCLUDED;

			_currentDaySchedules[dayIndex].UpdateStatus(timeSlotIndex, _selectionStatus);
			return _currentDaySchedules;
		}

		public Range GetIndexRange(int startIndex, int endIndex)
		{
			if (startIndex <= endIndex)
			{
				return new Range(startIndex, endIndex);
			}
			return new Range(endIndex, startIndex);
		}

		public List<DaySchedule> UpdateSelection(int dayIndex, int timeSlotIndex)
		{
			if (_startDaySelectedIndex == null || _startTimeSelectedIndex == null)
			{
				return _currentDaySchedules;
			}
			var rangeDays = GetIndexRange(_startDaySelectedIndex.Value, dayIndex);
			var rangeTimeSlots = GetIndexRange(_startTimeSelectedIndex.Value, timeSlotIndex);
			for (int indexDay = rangeDays.Start; indexDay <= rangeDays.End; indexDay++)
			{
				for (int indexSlot = rangeTimeSlots.Start; indexSlot <= rangeTimeSlots.End; indexSlot++)
				{
					_currentDaySchedules[indexDay].UpdateStatus(indexSlot, _selectionStatus);
				}
			}
			return _currentDaySchedules;
		}

		public List<DaySchedule> EndSelection(int dayIndex, int timeSlotIndex)
		{
			var daySchedule = UpdateSelection(dayIndex, timeSlotIndex);
			_startDaySelectedIndex = null;
			_startTimeSelectedIndex = null;
			CopyCurrentToOriginalStatus();
			SaveStateToAPI();
			NotifyStatusChanged();
			return daySchedule;
		}

		public List<DaySchedule> CancelSelection()
		{		
			_startDaySelectedIndex = null;
			_startTimeSelectedIndex = null;
			_currentDaySchedules.Clear();
			_currentDaySchedules.AddRange(_daySchedules);
			return _daySchedules;
		}

		private void NotifyDatesChanged()
		{
			if (DatesChanged != null)
			{
				DatesChanged();
			}
		}

		private void NotifyStatusChanged()
		{
			if (StatusChanged != null)
			{
				StatusChanged();
			}
		}

		private void NotifyClockChanged()
		{
			if (ClockChanged != null)
			{
				ClockChanged();
			}
		}

		internal void ExcludeAll()
		{
			if (_currentDaySchedules == null || _currentDaySchedules.Count == 0)
			{
				return;
			}
			foreach (var daySchedule in _currentDaySchedules)
			{
				daySchedule.ExcludeAll();
			}
			CopyCurrentToOriginalStatus();

			SaveStateToAPI();
			NotifyStatusChanged();
		}

		internal void IncludeAll()
		{
			if (_currentDaySchedules == null || _currentDaySchedules.Count == 0)
			{
				return;
			}
			foreach (var daySchedule in _currentDaySchedules)
			{
				daySchedule.IncludeAll();
			}
			SaveStateToAPI();
			NotifyStatusChanged();
		}

		
	}
}
