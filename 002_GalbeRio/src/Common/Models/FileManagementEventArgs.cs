/*
 * Event data carrying a file path, a file management status and a data string.
 */
using System;
namespace GalbeRio.Common.Models
{
    public class FileManagementEventArgs : EventArgs
    {
        public string FilePath { get; set; }
        public FileManagementStatus FileStatus { get; set; }
        public string Data { get; set; }
    }
}
