/*
 * User record whose selection text puts a subcontractor abbreviation after FullName.
 */
using GalbeRio.Helpers;

namespace GalbeRio.Common.Models
{
    public class UserModel
    {
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool IsAdmin { get; set; }
        public string FullName { get; set; }
        public Subcontractor Subcontractor { get; set; }
        public string SelectionDisplayText
        {
            get
            {
                // A null Subcontractor leaves FullName followed by a space; otherwise "Jo Li" with
                // "XY" gives "Jo Li (XY)".
                var subcontractorAbbreviationFormatted = Subcontractor == null  ? "" : string.Format("({0})", Subcontractor?.SubcontractorAbbreviation);


                return $"{FullName} {subcontractorAbbreviationFormatted}";
            }
        }
    }
}
