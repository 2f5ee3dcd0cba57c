/*
 * Formats the chosen staff entry for display. It gives a placeholder when nothing usable is chosen
 * and the DisplayName for a subcontractor. Otherwise it shows the employee's FullName with
 * conflict, subcontractor and week-hour markers.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common.Models;

namespace GalbeRio.ValueConverter.ManagerSchedule
{
	public class SelectesStaffDisplayValueConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var employee = value as ShiftEmployeeOrSubcontractor;
			if (employee == null)
				return "--- Select Staff ---";
			if (employee.Type == ShiftEmployeeOrSubcontractorType.Subcontractor)
				return employee.DisplayName;
			if (employee.Employee == null)
				return "--- Select Staff ---";

			// A leading "* " flags an availability or schedule conflict.
			var weekHourDisplay = employee.Employee.HasAvailConflict || employee.Employee.HasScheduleConflict ? "* " : "";
			// Week hours that are null or 0 are left out. Other values use the 0.## format, so
			// 37.5 shows "(37.5)", 38 shows "(38)" and 7.456 shows "(7.46)".
			var weekHourText = employee.Employee.WeekHours != null && employee.Employee.WeekHours != 0 ? $"({employee.Employee.WeekHours.Value:0.##})" : string.Empty;
			var subconText = employee.Employee.Subcontractor == null ? "" : "(" + employee.Employee.Subcontractor?.SubcontractorAbbreviation + ")";
			// Pieces are joined with single spaces whether or not they are empty, so an employee
			// with no subcontractor and no hours ends with two trailing spaces.
			return weekHourDisplay + employee.Employee.FullName + " " + subconText + " " + weekHourText;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
