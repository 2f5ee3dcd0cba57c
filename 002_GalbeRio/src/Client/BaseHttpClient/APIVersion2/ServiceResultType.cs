/*
 * Six service call outcomes; Exception, listed first, is the default value 0.
 */
namespace GalbeRio.Client.BaseHttpClient.APIVersion2
{
    public enum ServiceResultType
    {
        Exception,
        Failed,
        Success,
        NotFound,
        BadRequest,
        PermissionDenied
    }
}
