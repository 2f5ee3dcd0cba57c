/*
 * Results a permission check can report; Denied is the default 0.
 */
namespace GalbeRio.Common.Models.Permission
{
    public enum PermissionStatus
    {
        Denied = 0,
        Disabled = 1,
        Granted = 2,
        Restricted = 3,
        Unknown = 4,
    }
}
