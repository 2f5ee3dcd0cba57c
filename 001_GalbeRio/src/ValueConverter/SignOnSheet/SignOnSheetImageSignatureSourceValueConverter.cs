/*
 * Prefixes a sign-on sheet signature path with the blob endpoint, and returns an empty string for
 * an empty path.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Client;

namespace GalbeRio.ValueConverter.SignOnSheet {
	public class SignOnSheetImageSignatureSourceValueConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			try {
				string _imageSignature = value as string;

				if (_imageSignature.Length == 0) {
					return string.Empty;
				}

				return string.Format ("{0}{1}", AppSettingsManager.Instance.AppSettings.BaseBlobEndpoint, _imageSignature);
			}
			catch (Exception) {
				return "";
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}	
}
