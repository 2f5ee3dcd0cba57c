/*
 * Downloads one employee document as an in-memory stream with its file name and extension, and
 * lists the current employee's documents a page at a time. Both calls scope the request with the
 * employee and company ids stored in UserDefaultsManager. The download takes the name from the
 * response's Content-Disposition header and copies the body out, while the list uses the typed
 * CustomSendAsync overload.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models.MyDocument;
using GalbeRio.Common;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.MyDocument;
using GalbeRio.Helpers;

namespace GalbeRio.Client.Services
{
    public class EmployeeDocumentService : BaseService, IEmployeeDocumentService
    {
        public async Task<StreamDetail> GetFile(int employeeDocumentId, FileContainerType fileContainerType)
        {
            var queryParams = new[] {
                new KeyValuePair<string, string>("employeeDocumentId", employeeDocumentId.ToString()),
                new KeyValuePair<string, string>("EmployeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString()),
                new KeyValuePair<string, string>("CompanyId", UserDefaultsManager.CurrentUserCompanyId.ToString()),
                new KeyValuePair<string, string>("fileContainer", fileContainerType.ToString()) };

            var response = await CustomSendAsync(endpointId: EndpointName.SecondEndpoints.GetEmployeeDocumentFile,
                queryStringParameters: queryParams);

            // Only the first Content-Disposition value is parsed; HttpHeaders.GetValues throws
            // InvalidOperationException when the header is absent.
            var contentDisposition = ContentDispositionHeaderValue.Parse(
                response.Content.Headers.GetValues("Content-Disposition").ToList()[0]);

            // The surrounding quotes are stripped, so "\"report.pdf\"" becomes report.pdf, and
            // Path.GetExtension then returns ".pdf" with its leading dot.
            var fileName = contentDisposition.FileName.TrimStart('\"').TrimEnd('\"');

            var ext = Path.GetExtension(fileName);

            var stream = await response.Content.ReadAsStreamAsync();

            // The body is copied into a memory stream the caller owns, so it outlives the
            // response; its position is rewound to the start after the copy.
            var ms = new MemoryStream();

            stream.CopyTo(ms);
            ms.Position = 0;

            return new StreamDetail
            {
                Stream = ms,
                Extension = ext,
                FileName = fileName
            };
        }

        public async Task<List<GalbeRio.Client.Models.MyDocument.EmployeeDocument>> GetMyDocuments(string searchKey, int? referenceId, System.DateTime? referenceUploadedDateTime, int pageSize)
        {
            // pageSize is sent as Limit, with ReferenceId and ReferenceUploadedDate alongside it;
            // when either is null its pair carries a null value, otherwise the date is formatted
            // with DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT.
            var queryParams = new[]
            {
                new KeyValuePair<string, string>("SearchText", searchKey),
                new KeyValuePair<string, string>("EmployeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString()),
                new KeyValuePair<string, string>("CompanyId", UserDefaultsManager.CurrentUserCompanyId.ToString()),
                new KeyValuePair<string, string>("Limit", pageSize.ToString()),
                new KeyValuePair<string, string>("ReferenceId", referenceId?.ToString()),
                new KeyValuePair<string, string>("ReferenceUploadedDate", referenceUploadedDateTime?.ToString(GalbeRio.Common.Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT))
            };

            // The generic overload yields the list directly, with no status check in this method.
            return await this.CustomSendAsync<List<GalbeRio.Client.Models.MyDocument.EmployeeDocument>>(
                    endpointId: EndpointName.SecondEndpoints.GetPagedMyDocuments, queryStringParameters: queryParams);
        }
    }
}
