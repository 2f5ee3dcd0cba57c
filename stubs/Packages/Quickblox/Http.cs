// Stand-in for the QuickBlox chat SDK (its cloud can't be had here; dialogs and messages live in an in-memory store).
using System.Net;
using System.Threading.Tasks;

namespace Quickblox.Sdk.Http
{
    /// <summary>The outcome of one call: the HTTP status the QuickBlox server would have answered.</summary>
    public class HttpResponse
    {
        public HttpStatusCode StatusCode { get; set; }
    }

    /// <summary>The outcome of one call together with the object it returned.</summary>
    public class HttpResponse<T> : HttpResponse
    {
        public T Result { get; set; }
    }

    /// <summary>Builds already completed responses for the stand-in clients.</summary>
    internal static class Respond
    {
        internal static Task<HttpResponse> Status(HttpStatusCode statusCode)
        {
            return Task.FromResult(new HttpResponse { StatusCode = statusCode });
        }

        internal static Task<HttpResponse<T>> With<T>(HttpStatusCode statusCode, T result)
        {
            return Task.FromResult(new HttpResponse<T> { StatusCode = statusCode, Result = result });
        }

        internal static Task<HttpResponse<T>> Failure<T>(HttpStatusCode statusCode)
        {
            return Task.FromResult(new HttpResponse<T> { StatusCode = statusCode });
        }
    }
}
