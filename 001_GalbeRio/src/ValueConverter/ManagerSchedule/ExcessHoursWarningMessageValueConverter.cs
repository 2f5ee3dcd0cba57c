/*
 * Builds the hours warning text for a PublishByPersonDetailsModel, or an empty string for any
 * other value.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common.Models;

namespace GalbeRio.ValueConverter.ManagerSchedule
{
	public class ExcessHoursWarningMessageValueConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var employeeModel = value as PublishByPersonDetailsModel;
			if (employeeModel == null)
				return string.Empty;

			// When HasExceededWeekHrsBasedOnExistingShifts is false the text reports ExcessHours,
			// e.g. "Excess Hours : 4". When it is true the text reports MaxHours instead, with a
			// trailing space.
			if (!employeeModel.HasExceededWeekHrsBasedOnExistingShifts)
				return $"Excess Hours : {employeeModel.ExcessHours}";

			return $"Exceeds total Maximum hour : {employeeModel.MaxHours} ";
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
