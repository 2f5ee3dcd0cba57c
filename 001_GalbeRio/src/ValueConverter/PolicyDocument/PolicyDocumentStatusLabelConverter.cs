/*
 * Maps an employee policy document to its status label. The checks run in order, so View Only wins
 * over every other state.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common.Models.PolicyDocument;

namespace GalbeRio.ValueConverter.PolicyDocument
{
	public class PolicyDocumentStatusLabelConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null) return string.Empty;

            var model = value as EmployeePolicyDocument;
			if (model.IsViewOnly)
				return "View Only";
			else if (model.IsDoneStatus && model.RequiresSignature && model.EmployeeAcknowledgedDocument.SignatureAzureFileName != null)
				return "Signed";
			else if ((!model.IsDoneStatus && model.RequiresSignature) || (model.IsDoneStatus && model.RequiresSignature && model.EmployeeAcknowledgedDocument.SignatureAzureFileName == null))
				return $"Unsigned";
			else if (model.IsDoneStatus && !model.RequiresSignature)
				return $"Acknowledged";
			else if (!model.IsDoneStatus && !model.RequiresSignature)
				return $"Unread";
			else return string.Empty;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
