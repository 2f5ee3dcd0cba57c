/*
 * Gives the section header for a staff picker list. Only an entry marked IsFirstIndex gets a
 * title; every other entry gets an empty string, so one header shows per section.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;

namespace GalbeRio.ValueConverter.ManagerSchedule
{
	public class StaffSelectionSectionTitleValueConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var model = value as ShiftEmployeeOrSubcontractor;
			if (model == null || !model.IsFirstIndex)
				return string.Empty;
			if (model.Type == ShiftEmployeeOrSubcontractorType.Subcontractor)
				return "Subcontractor";
            // The checks run in order. With compliance matching enabled, every employee lands in a
            // Matched group, so Preferred, Others and Blacklisted appear only when matching is
            // off.
            if (CachedData.Instance.CompanyConfig.CriticalComplianceMatchingEnabled && model.IsCompliant)
                return "Matched / Compliant";
            if (CachedData.Instance.CompanyConfig.CriticalComplianceMatchingEnabled && !model.IsCompliant)
                return "Matched / Non Compliant";
            if (model.IsPreferred)
				return "Preferred";
			if (!model.IsBlacklisted)
				return "Others";
			return "Blacklisted";
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
