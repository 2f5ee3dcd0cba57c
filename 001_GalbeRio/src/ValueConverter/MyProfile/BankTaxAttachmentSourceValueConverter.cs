/*
 * Chooses the image source for a bank and tax attachment tile: remote images point at the blob
 * endpoint's bank-tax folder, local images at their full file path, and any non-image shows
 * "icon_file.png".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Client;
using GalbeRio.Common.Models;

namespace GalbeRio.ValueConverter.MyProfile {
	public class BankTaxAttachmentSourceValueConverter : IValueConverter {
		/// <summary>
		/// Implemented explicitly, so these methods can be reached only through the IValueConverter
		/// interface, which is how bindings call them.
		/// </summary>
		object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			BaseAttachment _baseAttachment = value as BaseAttachment;

			if (_baseAttachment == null) {
				return string.Empty;
			}

			//remote attachment
			if (_baseAttachment.AttachmentFileType == CommonAttachmentFileType.Remote) {
				// A remote attachment is expected to be an Attachment; the as-cast gives null for
				// any other type.
				Attachment _attachment = _baseAttachment as Attachment;
				if (IsImage (_attachment.AzureFileName)) {
					return string.Format ("{0}{1}{2}", AppSettingsManager.Instance.AppSettings.BaseBlobEndpoint, Common.Constants.BLOB_BANKTAX_ATTACHMENT_FOLDER, _attachment.AzureFileName);
				} else {
					return "icon_file.png";
				}
			}

			//local attachment
			if (_baseAttachment.AttachmentFileType == CommonAttachmentFileType.Local) {
				// A local attachment is expected to be a MultipartRequestFile; its FileName is
				// checked, but its CompleteFilePath is returned.
				MultipartRequestFile _multipartRequestFile = _baseAttachment as MultipartRequestFile;
				if (IsImage (_multipartRequestFile.FileName)) {
					return _multipartRequestFile.CompleteFilePath;
				} else {
					return "icon_file.png";
				}
			}
			// Reached when the file type is neither Remote nor Local.
			return string.Empty;
		}

		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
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
			// A leading dot still counts, so ".png" is treated as an image; the match is
			// case-sensitive, so "scan.PNG" is not.
			if (lastDotIndex < 0) {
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
	}
}
