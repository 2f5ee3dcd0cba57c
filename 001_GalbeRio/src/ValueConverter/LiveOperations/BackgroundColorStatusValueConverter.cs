/*
 * Maps a GPS tracking record's status to a row background colour, using white for a null record,
 * for the Unknown status and for any status not listed.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common.Models.LiveOperations;

namespace GalbeRio.ValueConverter.LiveOperations {
	public class BackgroundColorStatusValueConverter : IValueConverter {
		/// <summary>
		/// Missed clock-in and missed welfare check both use red, and clocked-in shares its hex
		/// value with a welfare check that has no follow-ups.
		/// </summary>
		public static readonly Color AWAITING_CLOCKIN_BACKGROUND_COLOR = Color.FromHex("#c3c3c3");
		public static readonly Color MISSED_CLOCKIN_BACKGROUND_COLOR = Color.Red;
		public static readonly Color CLOCKEDIN_BACKGROUND_COLOR = Color.FromHex("#23d06c");
		public static readonly Color CLOCKEDOUT_BACKGROUND_COLOR = Color.FromHex("#697390");

		public static readonly Color MISSED_WELFARE_CHECK_BACKGROUND_COLOR = Color.Red;
		public static readonly Color CHECKING_WELFARE_WITH_FOLLOWUPS_BACKROUND_COLOR = Color.FromHex("#F0AD4E"); //color code for orange
		public static readonly Color CHECKING_WELFARE_BACKGROUND_COLOR = Color.FromHex("#23d06c");

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			// Any value that is not a MobileGPSTrackingInfo, including null, is treated as having
			// no record.
			MobileGPSTrackingInfo _mobileGPSTrackingInfo = value as MobileGPSTrackingInfo;

			if (_mobileGPSTrackingInfo == null) {
				return Color.White;
			}

			switch (_mobileGPSTrackingInfo.MobileGPSTrackingStatus) {
				case MobileGPSTrackingStatus.Unknown:
					return Color.White;
				case MobileGPSTrackingStatus.AwaitingClockIn:
					return AWAITING_CLOCKIN_BACKGROUND_COLOR;
				case MobileGPSTrackingStatus.MissedClockIn:
					return MISSED_CLOCKIN_BACKGROUND_COLOR;
				// On-site and off-site clock-ins and clock-outs share one colour each.
				case MobileGPSTrackingStatus.ClockedIn:
				case MobileGPSTrackingStatus.ClockedInOnSite:
					return CLOCKEDIN_BACKGROUND_COLOR;
				case MobileGPSTrackingStatus.ClockedOut:
				case MobileGPSTrackingStatus.ClockedOutOffSite:
					return CLOCKEDOUT_BACKGROUND_COLOR;
				case MobileGPSTrackingStatus.CheckingWelfare:
					// Zero follow-ups on the last welfare check response give the plain checking
					// colour; one or more follow-ups give the orange colour.
					if (_mobileGPSTrackingInfo?.LastWelfareCheckResponseFollowUps.Count == 0) {
						return CHECKING_WELFARE_BACKGROUND_COLOR;
					}

					return CHECKING_WELFARE_WITH_FOLLOWUPS_BACKROUND_COLOR;
				case MobileGPSTrackingStatus.MissedWelfareCheck:
					return MISSED_WELFARE_CHECK_BACKGROUND_COLOR;
			}
			// Reached only for enum values that no case above handles.
			return Color.White;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}	
}
