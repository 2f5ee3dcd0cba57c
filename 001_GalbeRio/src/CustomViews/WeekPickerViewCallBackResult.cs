/*
 * Value holder for a week picker's result: the chosen date plus the start and end of its week.
 */
using System;
namespace GalbeRio.CustomViews
{
    public class WeekPickerViewCallBackResult
    {
        public DateTime StartWeekDateTime { get; set; }
        public DateTime EndWeekDateTime { get; set; }
        public DateTime SelectedDateTime { get; set; }

        /// <summary>
        /// The argument order is selected, start, end, which differs from the order the properties
        /// are declared in.
        /// </summary>
        public WeekPickerViewCallBackResult(DateTime selectedDateTime, DateTime startWeekDateTime, DateTime endWeekDateTime)
        {
            SelectedDateTime = selectedDateTime;
            StartWeekDateTime = startWeekDateTime;
            EndWeekDateTime = endWeekDateTime;
        }
    }
}
