/*
 * Maps a selection flag to a header height: 50 when the value is a true bool, and 0 when it is
 * false, null or not a bool. ConvertBack throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace GalbeRio.ValueConverter.ManagerSchedule
{
	public class PublishShiftHeaderHeightValueConverter : IValueConverter
    {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
            var isSelected = value as Nullable<bool>;
            if (isSelected == null)
                return 0;
            
            return isSelected.Value ? 50 : 0;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
    }
}
