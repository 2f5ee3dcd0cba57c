/*
 * Declares asynchronous access to digital occurrence logs: filtered log lists for an employee or
 * for a site, per-site detail rows, a PDF returned as a Stream, and an update of the
 * show-to-customer setting.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using GalbeRio.Common.Models;
using System.Collections.Generic;
using GalbeRio.Common.Models.DigitalOccurence;
using System.IO;

namespace GalbeRio.Client.Interfaces
{
    public interface IDigitalOccurenceService
    {
        /// <summary>
        /// The start and end dates are required, while the site, customer and creator filters and
        /// the reference date and id pair are nullable.
        /// </summary>
        Task<List<DigitalOccurenceLog>> GetDigitalOccurenceLogs(
            int employeeId,
            int companyId,
            DateTime? referenceDateCreated,
            int? referenceId,
            DateTime startDate,
            DateTime endDate,
            int? siteId,
            int? customerId,
            int? creatorEmployeeId);

        /// <summary>
        /// Returns a bare Task, so callers learn only that the update completed and get no record
        /// back.
        /// </summary>
        Task UpdateShowToCustomerStatus(DigitalOccurenceShowToCustomer request);
        Task<List<DigitalOccurrenceSiteLogDetail>> GetDigitalOccurenceDetails(int employeeId, int companyId, int referenceId, DateTime startDate, DateTime endDate, int? siteId, DateTime? referenceDateCreated);
        Task<Stream> GetDigitalOccurrencePDF(int currentUserCompanyId, int id);
        /// <summary>
        /// Takes the same filters as GetDigitalOccurenceLogs except creatorEmployeeId.
        /// </summary>
        Task<List<DigitalOccurenceLog>> GetSiteDigitalOccurenceLogs(int employeeid, int companyId,
            DateTime? referenceDateCreated,
            int? referenceId,
            DateTime startDate,
            DateTime endDate,
            int? siteId,
            int? customerId);
    }
}
