namespace GalbeRio.Interfaces
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using GalbeRio.Common.Models.Permission;

    /// <summary>
    /// Platform permission service.
    /// </summary>
    public interface IPermission
    {
        /// <summary>
        /// Checks the permission status without asking the user.
        /// </summary>
        /// <returns>The current status of the permission.</returns>
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);

        /// <summary>
        /// Asks the user for the permissions.
        /// </summary>
        /// <returns>The status of each permission asked for.</returns>
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);

        /// <summary>
        /// Opens the app's page in the device settings.
        /// </summary>
        void OpenAppSettings();
    }
}
