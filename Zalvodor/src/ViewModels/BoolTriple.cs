namespace Zalvodor.ViewModels
{
    /// <summary>
    /// State of one half-hour slot of a day's exclusion schedule for the selected volumes, stored as a
    /// byte in DaySchedule.TimeSlots: excluded on none (DaySchedule.SLOT_INCLUDED), on all
    /// (SLOT_EXCLUDED) or on some of them (SLOT_MIXED).
    /// </summary>
    public enum BoolTriple : byte
    {
        FALSE = DaySchedule.SLOT_INCLUDED,
        TRUE = DaySchedule.SLOT_EXCLUDED,
        HALF = DaySchedule.SLOT_MIXED,
    }
}
