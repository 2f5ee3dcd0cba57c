/*
 * Shows the clock-out verification section only when the tracking record exists, has a TimeOut,
 * and has an OutEnteredById; a null or non-record value, or either field being null, hides it.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common.Models.LiveOperations;

namespace GalbeRio.ValueConverter.LiveOperations {
	public class ClockOutVerificationIsVisibleValueConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			MobileGPSTrackingInfo _mobileGPSTrackingInfo = value as MobileGPSTrackingInfo;

			if (_mobileGPSTrackingInfo == null) {
				return false;
			}
			if (_mobileGPSTrackingInfo.TimeOut == null) {
				return false;
			}

			if(_mobileGPSTrackingInfo.OutEnteredById == null){
				return false;
			}
			return true;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}	
}
