using System;

namespace Zalvodor.UserControls
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The date in the user's short date pattern, the form the schedule's day labels use.
        /// </summary>
        public static string ToStandardDateFormat(this DateTime date)
        {
            return date.ToString("d");
        }
    }
}
