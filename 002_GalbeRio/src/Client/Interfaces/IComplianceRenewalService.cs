/*
 * Declares two awaited lookups keyed by employee id, one returning a ComplianceRenewalContext and
 * the other a list of ComplianceRenewalType.
 */
using System.Net.Http;
using System.Threading.Tasks;
using GalbeRio.Common.Models;
using System.Collections.Generic;
using GalbeRio.Common.Models.MyDocument;
using GalbeRio.Common.Models.ComplianceRenewal;

namespace GalbeRio.Client.Interfaces
{
	public interface IComplianceRenewalService
	{
		Task<ComplianceRenewalContext> GetComplianceRenewalList(int employeeId);
		Task<List<ComplianceRenewalType>> GetRenewalTypes(int employeeId);
    }
}
