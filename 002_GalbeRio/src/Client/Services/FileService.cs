/*
 * Uploads and deletes file attachments for the current user's company through the shared
 * BaseService send helpers. UploadAttachment buffers the whole stream with ReadFully, wraps it in
 * multipart form data next to the company id and posts it to the upload endpoint. RemoveAttachment
 * sends a FileDeleteRequest to the delete endpoint. Both fill the endpoint URL template with the
 * company id from UserDefaultsManager.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Client.Interfaces;
using GalbeRio.Helpers;

namespace GalbeRio.Client.Services
{
    public class FileUploadRequest
    {
        public int CompanyId { get; set; }
        public int? ComplianceFormTemplateId { get; set; }
    }

    public class FileDeleteRequest
    {
        public int CompanyId { get; set; }
        public string FileId { get; set; }
    }

    public class FileUploadResponse
    {
        public string FileUrl { get; set; }
        public string FilePath { get; set; }
        public string FileId { get; set; }
        public string Data { get; set; }
    }

    public class FileService : BaseService, IFileService
    {
        public async Task<FileUploadResponse> UploadAttachment(Stream fileStream, string fileName,
            int complianceFormTemplateId)
        {
            var content = new MultipartFormDataContent();

            var fileBytes = await ReadFully(fileStream);

            content.Add(new StringContent(UserDefaultsManager.CurrentUserCompanyId.ToString()), "CompanyId");
            // The buffered bytes are wrapped in a new MemoryStream, so the caller's stream is only
            // read and is not handed to the HTTP content.
            content.Add(new StreamContent(new MemoryStream(fileBytes)), "File", fileName);

            var endpoint = Endpoints.GetEndPoint(EndpointName.SecondEndpoints.UploadFile);

            // The endpoint URL is a format template, and the company id fills its first
            // placeholder.
            endpoint.URL = string.Format(endpoint.URL, UserDefaultsManager.CurrentUserCompanyId.ToString());

            return await CustomMultipartSendAsync<FileUploadResponse>(endpoint, content);
        }

        public async Task<bool> RemoveAttachment(string fileId)
        {
            var endpoint = Endpoints.GetEndPoint(EndpointName.SecondEndpoints.DeleteFile);

            endpoint.URL = string.Format(endpoint.URL, UserDefaultsManager.CurrentUserCompanyId.ToString());

            var request = new FileDeleteRequest
            {
                CompanyId = UserDefaultsManager.CurrentUserCompanyId,
                FileId = fileId
            };

            return await CustomSendAsync<bool>(endpoint, null, request);
        }

        public static async Task<byte[]> ReadFully(Stream input)
        {
            // Reads from the stream's current position in 16 KB chunks until ReadAsync returns 0.
            // An empty stream yields an empty array, and the input stream is left open for its
            // owner.
            var buffer = new byte[16384];
            using (var ms = new MemoryStream())
            {
                int read;
                while ((read = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }

                return ms.ToArray();
            }
        }
    }
}
