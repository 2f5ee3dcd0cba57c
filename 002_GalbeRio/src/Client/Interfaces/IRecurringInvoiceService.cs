/*
 * Declares one asynchronous call that requests recurring draft invoices for a list of published
 * shift ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalbeRio.Client.Interfaces
{
    public interface IRecurringInvoiceService
    {
        Task<bool> CreateRecurringDraftInvoiceRequest(List<int> publishedShiftIds);
    }
}
