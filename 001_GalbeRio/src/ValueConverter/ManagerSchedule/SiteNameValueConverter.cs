/*
 * Shows the bound PositionModel's Name as the site label, falling back to "Select Site" for null
 * or any other type. ConvertBack throws, so the binding is one-way.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common.Models;

namespace GalbeRio.ValueConverter.ManagerSchedule
{
	public class SiteNameValueConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var position = value as PositionModel;
			if (position == null)
				return "Select Site";
			else
				return position.Name;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
