/*
 * Produces the header line for a group of shared subcontractor shifts. The name and abbreviation
 * come from the first item and the counts from the whole group; a null or empty group yields an
 * empty string.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using GalbeRio.Common.Models;
using GalbeRio.ViewModels.ManagerSchedule;

namespace GalbeRio.ValueConverter.ManagerSchedule
{
	public class GroupedSubbySharingShiftsDisplayValueConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var group = value as GroupedSubbySharingShifts;
			var subby = group?.FirstOrDefault();
			if (subby == null)
				return string.Empty;

			var shiftCount = group.Count();
			var subbyName = subby.FirstName + ' ' + subby.LastName;

			// With no first name, the subcontractor name replaces the person name built above.
			if (subby.FirstName == null)
				subbyName = subby.SubcontractorName;

			var abbreviation = string.IsNullOrEmpty(subby.EmployeeSubcontractorAbbreviation) ? string.Empty :
				 "(" + subby.EmployeeSubcontractorAbbreviation + ")";

			var autopublishCount = group.Count(gsss => gsss.AutoPublishEnabled);
			var autopublishText = autopublishCount > 0 ? $" in total with { autopublishCount } auto-publish" : string.Empty;

			// E.g. first name A, last name B, abbreviation AB, and three shifts of which one is
			// auto-publish gives "A B (AB) (Shift Count : 3 in total with 1 auto-publish)".
			// Without an abbreviation, two spaces precede "(Shift Count".
			return $"{subbyName} {abbreviation} (Shift Count : {shiftCount}{autopublishText})";
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
