/*
 * Decides whether a shift entry stays selectable. It returns true when the value is not a bool,
 * when the current user is a super admin, or when the bound flag is false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Helpers;

namespace GalbeRio.ValueConverter.ManagerSchedule
{
	public class BlockedSelectionShiftValueConverter : IValueConverter
    {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
            var isContextTouchable = value as Nullable<bool>;
            if (isContextTouchable == null) 
                return true;

            // Net result: false only for a user who is not a super admin and whose bound flag is
            // true.
            if (UserDefaultsManager.IsSuperAdmin)
                return true;
            else if (!UserDefaultsManager.IsSuperAdmin && !isContextTouchable.Value)
                return true;
            else
                return false;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
    }
}
