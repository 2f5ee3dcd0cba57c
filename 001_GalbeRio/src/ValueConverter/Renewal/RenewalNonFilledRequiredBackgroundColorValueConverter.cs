/*
 * Highlights an employee renewal with missing required fields. It returns
 * InCompleteBackgroundColor when HasRequiredFieldsWarning is set, and white otherwise or when the
 * value is not an EmployeeRenewal.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common.Models.Renewal;
using GalbeRio.UtilityClass;

namespace GalbeRio.ValueConverter.Renewal
{
	public class RenewalNonFilledRequiredBackgroundColorValueConverter : IValueConverter
    {
		/// <summary>
		/// Created once per converter instance and reused by every Convert call.
		/// </summary>
		private ColorResourceDictionary colorResourceDictionary = new ColorResourceDictionary();
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var model = value as EmployeeRenewal;
			if (model == null)
				return Color.White;

            if (model.HasRequiredFieldsWarning)
                return (Color)colorResourceDictionary["InCompleteBackgroundColor"];
            else
                return Color.White;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
