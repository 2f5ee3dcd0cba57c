/*
 * Declares uploading a named stream against a compliance form template id, and removing an
 * attachment by its string file id.
 */
using System.Net.Http;
using System.Threading.Tasks;
using GalbeRio.Common.Models;
using GalbeRio.Client.Services;
using System.IO;

namespace GalbeRio.Client.Interfaces
{
    public interface IFileService
    {
      Task<FileUploadResponse> UploadAttachment(Stream fileStream, string fileName, int complianceFormTemplateId);
      Task<bool> RemoveAttachment(string fileId);
    }
}
