/*
 * Chooses the status colour for an employee policy document. It is red for a done document that
 * needs a signature but has no signature file name, black for other done or view-only documents,
 * and red for the rest.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common.Models.PolicyDocument;

namespace GalbeRio.ValueConverter.PolicyDocument
{
	public class PolicyDocumentStatusColorConverter : IValueConverter
    {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null) return false;

            var model = value as EmployeePolicyDocument;
			if (model.IsDoneStatus && model.RequiresSignature && model.EmployeeAcknowledgedDocument.SignatureAzureFileName == null)
			{
				return Color.Red;
			}
            else if ((model.IsDoneStatus && model.EmployeeAcknowledgedDocument.SignatureAzureFileName != null && model.RequiresSignature) || model.IsDoneStatus || model.IsViewOnly)
            {
				return Color.Black;
			}
            else
            {
				return Color.Red;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
			throw new NotImplementedException();
		}
    }
}
