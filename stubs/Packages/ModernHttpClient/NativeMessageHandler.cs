// Stand-in for ModernHttpClient (not served here): the native handler hands on to .NET's HttpClientHandler.
using System.Net.Http;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
        public bool EnableUntrustedCertificates { get; set; }
        public bool DisableCaching { get; set; }
    }
}
