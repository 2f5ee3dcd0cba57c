/*
 * Shows the custom ID area only when the tracking record exists, carries CustomIDValues, and the
 * company configuration cached in CachedData has EnableCustomId turned on.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common.Models.LiveOperations;
using GalbeRio.Helpers;

namespace GalbeRio.ValueConverter.LiveOperations {
	public class CustomIDIsVisibleValueConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			MobileGPSTrackingInfo _mobileGPSTrackingInfo = value as MobileGPSTrackingInfo;

			if (_mobileGPSTrackingInfo == null) {
				return false;
			}

			if (_mobileGPSTrackingInfo.CustomIDValues == null) {
				return false;
			}

			// Checked last, so the cached configuration is read only for records that have custom
			// ID values.
			if(CachedData.Instance.CompanyConfig.EnableCustomId == false){
				return false;
			}

			return true;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}	
}
