/*
 * Contact for a position, with name, email, mobile number, contact type, other details, notes and
 * a mobile-visibility flag.
 */
namespace GalbeRio.Common.Models
{
    public class SiteContact
    {
        public int SiteContactID { get; set; }
        public int PositionID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string MobileNumber { get; set; }
        public string ContactType { get; set; }
        public string Others { get; set; }
        public string ContactNotes { get; set; }
        public bool IsContactMobileVisible { get; set; }
    }
}
