using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common.Models.LiveOperations;
using GalbeRio.Extensions;

namespace GalbeRio.ValueConverter.LiveOperations {
	/// <summary>
	/// Maps a tracking status to a row background colour; null records and unknown statuses fall
	/// back to white.
	/// </summary>
	public class BackgroundColorStatusValueConverter : IValueConverter {
		public static readonly Color AWAITING_CLOCKIN_BACKGROUND_COLOR = Color.FromHex("#c3c3c3");
		public static readonly Color MISSED_CLOCKIN_BACKGROUND_COLOR = Color.Red;
		public static readonly Color CLOCKEDIN_BACKGROUND_COLOR = Color.FromHex("#23d06c");
		public static readonly Color CLOCKEDOUT_BACKGROUND_COLOR = Color.FromHex("#697390");

		public static readonly Color MISSED_WELFARE_CHECK_BACKGROUND_COLOR = Color.Red;
		public static readonly Color CHECKING_WELFARE_WITH_FOLLOWUPS_BACKROUND_COLOR = Color.FromHex("#F0AD4E"); //color code for orange
		public static readonly Color CHECKING_WELFARE_BACKGROUND_COLOR = Color.FromHex("#23d06c");

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			MobileGPSTrackingInfo _mobileGPSTrackingInfo = value as MobileGPSTrackingInfo;

			if (_mobileGPSTrackingInfo == null) {
				return Color.White;
			}

			switch (_mobileGPSTrackingInfo.MobileGPSTrackingStatus) {
				case MobileGPSTrackingStatus.NONE:
					return Color.White;
				case MobileGPSTrackingStatus.AWAITING_CLOCKIN:
					return AWAITING_CLOCKIN_BACKGROUND_COLOR;
				case MobileGPSTrackingStatus.MISSED_CLOCKIN:
					return MISSED_CLOCKIN_BACKGROUND_COLOR;
				// Late clock-ins and clock-outs share the colour of their on-time status.
				case MobileGPSTrackingStatus.CLOCKED_IN:
				case MobileGPSTrackingStatus.LATE_CLOCKIN:
					return CLOCKEDIN_BACKGROUND_COLOR;
				case MobileGPSTrackingStatus.CLOCKED_OUT:
				case MobileGPSTrackingStatus.LATE_CLOCKOUT:
					return CLOCKEDOUT_BACKGROUND_COLOR;
				case MobileGPSTrackingStatus.CHECKING_WELFARE:
					// Green when the last welfare response had no follow-ups, orange otherwise;
					// the list itself must not be null, or the null Count compares unequal and
					// falls to orange.
					if (_mobileGPSTrackingInfo?.LastWelfareCheckResponseFollowUps.Count == 0) {
						return CHECKING_WELFARE_BACKGROUND_COLOR;
					}

					return CHECKING_WELFARE_WITH_FOLLOWUPS_BACKROUND_COLOR;
				case MobileGPSTrackingStatus.MISSED_WELFARE:
					return MISSED_WELFARE_CHECK_BACKGROUND_COLOR;
			}
			return Color.White;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}	
}
