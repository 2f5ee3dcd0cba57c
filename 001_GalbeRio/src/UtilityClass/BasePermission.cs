/*
 * Wraps one Permission value and sends status checks and requests for it through the platform
 * IPermission service from DependencyService. Callers get back a single status for this
 * permission, not the service's per-permission results.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using GalbeRio.Common.Models.Permission;
using GalbeRio.Interfaces;

namespace GalbeRio.UtilityClass
{
    public class BasePermission
    {
        protected Permission permission;

        public BasePermission(Permission permission)
        {
            this.permission = permission;
        }

        public virtual Task<PermissionStatus> CheckPermissionStatusAsync()
        {
            var service = DependencyService.Get<IPermission>();
            return service.CheckPermissionStatusAsync(permission);
        }

        /// <summary>
        /// Requests only the stored permission. If the returned map has no entry for it, Unknown is
        /// returned instead of reading a missing key.
        /// </summary>
        public virtual async Task<PermissionStatus> RequestPermissionAsync()
        {
            var service = DependencyService.Get<IPermission>();
            var permissionStatueses = await service.RequestPermissionsAsync(permission);
            if (permissionStatueses.ContainsKey(permission))
            {
                return permissionStatueses[permission];
            }
            else
            {
                return PermissionStatus.Unknown;
            }
        }
    }
}
