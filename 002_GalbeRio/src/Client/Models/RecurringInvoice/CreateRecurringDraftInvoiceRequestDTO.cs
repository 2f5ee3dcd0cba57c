/*
 * Request body asking for recurring draft invoices for a company and employee, with one detail
 * entry per published shift id.
 */
using System.Collections.Generic;
using GalbeRio.Client.Services;
using GalbeRio.Common.Models;

namespace GalbeRio.Client.Models.RecurringInvoice
{
    public class CreateRecurringDraftInvoiceRequestDTO
    {
        public int CompanyId { get; set; }
        public int EmployeeId { get; set; }
        public List<RecurringDraftInvoiceDetailsDTO> RecurringDraftInvoiceDetails { get; set; }

        public CreateRecurringDraftInvoiceRequestDTO(List<int> publishedShiftIds, int companyId, int employeeId)
        {
            CompanyId = companyId;
            EmployeeId = employeeId;
            RecurringDraftInvoiceDetails = new List<RecurringDraftInvoiceDetailsDTO>();

            // Keeps the order of the ids and any duplicates, so [7, 7, 9] gives three entries. An
            // empty list gives an empty details list, and a null list throws.
            foreach (var publishedShiftId in publishedShiftIds)
            {
                RecurringDraftInvoiceDetails.Add(new RecurringDraftInvoiceDetailsDTO
                {
                    PublishedShiftId = publishedShiftId
                });
            }
        }
    }
}
