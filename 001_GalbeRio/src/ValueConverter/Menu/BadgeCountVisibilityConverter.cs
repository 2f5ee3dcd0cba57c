/*
 * Shows a menu badge only when its count is non-zero; the bound value must be a boxed int, because
 * null or any other type throws on the cast.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace GalbeRio.ValueConverter.Menu {
	public class BadgeCountVisibilityConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			return (int)value != 0;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}	
}
