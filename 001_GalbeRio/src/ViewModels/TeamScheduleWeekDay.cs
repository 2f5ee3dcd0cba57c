/*
 * Holds one day of a team schedule week and formats CompleteDate as the culture's short weekday
 * name and a two-digit day of month.
 */
using System;

namespace GalbeRio.ViewModels
{
	public class TeamScheduleWeekDay
    {
        public DateTime CompleteDate { get; set; }

        public bool IsActive { get; set; }

        public string Day
        {
            get
            {
                return CompleteDate.ToString("ddd");
            }
        }

        public string Date
        {
            get
            {
                return CompleteDate.ToString("dd");
            }
        }

    }
}
