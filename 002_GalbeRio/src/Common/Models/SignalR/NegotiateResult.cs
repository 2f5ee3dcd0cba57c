/*
 * Holds an access token, access key, URL and endpoint, all strings.
 */
namespace GalbeRio.Common.Models.SignalR
{
    public class NegotiateResult
    {
        public string AccessToken { get; set; }
        public string AccessKey { get; set; }
        public string URL { get; set; }
        public string Endpoint { get; set; }
    }
}
