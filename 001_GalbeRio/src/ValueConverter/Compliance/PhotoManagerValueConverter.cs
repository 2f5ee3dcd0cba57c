/*
 * Picks the image source for a compliance attachment cell: the add icon for non-string input, a
 * generic file icon for non-images, and for image paths either the blob endpoint plus the path or
 * the path alone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Client;
using GalbeRio.Common;
using GalbeRio.Helpers;

namespace GalbeRio.ValueConverter.Compliance {
	public class PhotoManagerValueConverter : IValueConverter {
		/// <summary>
		/// Read once, when the type is first used, so later changes to the app settings do not
		/// reach this value.
		/// </summary>
		private static string BASE_URL = AppSettingsManager.Instance.AppSettings.BaseBlobEndpoint;

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			if (value == null) {
				return value;
			}

			string value_string = value as string;
			if (value_string == null){
				return Constants.ADD_ICON;
			}

			if (value_string.Equals (Constants.ADD_ICON)) {
				return value_string;
			}


			// Decides whether the path needs the blob endpoint prefix; the image check runs first,
			// so a non-image is never prefixed.
			bool _containsUrlFormat = FileHelper.CheckUrlFormat (value_string, "fileattachments");

			if (!IsImage (value_string)) {
				return Constants.ADD_FILE;
			}

			if (_containsUrlFormat) {
				return BASE_URL + value_string;
			}
				
			if (!_containsUrlFormat) {
				return value_string;
			}
				
			return value;
		}

		private bool IsImage(string value){
			List<string> extensions = new List<string>();
			extensions.Add (".jpg");
			extensions.Add (".jpeg");
			extensions.Add (".bmp");
			extensions.Add (".gif");
			extensions.Add (".png");

			if (value.Length == 0) {
				return false;
			}

			int lastDotIndex = value.LastIndexOf ('.');
			// A path with no dot, or with its only dot at index 0 as in ".png", is not an image;
			// the match is case-sensitive, so "a.JPG" also gets the file icon.
			if (lastDotIndex <= 0) {
				return false;
			}
			string ext = value.Substring (lastDotIndex, value.Length - lastDotIndex);

			foreach (string item in extensions) {
				if (item.Equals (ext)) {
					return true;
				}
			}

			return false;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
