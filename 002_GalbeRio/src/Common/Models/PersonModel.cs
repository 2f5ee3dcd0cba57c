/*
 * Holds a person's identity, contact and profile details, and builds a display name from the first
 * and last names only.
 */
using System;

namespace GalbeRio.Common.Models
{
    public class PersonModel
    {
        public int PersonID { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public bool IsActive { get; set; }

        public string Gender { get; set; }

        public DateTime? DoB { get; set; }
        public int? HomeAddressID { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public bool EmailConfirmed { get; set; }
        public int? ProfileID { get; set; }
        public string DefaultImageBaseName { get; set; }
        public string FullName
        {
            // MiddleName is left out, and a null part becomes empty text: FirstName "Ann" with a
            // null LastName gives "Ann ". DisplayText returns this same value.
            get { return string.Format("{0} {1}", FirstName, LastName); }
        }
        public string DisplayText
        {
            get
            {
                return FullName;
            }
        }
    }
}
