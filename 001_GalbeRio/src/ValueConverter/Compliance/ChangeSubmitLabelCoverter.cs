/*
 * Turns an upload status string into a label: a null or non-string value reads "Failed to Upload",
 * any casing of "submit" becomes "submitted", and any other text passes through unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace GalbeRio.ValueConverter.Compliance {
	public class ChangeSubmitLabelCoverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			string _text = value as string;

			if (_text == null) {
				return "Failed to Upload";
			}

			if (_text.ToLower ().Equals ("submit")) {
				return "submitted";
			} else {
				return _text;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
