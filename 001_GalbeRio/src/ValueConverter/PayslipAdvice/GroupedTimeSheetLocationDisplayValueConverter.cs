/*
 * Gives the location name shown for a grouped timesheet, taken from its first payslip timesheet,
 * or an empty string when there is no group or its list has no entry.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.Payslip;

namespace GalbeRio.ValueConverter.PayslipAdvice {
	public class GroupedTimeSheetLocationDisplayValueConverter :IValueConverter {
		object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			GroupedTimesheet _groupedTimesheet = value as GroupedTimesheet;
			if(_groupedTimesheet == null){
				return string.Empty;
			}

			// PayslipTimeSheets itself must be non-null, because only an empty sequence is
			// handled.
			PayslipTimeSheet _payslipTimeSheet = _groupedTimesheet.PayslipTimeSheets.FirstOrDefault ();
			if (_payslipTimeSheet == null) {
				return string.Empty;
			}

			return _payslipTimeSheet.LocationName;
		}

		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
