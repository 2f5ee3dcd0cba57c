/*
 * Shows the timesheet list only when the bound value is a List<EmployeeTimesheetModel> with at
 * least one entry. Null, an empty list or any other collection type gives false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using GalbeRio.Common.Models;

namespace GalbeRio.ValueConverter.Timesheet
{
	public class EmployeeTimesheetVisiliibilityValueConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var timeSheetentries = value as List<EmployeeTimesheetModel>;
			if (timeSheetentries == null)
				return false;
			return timeSheetentries.Any() ? true : false;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
