/*
 * Describes one document kept for an employee, with its name, type, upload time and an optional
 * linked file attachment.
 */
using System;
using Newtonsoft.Json;
using GalbeRio.Common.Models;

namespace GalbeRio.Client.Models.MyDocument
{
    public class EmployeeDocument
    {
        public int EmployeeDocumentId { get; set; }
        public string DocumentName { get; set; } = string.Empty;
        public string DocumentType { get; set; } = string.Empty;
        /// <summary>
        /// The JSON field is named Uploaded and maps onto this property.
        /// </summary>
        [JsonProperty(PropertyName = "Uploaded")]
        public DateTime? UploadedDateTime { get; set; }
        public int? FileAttachmentId { get; set; }
        public int EmployeeId { get; set; }
        public Attachment FileAttachment { get; set; }
    }
}
