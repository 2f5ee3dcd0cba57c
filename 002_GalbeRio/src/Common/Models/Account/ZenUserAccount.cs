/*
 * Describes one user account a person holds: user and person ids, company, email, user name, role
 * and subcontractor abbreviation. ZenUserInfo lists these.
 */
namespace GalbeRio.Common.Models.Account
{
    public class ZenUserAccount
    {
        public int UserId { get; set; }

        public int PersonId { get; set; }
        
        public string CompanyName { get; set; }

        public string Email { get; set; }

        public string UserName { get; set; }

        public string Role { get; set; }

        public string SubcontractorAbbrev { get; set; }

        public string UserCompany { get; set; }
    }
}
