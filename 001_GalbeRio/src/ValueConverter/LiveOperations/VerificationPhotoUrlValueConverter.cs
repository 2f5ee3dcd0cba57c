/*
 * Turns a verification photo record into an image URL: signature and capture photos get the blob
 * endpoint in front of their stored path, and location captures become a Google Static Maps
 * request URL.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using Xamarin.Forms;
using GalbeRio.Client;
using GalbeRio.Common.Models.LiveOperations;
using GalbeRio.Helpers;

namespace GalbeRio.ValueConverter.LiveOperations {
	public class VerificationPhotoUrlValueConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			VerificationPhotoDetail _verificationPhotoDetail = value as VerificationPhotoDetail;

			if (_verificationPhotoDetail == null) {
				return string.Empty;
			}

			// Stays empty for any type not handled below, so an unknown type shows no image.
			string _result = "";

			switch (_verificationPhotoDetail.Type) {
				// Signatures and photos both store a blob path in PhotoUrl, so they share the
				// same prefixing.
				case VerificationPhotoDetailType.SignaturePhoto:
				case VerificationPhotoDetailType.CapturePhoto:
					_result = string.Format("{0}{1}", AppSettingsManager.Instance.AppSettings.BaseBlobEndpoint, _verificationPhotoDetail.PhotoUrl);
					break;
				// For location captures PhotoUrl holds the location, used both as map centre and as
				// the red marker position.
				case VerificationPhotoDetailType.CaptureLocationPhoto:
					string gpsParameter = string.Format("color:red|{0}", _verificationPhotoDetail.PhotoUrl);
					string resultContent;
					// FormUrlEncodedContent only builds the query string here: it joins the pairs
					// as name=value with & and URL-encodes each part, so the "|" and ":" in the
					// marker become %7C and %3A.
					using (FormUrlEncodedContent formDataContent = new FormUrlEncodedContent(new List<KeyValuePair<string, string>> {
						new KeyValuePair<string, string> ("key", AppSettingsManager.Instance.AppSettings.GoogleMapAPIKey),
						new KeyValuePair<string, string> ("center", _verificationPhotoDetail.PhotoUrl),
						new KeyValuePair<string, string> ("zoom", "15"),
						new KeyValuePair<string, string> ("size", "500x300"),
						new KeyValuePair<string, string> ("markers", gpsParameter),
						new KeyValuePair<string, string> ("maptype", "roadmap"),
					})) {
						// .Result blocks until the string is read, but the content is already in
						// memory.
						resultContent = formDataContent.ReadAsStringAsync ().Result;
					}
					// A PhotoUrl of "1.5,2.5" gives center=1.5%2C2.5 at zoom 15 on a 500x300
					// roadmap, with a red marker at the same point.
					_result = string.Format("https://maps.googleapis.com/maps/api/staticmap?{0}", resultContent);
					break;
			} 
			return _result;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}	
}
