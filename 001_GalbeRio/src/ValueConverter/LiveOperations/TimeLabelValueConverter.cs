/*
 * Builds a start or end time label for a GPS tracking record, choosing which one from the binding
 * parameter, and appends the time in the device's own zone when a zone-aware time exists.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common;
using GalbeRio.Common.Models.LiveOperations;

namespace GalbeRio.ValueConverter.LiveOperations {
	public class TimeLabelValueConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			MobileGPSTrackingInfo _mobileGPSTrackingInfo = value as MobileGPSTrackingInfo;

			if (_mobileGPSTrackingInfo == null) {
				return false;
			}

			// The parameter must be an integer string naming a TimeLabelTypeEnum value; a null or
			// non-numeric parameter throws here.
			TimeLabelTypeEnum _timeLabelType = (TimeLabelTypeEnum) int.Parse(parameter.ToString());


			string prefix = string.Empty;
			string timeString = string.Empty;
			string tzTimeString = string.Empty;

			switch(_timeLabelType){
				case TimeLabelTypeEnum.StartTime:
					prefix = "Start :";
					timeString = _mobileGPSTrackingInfo.StartTime.ToString(Constants.DEFAULT_TIME_FORMAT);
					if (_mobileGPSTrackingInfo.StartTimeTZ.HasValue) {
						tzTimeString = _mobileGPSTrackingInfo.StartTimeTZ.Value.LocalDateTime.ToString (Constants.DEFAULT_TIME_FORMAT);
					}
					break;
				case TimeLabelTypeEnum.EndTime:
					prefix = "End :";
					// EndTime is nullable and is read through .Value, so the end label needs an
					// EndTime to be set.
					timeString = _mobileGPSTrackingInfo.EndTime.Value.ToString(Constants.DEFAULT_TIME_FORMAT);
					if (_mobileGPSTrackingInfo.EndTimeTZ.HasValue) {
						tzTimeString = _mobileGPSTrackingInfo.EndTimeTZ.Value.LocalDateTime.ToString (Constants.DEFAULT_TIME_FORMAT);
					}
					break;
			}

			var readableStartTime = string.Format ("{0} {1}", prefix, timeString);
			string readableTzStartTime = "";

			if (tzTimeString.Length != 0) {
				readableTzStartTime = string.Format ("(My time : {0})", tzTimeString);
			}

			// This gives, for example, "Start : <time> (My time : <local time>)"; without a zone
			// time the result ends in a space, and an unlisted label type gives only spaces.
			return string.Format ("{0} {1}", readableStartTime, readableTzStartTime);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}	
}
