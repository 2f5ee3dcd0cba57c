/*
 * Client calls for self-employed invoicing: reading and generating invoices, listing invoices and
 * pay cycles page by page, fetching the latest invoice number and downloading an invoice PDF.
 * Unlike the other services here, each call passes the endpoint name straight to the base
 * service's send helper without formatting a URL. So ids travel only in the query string or the
 * request body. Paged calls send a direction and the shared page size, with a reference id or
 * reference time as the cursor.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Globalization;
using Xamarin.Forms;

using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Client.Services;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.Interfaces;
using GalbeRio.Helpers;
using GalbeRio.Client.Helpers;

using GalbeRio.Common.Models.SelfEmployed;

namespace GalbeRio.Client.Services
{
    public class SelfEmployedService : BaseService, ISelfEmployedService
    {
        /// <summary>
        /// Looks up one generated invoice by id, sending all three ids in the query.
        /// </summary>
        public async Task<SelfEmployedGeneratedInvoice> GetGeneratedInvoiceDetail(int employeeId, int companyId, int invoiceId)
        {
            var arguments = new[]{
                new KeyValuePair<string, string>("companyId", companyId.ToString()),
                new KeyValuePair<string, string>("employeeId", employeeId.ToString()),
                new KeyValuePair<string, string>("invoiceId", invoiceId.ToString()),
            };

            var result = await CustomSendAsync<SelfEmployedGeneratedInvoice>(EndpointName.SecondEndpoints.GetGeneratedSelfEmployedInvoiceDetails, queryStringParameters: arguments);
            return result;
        }

        /// <summary>
        /// Asks the server to generate an invoice from the request and returns the created invoice.
        /// </summary>
        public async Task<SelfEmployedGeneratedInvoice> GenerateInvoice(GenerateSelfEmployedInvoice request)
        {
            var result = await CustomSendAsync<SelfEmployedGeneratedInvoice>(EndpointName.SecondEndpoints.GenerateSelfEmployedInvoice, bodyRequest: request);
            return result;
        }

        /// <summary>
        /// referenceId is the cursor from the previous page; when it is null, it formats as an
        /// empty string.
        /// </summary>
        public async Task<List<PayCycleWithInvoice>> GetGeneratedInvoices(int employeeId, int companyId, int? referenceId)
        {
            var arguments = new[]{
                new KeyValuePair<string, string>("companyId", companyId.ToString()),
                new KeyValuePair<string, string>("employeeId", employeeId.ToString()),
                new KeyValuePair<string , string>("referenceId", referenceId.ToString()),
                new KeyValuePair<string, string>("direction", "next"),
                new KeyValuePair<string, string>("limit", Constants.PAGINATION_PAGE_SIZE.ToString())
            };

            var result = await CustomSendAsync<List<PayCycleWithInvoice>>(EndpointName.SecondEndpoints.GetGeneratedSelfEmployedInvoices, queryStringParameters: arguments);
            return result;
        }

        public async Task<SelfEmployedPaySheet> GetInvoicesByPeriod(SelfEmployedInvoiceDetailsByPeriodRequest request)
        {
            var result = await CustomSendAsync<SelfEmployedPaySheet>(EndpointName.SecondEndpoints.GetSelfEmployedInvoicesByPayPeriod, bodyRequest: request);
            return result;
        }

        public async Task<EmployeeSelfEmployedInvoiceNumber> GetLatestInvoiceNumber(int employeeId, int companyId)
        {
            var arguments = new[]{
                new KeyValuePair<string, string>("employeeId", employeeId.ToString()),
                new KeyValuePair<string, string>("companyId", companyId.ToString())
            };

            var result = await CustomSendAsync<EmployeeSelfEmployedInvoiceNumber>(EndpointName.SecondEndpoints.GetLatestInvoiceNumber, queryStringParameters: arguments);
            return result;
        }

        /// <summary>
        /// Sends the pay calendar, the self-employed start date and the current date, with
        /// referenceDateTime as the paging cursor. Direction is sent here as Next with a capital
        /// letter.
        /// </summary>
        public async Task<List<SelfEmployedInvoicePeriod>> SelfEmployedPayCycle(PayCyclesBySelfEmployedRequest request)
        {
            // selfEmployedStartDate, currentDate and referenceDateTime all use the request format constant.
            var arguments = new[]{
                new KeyValuePair<string, string>("companyId", request.CompanyId.ToString()),
                new KeyValuePair<string, string>("employeeId", request.EmployeeId.ToString()),
                new KeyValuePair<string, string>("paycalendarId", request.PayCalendarId.ToString()),
                new KeyValuePair<string, string>("selfEmployedStartDate", FormatRequestDate(request.SelfEmployedStartDate)),
                new KeyValuePair<string, string>("currentDate", FormatRequestDate(request.CurrentDate)),
                new KeyValuePair<string, string>("referenceDateTime", FormatRequestDate(request.ReferenceDateTime)),
                new KeyValuePair<string, string>("direction", "Next"),
                new KeyValuePair<string, string>("limit", Constants.PAGINATION_PAGE_SIZE.ToString())
            };

            var result =  await CustomSendAsync<List<SelfEmployedInvoicePeriod>>(EndpointName.SecondEndpoints.GetSelfEmployedPayCycle, queryStringParameters: arguments);

            return result;
        }

        /// <summary>
        /// Fetches the PDF with the ids in a request body rather than the query, and reads the body
        /// only after a success status.
        /// </summary>
        public async Task<System.IO.Stream> GetGeneratedInvoicePdf(int employeeId, int companyId, int invoiceId)
        {
            var request = new GetSelfEmployedInvoiceByInvoiceIdRequest()
            {
                EmployeeId = employeeId,
                CompanyId = companyId,
                InvoiceId = invoiceId
            };

            var result = await CustomSendAsync(EndpointName.SecondEndpoints.GetGeneratedSelfEmployedInvoiceDetailsPdf, bodyRequest: request);
            if (!result.IsSuccessStatusCode) {
                // A non-success status becomes an APIException whose message carries the status
                // name, for example "Status Code : NotFound".
                throw new APIException("Status Code : " + result.StatusCode.ToString());
            }

            return await result.Content.ReadAsStreamAsync();
        }

        /// <summary>
        /// Formats query dates with the invariant culture, so digits and separators do not change
        /// with the device locale.
        /// </summary>
        private static string FormatRequestDate(IFormattable value)
        {
            // A null argument, including a nullable date with no value (which boxes to null),
            // becomes an empty string instead of throwing.
            return value?.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT, CultureInfo.InvariantCulture) ?? string.Empty;
        }
    }
}
