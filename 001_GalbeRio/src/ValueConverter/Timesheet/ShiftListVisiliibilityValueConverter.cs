/*
 * Returns true only for a List<EmployeeShiftModel> holding at least one shift. The shift list
 * stays hidden for null, empty or differently typed values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using GalbeRio.Common.Models;

namespace GalbeRio.ValueConverter.Timesheet
{
	public class ShiftListVisiliibilityValueConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var listOfShifts = value as List<EmployeeShiftModel>;
			if (listOfShifts == null)
				return false;
			return listOfShifts.Any() ? true : false;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
