/*
 * One detail entry that names a single published shift by its id.
 */
using GalbeRio.Client.Services;
using GalbeRio.Common.Models;

namespace GalbeRio.Client.Models.RecurringInvoice
{
    public class RecurringDraftInvoiceDetailsDTO
    {
        public int PublishedShiftId { get; set; }
    }
}
