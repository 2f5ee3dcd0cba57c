/*
 * Describes a single sign-on tenant: its company, domain and tenant id, and whether standard login
 * is allowed.
 */
namespace GalbeRio.Common.Models.Account
{
	public class SSOTenant
	{
		public int Id { get; set; }

		public string Company { get; set; }

		public string Domain { get; set; }

		public string TenantId { get; set; }

		public int CompanyId { get; set; }

		public bool StandardLoginAccess { get; set; }
	}
}
