// Stand-in for the QuickBlox chat SDK (its cloud can't be had here; dialogs and messages live in an in-memory store).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Quickblox.Sdk.Http;
using Quickblox.Sdk.Modules.ContentModule.Models;
using Quickblox.Sdk.Modules.ContentModule.Requests;
using Quickblox.Sdk.Modules.ContentModule.Response;

namespace Quickblox.Sdk
{
    /// <summary>
    /// File uploads in three steps: create the record, upload its bytes, mark it complete. The
    /// records live in the in-memory store; the bytes are written to a file under the system
    /// temp folder, whose file:// URL is the upload's Location. Every call needs a logged-in
    /// user (401 otherwise), and only the file's owner may upload or complete it (403).
    /// </summary>
    public class ContentClient
    {
        private readonly ClientContext _context;

        internal ContentClient(ClientContext context)
        {
            _context = context;
        }

        /// <summary>Creates a file record (201); it needs a name and a content type (422 otherwise).</summary>
        public Task<HttpResponse<CreateFileInfoResponse>> CreateFileInfoAsync(CreateFileRequest request)
        {
            var userId = _context.CurrentUserId;
            if (userId == null)
            {
                return Respond.Failure<CreateFileInfoResponse>(HttpStatusCode.Unauthorized);
            }

            var wanted = request == null ? null : request.Blob;
            if (wanted == null || string.IsNullOrWhiteSpace(wanted.Name) || string.IsNullOrWhiteSpace(wanted.ContentType))
            {
                return Respond.Failure<CreateFileInfoResponse>((HttpStatusCode)422);
            }

            lock (QuickbloxStore.Gate)
            {
                var id = ++QuickbloxStore.LastBlobId;
                var blob = new Blob
                {
                    Id = id,
                    Name = wanted.Name,
                    ContentType = wanted.ContentType,
                    IsPublic = wanted.IsPublic,
                    BlobObjectAccess = new BlobObjectAccess { Id = id, BlobId = id }
                };
                QuickbloxStore.Blobs[id] = new StoredBlob { OwnerId = userId.Value, Blob = blob };
                return Respond.With(HttpStatusCode.Created, new CreateFileInfoResponse { Blob = Copy(blob) });
            }
        }

        /// <summary>
        /// Stores the bytes of the record named by BlobObjectAccess (201) and returns where they
        /// can be read. 404 for an unknown record, 422 without bytes, 500 when the file cannot be
        /// written.
        /// </summary>
        public Task<HttpResponse<UploadFileResponse>> FileUploadAsync(UploadFileRequest request)
        {
            var userId = _context.CurrentUserId;
            if (userId == null)
            {
                return Respond.Failure<UploadFileResponse>(HttpStatusCode.Unauthorized);
            }

            if (request == null || request.BlobObjectAccess == null || request.FileContent == null || request.FileContent.Bytes == null)
            {
                return Respond.Failure<UploadFileResponse>((HttpStatusCode)422);
            }

            lock (QuickbloxStore.Gate)
            {
                StoredBlob stored;
                if (!QuickbloxStore.Blobs.TryGetValue(request.BlobObjectAccess.BlobId, out stored))
                {
                    return Respond.Failure<UploadFileResponse>(HttpStatusCode.NotFound);
                }

                if (stored.OwnerId != userId.Value)
                {
                    return Respond.Failure<UploadFileResponse>(HttpStatusCode.Forbidden);
                }

                string path;
                try
                {
                    var folder = Path.Combine(Path.GetTempPath(), "quickblox-blobs");
                    Directory.CreateDirectory(folder);
                    path = Path.Combine(folder, string.Format("{0}-{1}", stored.Blob.Id, SafeFileName(stored.Blob.Name)));
                    File.WriteAllBytes(path, request.FileContent.Bytes);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    return Respond.Failure<UploadFileResponse>(HttpStatusCode.InternalServerError);
                }

                stored.UploadedSize = request.FileContent.Bytes.LongLength;
                stored.Location = new Uri(path).AbsoluteUri;
                stored.Completed = false;
                return Respond.With(HttpStatusCode.Created, new UploadFileResponse { Location = stored.Location });
            }
        }

        /// <summary>
        /// Marks an uploaded file complete (200). 404 for an unknown record, 422 when nothing was
        /// uploaded yet or the size differs from the bytes uploaded.
        /// </summary>
        public Task<HttpResponse> FileUploadCompleteAsync(int blobId, BlobUploadCompleteRequest request)
        {
            var userId = _context.CurrentUserId;
            if (userId == null)
            {
                return Respond.Status(HttpStatusCode.Unauthorized);
            }

            lock (QuickbloxStore.Gate)
            {
                StoredBlob stored;
                if (!QuickbloxStore.Blobs.TryGetValue(blobId, out stored))
                {
                    return Respond.Status(HttpStatusCode.NotFound);
                }

                if (stored.OwnerId != userId.Value)
                {
                    return Respond.Status(HttpStatusCode.Forbidden);
                }

                if (request == null || request.BlobUploadSize == null || stored.UploadedSize == null
                    || stored.UploadedSize.Value != request.BlobUploadSize.Size)
                {
                    return Respond.Status((HttpStatusCode)422);
                }

                stored.Completed = true;
                return Respond.Status(HttpStatusCode.OK);
            }
        }

        private static Blob Copy(Blob blob)
        {
            return new Blob
            {
                Id = blob.Id,
                Name = blob.Name,
                ContentType = blob.ContentType,
                IsPublic = blob.IsPublic,
                BlobObjectAccess = new BlobObjectAccess { Id = blob.BlobObjectAccess.Id, BlobId = blob.BlobObjectAccess.BlobId }
            };
        }

        private static string SafeFileName(string name)
        {
            var invalid = Path.GetInvalidFileNameChars();
            var lastPart = name.Split('/', '\\').Last();
            var safe = new string(lastPart.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
            return safe.Length == 0 ? "file" : safe;
        }
    }
}
