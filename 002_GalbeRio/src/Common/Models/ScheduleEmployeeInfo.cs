/*
 * Describes a candidate employee for a shift as a selectable list item, with priority, week hours,
 * conflict flags, preferred or blacklisted status and subcontractor details.
 */
using System;
using GalbeRio.Common.Helpers;
using GalbeRio.Helpers;

namespace GalbeRio.Common.Models
{
    public class ScheduleEmployeeInfo : BaseSelectionModel
    {
        public int CompanyId { get; set; }
        public int EmployeeId { get; set; }
        public int PersonId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int Priority { get; set; }
        public string ConflictMessage { get; set; }
        public decimal? WeekHours { get; set; }
        public bool HasAvailConflict { get; set; }
        public bool HasScheduleConflict { get; set; }
        public Subcontractor Subcontractor { get; set; }
        /// <summary>
        /// Null names format as empty, e.g. only LastName "B" gives " B".
        /// </summary>
        public string FullName => string.Format("{0} {1}", FirstName, LastName);
        public bool IsPreferred { get; set; }
        public bool IsBlackListed { get; set; }
        public string SubcontractorAbbreviation { get; set; }
        public int Index { get; set; }
        public int? SubcontractorId { get; set; }
        public bool IsFirstIndex => Index == 0; 
        public override string SelectionListDisplayText
        {
            get
            {
                // EmployeeId 0 marks the empty choice, which shows as "None".
                if (EmployeeId == 0)
                    return "None";

				// A leading "* " flags either kind of conflict. The abbreviation comes from
				// Subcontractor, not from the SubcontractorAbbreviation property, so a conflict
				// with names A and B and abbreviation XY gives "* A B (XY)", and without a
				// subcontractor the text ends in a space.
				var asteriskSymbol = (HasAvailConflict || HasScheduleConflict) ? "* " : "";
				var subcontractorAbbreviation = Subcontractor == null ? "" : $"({Subcontractor?.SubcontractorAbbreviation})";
				return $"{asteriskSymbol}{FullName} {subcontractorAbbreviation}";
            }
        }
    }
}
