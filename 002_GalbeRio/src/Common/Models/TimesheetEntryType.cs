/*
 * Timesheet entry type that turns its Description code into display text and a Work or Leave
 * category.
 */
namespace GalbeRio.Common.Models
{
    public class TimesheetEntryType : BaseSelectionModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Only "NoShow" and "LeaveUnpaid" are reworded; every other Description passes through
        /// unchanged, including null.
        /// </summary>
        public string DisplayDescription => Description == "NoShow" ? "No Show" : Description == "LeaveUnpaid" ? "Leave (unpaid)" : Description;
        /// <summary>
        /// Matches both raw codes and display forms, so "NoShow" and "No Show" both give Leave;
        /// "Sick" gives Leave, while an unlisted value such as "Overtime", or null, gives Work.
        /// </summary>
        public TimeSheetEntryTypeCategory Category
        {
            get
            {
                switch (Description)
                {
                    case "Work":
                    case "TimeOffInLieuEarned":
                    case "TimeOffInLieuTaken":
                        return TimeSheetEntryTypeCategory.Work;
                    case "Sick":
                    case "Leave":
                    case "No Show":
                    case "NoShow":
                    case "HolidayRate":
                    case "Leave (unpaid)":
                    case "LeaveUnpaid":
                        return TimeSheetEntryTypeCategory.Leave;
                    default:
                        return TimeSheetEntryTypeCategory.Work;
                }
            }
        }

        public override string SelectionListDisplayText => DisplayDescription;
    }
}
