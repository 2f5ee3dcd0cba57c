/*
 * Picks a background colour from the ProcessStatusLabel of either an EmployeeRenewal or a
 * SecurityLicense. It uses named colours from ColorResourceDictionary, with white as the default.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.Renewal;
using GalbeRio.UtilityClass;

namespace GalbeRio.ValueConverter.Renewal
{
    public class ComplianceRenewalStatusColorValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A new dictionary is built on every call, before the null check.
            ColorResourceDictionary colorResourceDictionary = new ColorResourceDictionary();

            if (value == null)
                return Color.White;

            EmployeeRenewal employeeRenewal = value as EmployeeRenewal;
            // Only one of the two casts can succeed per call. The label is read from the renewal
            // when present, otherwise from the license.
            SecurityLicense securityLicense = value as SecurityLicense;

            // Matching is exact and case-sensitive. Rejected, Expired, Expiring soon, Requested
            // and Follow up all use InCompleteBackgroundColor, while "expired" in lower case falls
            // through to white.
            if (((employeeRenewal != null) ? employeeRenewal.ProcessStatusLabel : securityLicense.ProcessStatusLabel) == "Rejected" || ((employeeRenewal != null) ? employeeRenewal.ProcessStatusLabel : securityLicense.ProcessStatusLabel) == "Expired" || ((employeeRenewal != null) ? employeeRenewal.ProcessStatusLabel : securityLicense.ProcessStatusLabel) == "Expiring soon" || ((employeeRenewal != null) ? employeeRenewal.ProcessStatusLabel : securityLicense.ProcessStatusLabel) == "Requested" || ((employeeRenewal != null) ? employeeRenewal.ProcessStatusLabel : securityLicense.ProcessStatusLabel) == "Follow up")
            {
                return (Color)colorResourceDictionary["InCompleteBackgroundColor"];
            }
            else if (((employeeRenewal != null) ? employeeRenewal.ProcessStatusLabel : securityLicense.ProcessStatusLabel) == "Submitted")
            {
                return (Color)colorResourceDictionary["SubmittedBackgroundColor"];
            }
            else
            {
                return Color.White;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
