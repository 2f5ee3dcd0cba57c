/*
 * Wraps either an employee or a subcontractor as one selectable assignee, tagged by Type. Each
 * constructor fills Id and DisplayName from its source and keeps that source in the matching
 * property, leaving the other one null; the display text then depends on which one was set.
 */
using System;
using GalbeRio.Client.Adapters;

namespace GalbeRio.Common.Models
{
    public class ShiftEmployeeOrSubcontractor : BaseSelectionModel
    {
        public int Id { get; set; }
        public ShiftEmployeeOrSubcontractorType Type { get; set; }
        public string DisplayName { get; set; }
        public bool IsPreferred { get; set; }
        public bool IsBlacklisted { get; set; }
        public bool IsCompliant { get; set; }
        public bool IsSecurityLicenseCompliant { get; set; }
        public bool IsRenewalCompliant { get; set; }
        public bool IsAutoPublishEnabled { get; set; }
        public Subcontractor Subcontractor { get; set; }
        public ScheduleEmployeeInfo Employee { get; set; }
        public bool IsFirstIndex { get; set; }

        public override string SelectionListDisplayText
        {
            get
            {
                // Returns empty only when both objects are present and both ids are 0; if either
                // is null, the null-conditional comparison is false and the later branches run.
                if (Employee?.EmployeeId == 0
                    && this.Subcontractor?.SubcontractorID == 0 )
                    return string.Empty;

                // Subcontractor entries show their name unchanged.
                if (Type != ShiftEmployeeOrSubcontractorType.Employee)
                    return DisplayName;

				// Employees get "* " for an availability or schedule conflict and their
				// abbreviation in brackets, e.g. a conflicting "A B" with abbreviation XY gives "*
				// A B (XY)", and without an abbreviation the text ends in a space.
				var asteriskSymbol = (Employee.HasAvailConflict || Employee.HasScheduleConflict) ? "* " : string.Empty;
				var subcontractorAbbreviation = string.IsNullOrEmpty(Employee.SubcontractorAbbreviation) ? string.Empty : $"({Employee.SubcontractorAbbreviation})";
				return $"{asteriskSymbol}{DisplayName} {subcontractorAbbreviation}";
            }
        }

        public ShiftEmployeeOrSubcontractor() { }

        /// <summary>
        /// Id and DisplayName come from the subcontractor's id and name.
        /// </summary>
        public ShiftEmployeeOrSubcontractor(Subcontractor subcontractor)
        {
            Id = subcontractor.SubcontractorID;
            Type = ShiftEmployeeOrSubcontractorType.Subcontractor;
            DisplayName = subcontractor.SubcontractorName;
            this.Subcontractor = subcontractor;
        }

        public ShiftEmployeeOrSubcontractor(EmployeeModel employee, int? subcontractorId)
        {
            Id = employee.EmployeeID;
            Type = ShiftEmployeeOrSubcontractorType.Employee;
            DisplayName = employee.FullName;
            // The employee side is rebuilt as a ScheduleEmployeeInfo by EmployeeAdapter.Map from
            // the id, the names and the given subcontractorId.
            Employee = EmployeeAdapter.Map(employee.EmployeeID, employee.FirstName, employee.LastName, subcontractorId);
        }


    }
}
