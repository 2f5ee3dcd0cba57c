/*
 * Looks up a timesheet entry type id in CachedData.Instance.TimesheetEntryTypes. It shows the
 * matching DisplayDescription, passed through SplitCamelCase, in parentheses.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using GalbeRio.Helpers;
using GalbeRio.Common.Helpers;

namespace GalbeRio.ValueConverter.Timesheet
{
	public class TimesheetEntryTypeConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// System.Convert.ToInt32 turns null into 0 and throws for text that is not a number.
			int convertedID = System.Convert.ToInt32(value);
			string description =  CachedData.Instance.TimesheetEntryTypes.Where(tset => tset.Id == convertedID)
															.Select(tset=> tset.DisplayDescription).FirstOrDefault();
			return $"({description.SplitCamelCase()})";
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
