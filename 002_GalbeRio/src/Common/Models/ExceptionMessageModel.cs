/*
 * Holds an error message together with the exception's message text and type name.
 */
using Newtonsoft.Json;
using System.Net.Http;

namespace GalbeRio.Common.Models
{
    public class ExceptionMessageModel
    {
        public string Message { get; set; }
        public string ExceptionMessage { get; set; }
        public string ExceptionType { get; set; }
    }
}
