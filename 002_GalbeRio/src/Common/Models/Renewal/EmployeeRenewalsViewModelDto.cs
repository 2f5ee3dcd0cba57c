/*
 * Carries an employee's renewal records alongside the company's required renewal definitions.
 */
using System.Collections.Generic;
using GalbeRio.Common.Models.ComplianceRenewal;

namespace GalbeRio.Common.Models.Renewal
{
	public class EmployeeRenewalsViewModelDto
	{
		public List<EmployeeRenewal> EmployeeRenewals { get; set; }
		public List<Renewal> CompanyRequiredRenewals { get; set; }
	}
}
