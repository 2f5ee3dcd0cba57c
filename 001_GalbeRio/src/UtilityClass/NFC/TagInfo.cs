/*
 * Plain data holders for a scanned tag and its NDEF records. NFCUtility fills them from the
 * plugin's tag and record objects.
 */
using System;
using System.Collections.Generic;
using Plugin.NFC;

namespace GalbeRio.UtilityClass.NFC
{
    public class TagInfo
    {
        public byte[] Identifier { get; set; }
        public string SerialNumber { get; set; }
        public bool IsWritable { get; set; }
        public bool IsEmpty { get; set; }
        public bool IsSupported { get; set; }
        public int Capacity { get; set; }
        public List<NFCNdefRecord> Records { get; set; }
        public bool IsFormat { get; set; }
    }

    public class NFCNdefRecord
    {
        /// <summary>
        /// A new record defaults to "text/plain". When a record is filled from a tag, a null MIME
        /// type becomes an empty string, not this default.
        /// </summary>
        public string MimeType { get; set; } = "text/plain";
        public NFCNdefTypeFormat TypeFormat { get; set; }
        public string ExternalDomain { get; set; }
        public string ExternalType { get; set; }
        public byte[] Payload { get; set; }
        public string Uri { get; set; }
        public string Message { get; set; }
        public string LanguageCode { get; set; }
    }
}
