/*
 * Merges the attachments added on the device with those already saved on the employee's bank and
 * tax record into one list, with the local attachments first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common.Models;
using GalbeRio.Views.Common.MyProfile.ViewModel;

namespace GalbeRio.ValueConverter.MyProfile {
	public class BankTaxAttachmentsValueConverter :IValueConverter {
		object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			LocalRemoteAttachments _localRemoteAttachments = value as LocalRemoteAttachments;

			List<BaseAttachment> _allAttachments = new List<BaseAttachment>();

			if(_localRemoteAttachments == null){
				return _allAttachments;
			}

			//add local attachment
			foreach (MultipartRequestFile multipartRequestFile in _localRemoteAttachments.AddedAttachments) {
				_allAttachments.Add (multipartRequestFile);
			}

			//add remote attachment
			if (_localRemoteAttachments.Employee == null) {
				return _allAttachments;
			}

			if (_localRemoteAttachments.Employee.BankTaxInformation == null) {
				return _allAttachments;
			}

			if (_localRemoteAttachments.Employee.BankTaxInformation.Attachments == null) {
				return _allAttachments;
			}

			_allAttachments.AddRange (_localRemoteAttachments.Employee.BankTaxInformation.Attachments);
			return _allAttachments;
		}

		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
