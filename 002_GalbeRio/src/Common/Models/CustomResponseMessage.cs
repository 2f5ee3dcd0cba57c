/*
 * Pairs response content with its numeric status code and an optional error code.
 */
namespace GalbeRio.Common.Models
{
    public class CustomResponseMessage
    {
        public string Content { get; set; }
        public int StatusCode { get; set; }
        public CommonRequest.ErrorCode? ErrorCode { get; set; }
    }
}
