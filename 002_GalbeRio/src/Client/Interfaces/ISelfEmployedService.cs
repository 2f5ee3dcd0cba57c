/*
 * Declares self-employed invoicing calls for an employee within a company: listing pay cycles,
 * reading invoice details by period, getting the latest invoice number, generating an invoice, and
 * reading a generated invoice as detail or as a PDF stream.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using GalbeRio.Common.Models.SelfEmployed;

namespace GalbeRio.Client.Interfaces
{
    public interface ISelfEmployedService
    {
        Task<List<SelfEmployedInvoicePeriod>> SelfEmployedPayCycle(PayCyclesBySelfEmployedRequest request);
        Task<SelfEmployedPaySheet> GetInvoicesByPeriod(SelfEmployedInvoiceDetailsByPeriodRequest request);
        Task<EmployeeSelfEmployedInvoiceNumber> GetLatestInvoiceNumber(int employeeId, int companyId);
        /// <summary>
        /// The reference id is nullable and may be left unset.
        /// </summary>
        Task<List<PayCycleWithInvoice>> GetGeneratedInvoices(int employeeId, int companyId, int? referenceId);
        Task<SelfEmployedGeneratedInvoice> GenerateInvoice(GenerateSelfEmployedInvoice request);
        Task<SelfEmployedGeneratedInvoice> GetGeneratedInvoiceDetail(int employeeId, int companyId, int invoiceId);
        Task<Stream> GetGeneratedInvoicePdf(int employeeId, int companyId, int invoiceId);

    }
}
