/*
 * Turns a renewal attachment into an image source. It returns the blob URL for a remote image, the
 * local path for a local image, "icon_file" for PDFs, and an empty string otherwise.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Client;
using GalbeRio.Common.Models.ComplianceRenewal;
using GalbeRio.Helpers;

namespace GalbeRio.ValueConverter.Renewal
{
	public class LicenseRenewalAttachmentValueConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
            var model = value as ComplianceRenewalAttachment;
			if (model == null)
				return string.Empty;

			// The local path is used when IsLocalFile is set and the remote URL otherwise. A
			// missing file object gives an empty string, which then goes through the type switch.
			var attachment = model.IsLocalFile ?
				model.LocalFile == null ? string.Empty : model.LocalFile.CompleteFilePath 
				: model.RemoteAttachment == null ? string.Empty : model.RemoteAttachment.FileAttachmentURL;

			switch (FileHelper.GetFileType(attachment, "fileattachments"))
			{
				case FilePreviewerFileType.RemoteImage:
					// The stored URL is joined straight onto BaseBlobEndpoint with no separator
					// added.
					return AppSettingsManager.Instance.AppSettings.BaseBlobEndpoint + attachment;
				case FilePreviewerFileType.RemotePDF:
					return "icon_file";
				case FilePreviewerFileType.LocalImage:
					return attachment;
				case FilePreviewerFileType.LocalPDFiOS:
				case FilePreviewerFileType.LocalPDFAndroid:
					return "icon_file";
				default:
					return "";
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
