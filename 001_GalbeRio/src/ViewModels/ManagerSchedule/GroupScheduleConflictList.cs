/*
 * Holds schedule conflicts under a title, both as the list itself and through a separate
 * ScheduleConflicts property.
 */
using System.Collections.Generic;
using GalbeRio.Common.Models;

namespace GalbeRio.ViewModels.ManagerSchedule
{
    public class GroupScheduleConflictList : List<ScheduleConflict>
    {
        public string Title { get; set; }
        public List<ScheduleConflict> ScheduleConflicts { get; set; }
    }
}
