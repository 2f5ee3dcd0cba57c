/*
 * Builds the date line under a policy document. It shows DateAcknowledged, formatted with
 * Constants.DEFAULT_DAY_MONTH_YEAR_FORMAT and labelled as signed or acknowledged, or else an empty
 * string.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common;
using GalbeRio.Common.Models.PolicyDocument;

namespace GalbeRio.ValueConverter.PolicyDocument
{
	public class PolicyDocumentStatusTypeConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null) return string.Empty;

            var model = value as EmployeePolicyDocument;
			if (model == null)
				return string.Empty;
			else if (model.IsDoneStatus && model.RequiresSignature && model.EmployeeAcknowledgedDocument.SignatureAzureFileName != null)
				return $"Date Signed : {model.EmployeeAcknowledgedDocument.DateAcknowledged.ToString(Constants.DEFAULT_DAY_MONTH_YEAR_FORMAT)}";
			else if (model.IsDoneStatus && !model.RequiresSignature)
				return $"Date Acknowledged : {model.EmployeeAcknowledgedDocument.DateAcknowledged.ToString(Constants.DEFAULT_DAY_MONTH_YEAR_FORMAT)}";
			else
				return string.Empty;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
