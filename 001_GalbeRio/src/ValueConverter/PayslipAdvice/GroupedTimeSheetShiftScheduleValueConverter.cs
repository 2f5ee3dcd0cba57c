/*
 * Formats a grouped timesheet's shift line as the start date, the start and end times in brackets,
 * and the break in minutes when one is recorded.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common.Models.Payslip;

namespace GalbeRio.ValueConverter.PayslipAdvice {
	public class GroupedTimeSheetShiftScheduleValueConverter :IValueConverter {
		object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			GroupedTimesheet _groupedTimesheet = value as GroupedTimesheet;

			if (_groupedTimesheet == null) {
				return string.Empty;
			}
				
			// With 30 break minutes the line reads "<date> (<start> - <end>) - 30 mins"; with no
			// break value the trailing part is empty, but the space before it remains.
			string break_time = string.Format("- {0} mins", _groupedTimesheet.TEBreakMinutes);

			if (_groupedTimesheet.TEBreakMinutes == null) {
				break_time = string.Empty;
			}



			return string.Format("{0} ({1} - {2}) {3}", _groupedTimesheet.StartDate, _groupedTimesheet.StartTime, _groupedTimesheet.EndTime, break_time);
		
		}

		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
