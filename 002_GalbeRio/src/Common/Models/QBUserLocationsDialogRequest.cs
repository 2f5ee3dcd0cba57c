/*
 * Carries one employee's id, email, names, company and deactivation flag as a single request.
 */
namespace GalbeRio.Common.Models
{
	public class QBUserLocationsDialogRequest
	{
		public int EmployeeId { get; set; }
		public string Email { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public int CompanyId { get; set; }
		public bool IsDeactivated { get; set; }
	}
}
