// Stand-in for the QuickBlox chat SDK (its cloud can't be had here; dialogs and messages live in an in-memory store).
namespace Quickblox.Sdk.Modules.Models
{
    /// <summary>Raw bytes to upload, with their MIME type.</summary>
    public class BytesContent
    {
        public byte[] Bytes { get; set; }

        public string ContentType { get; set; }
    }
}

namespace Quickblox.Sdk.Modules.ContentModule.Models
{
    /// <summary>What a new file record should be: its name, MIME type and visibility.</summary>
    public class BlobRequest
    {
        public string Name { get; set; }

        public string ContentType { get; set; }

        public bool IsPublic { get; set; }
    }

    /// <summary>A file record.</summary>
    public class Blob
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string ContentType { get; set; }

        public bool IsPublic { get; set; }

        /// <summary>Where the file's bytes are to be uploaded.</summary>
        public BlobObjectAccess BlobObjectAccess { get; set; }
    }

    /// <summary>Permission to upload the bytes of one file record.</summary>
    public class BlobObjectAccess
    {
        public int Id { get; set; }

        public int BlobId { get; set; }
    }

    public class BlobUploadSize
    {
        public uint Size { get; set; }
    }
}

namespace Quickblox.Sdk.Modules.ContentModule.Requests
{
    using Quickblox.Sdk.Modules.ContentModule.Models;
    using Quickblox.Sdk.Modules.Models;

    public class CreateFileRequest
    {
        public BlobRequest Blob { get; set; }
    }

    public class UploadFileRequest
    {
        public BytesContent FileContent { get; set; }

        public BlobObjectAccess BlobObjectAccess { get; set; }
    }

    /// <summary>Marks an uploaded file as complete; the size must match the uploaded bytes.</summary>
    public class BlobUploadCompleteRequest
    {
        public BlobUploadSize BlobUploadSize { get; set; }
    }
}

namespace Quickblox.Sdk.Modules.ContentModule.Response
{
    using Quickblox.Sdk.Modules.ContentModule.Models;

    public class CreateFileInfoResponse
    {
        public Blob Blob { get; set; }
    }

    public class UploadFileResponse
    {
        /// <summary>The URL the uploaded file can be read from.</summary>
        public string Location { get; set; }
    }
}
