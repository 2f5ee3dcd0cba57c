// Stand-in for Plugin.Permissions (not served here): the phone's answer to every permission check, from a settable property.
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Unknown,
        Location
    }

    public enum PermissionStatus
    {
        Denied,
        Disabled,
        Granted,
        Unknown
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        /// <summary>What the phone answers for every permission.</summary>
        public static PermissionStatus Status { get; set; } = PermissionStatus.Granted;

        public static IPermissions Current { get; } = new DevicePermissions();

        class DevicePermissions : IPermissions
        {
            public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
            {
                return Task.FromResult(Status);
            }
        }
    }
}
