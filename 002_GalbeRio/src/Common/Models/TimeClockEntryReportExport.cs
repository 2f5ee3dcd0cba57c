/*
 * One row of a time-clock report export: position, staff, date, in and out times, break, licence
 * text and expiry, image URLs and gender, plus two formatted strings.
 */
using System;

namespace GalbeRio.Common.Models
{
    public class TimeClockEntryReportExport
    {
        public int PositionId { get; set; }
        public string PositionName { get; set; }
        public string StaffName { get; set; }
        public DateTime? Date { get; set; }
        public DateTime? TimeIn { get; set; }
        public DateTime? TimeOut { get; set; }
        public int? BreakMinutes { get; set; }
        public string License { get; set; }
        /// <summary>
        /// Each carriage return becomes ", ", so "A\rB" gives "A, B"; a null or empty License gives
        /// an empty string.
        /// </summary>
        public string FormattedLicenseText
        {
            get
            {
                if (License == null || License.Length == 0)
                    return string.Empty;
                return License.Replace("\r", ", ");
            }
        }
        public string LicenseExpiryDate { get; set; }
        /// <summary>
        /// StaffName "Jo Li" with "XY" gives "Jo Li (XY)"; with no abbreviation the result keeps
        /// the joining space.
        /// </summary>
        public string FullNameWithSubcontractorAbbreviation
        {
            get
            {
                var subcontractorAbbreviationFormatted = string.IsNullOrEmpty(SubcontractorAbbreviation) ? string.Empty : string.Format("({0})", SubcontractorAbbreviation);
                return string.Format("{0} {1}", StaffName, subcontractorAbbreviationFormatted);
            }
        }
        public string ProfilePictureUrl { get; set; }
        public string InSignatureUrl { get; set; }
        public string OutSignatureUrl { get; set; }
        public string InPhotoUrl { get; set; }
        public string OutPhotoUrl { get; set; }
        public string Gender { get; set; }
        public string SubcontractorAbbreviation { get; set; }
    }
}
