/*
 * Picks the text colour for a shift detail by the same rule as the selection check. It is black
 * when the value is not a bool, for a super admin, or when the bound flag is false, and gray
 * otherwise.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Helpers;

namespace GalbeRio.ValueConverter.ManagerSchedule
{
	public class ShiftDetailColorValueConverter : IValueConverter
    {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
            var isContextTouchable = value as Nullable<bool>;
            if (isContextTouchable == null)
                return Color.Black;

            if (UserDefaultsManager.IsSuperAdmin)
                return Color.Black;
            else if (!UserDefaultsManager.IsSuperAdmin && !isContextTouchable.Value)
                return Color.Black;
            else
                return Color.Gray;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
    }
}
