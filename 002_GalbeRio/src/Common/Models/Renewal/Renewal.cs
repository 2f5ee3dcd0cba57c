/*
 * A company-level renewal definition. Its created and modified audit fields are nullable.
 */
using System;

namespace GalbeRio.Common.Models.Renewal
{
	public class Renewal
	{
		public int RenewalId { get; set; }
		public int CompanyId { get; set; }
		public string Description { get; set; }
		public bool IsDeleted { get; set; }
		public DateTime? DateCreated { get; set; }
		public DateTime? DateModified { get; set; }
		public int? CreatedBy { get; set; }
		public int? ModifiedBy { get; set; }
	}
}
