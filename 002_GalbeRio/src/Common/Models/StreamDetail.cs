/*
 * Bundles a stream with a file name and an extension.
 */
using System.IO;

namespace GalbeRio.Common.Models
{
    public class StreamDetail
    {
        public Stream Stream { get; set; }
        public string FileName { get; set; }
         public string Extension { get; set; }
    }
}
