/*
 * Names request kinds for endpoint calls: get, post, put and delete, with dynamic, body, string,
 * multipart and stream variants.
 */
namespace GalbeRio.Client.BaseHttpClient
{
    public enum EndpointMethod
    {
        Get,
        DynamicGet,
        DynamicGetWithBody,
        Post,
        DynamicPost,
        PostWithStringContent,
        Put,
        Delete,
        GetStream,
        DynamicMultiPart,
        PostStream
    }
}
