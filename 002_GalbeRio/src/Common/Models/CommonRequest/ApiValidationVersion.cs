/*
 * Selects between two API validation versions, with Version1 as the default zero value.
 */
namespace GalbeRio.Common.Models.CommonRequest
{
    public enum ApiValidationVersion
    {
        Version1,
        Version2
    }
}
