/*
 * Picks the photo for the main display: the first entry of a List<VerificationPhotoDetail>, or
 * null when the value is not such a list or the list is empty. ConvertBack throws, so the binding
 * is one-way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using GalbeRio.Common.Models.LiveOperations;

namespace GalbeRio.ValueConverter.LiveOperations
{
	public class VerificationPhotosMainDisplayValueConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var model = value as List<VerificationPhotoDetail>;
			if (model == null)
				return null;

			if (model.Count == 0)
				return null;

			return model.FirstOrDefault();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
