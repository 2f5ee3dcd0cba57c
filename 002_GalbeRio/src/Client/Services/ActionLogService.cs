/*
 * Records a user action on the server. It builds an ActionLog from the signed-in user's ids, this
 * device's identifier, the app version and build, and the platform. It then posts it through the
 * base service's send helper and returns what the server sends back.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;

using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Common;
using GalbeRio.Common.Interfaces;

using GalbeRio.Common.Models;
using GalbeRio.Helpers;
using System;

namespace GalbeRio.Client.Services
{
	public class ActionLogService : BaseService, Interfaces.IActionLogService
	{
		public async Task<ActionLog> AddActionLogAsync(string actionType, string arguments)
		{
			var now = DateTime.Now;
			// Drops the sub-second part, so a clock reading of 10:15:30.789 is logged as 10:15:30.
			var currentDate = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
			// Any platform other than iOS is labelled Mobile-Android.
			var platform = Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS ? "Mobile-iOS" : "Mobile-Android";
			var request = new ActionLog
			{
				EmployeeId = UserDefaultsManager.CurrentUserEmployeeId,
				CompanyId = UserDefaultsManager.CurrentUserCompanyId,
				ActionType = actionType,
				DeviceId = DependencyService.Get<IDeviceController>().GetIdentifier(),
				AppVersion = AppInfo.VersionString + "(" + AppInfo.BuildString + ")",
				Platform = platform,
				DeviceDateTime = currentDate,
				Arguments = arguments
			};

			var result = await CustomSendAsync<ActionLog>(EndpointName.SecondEndpoints.AddActionLog, bodyRequest: request);
			return result;
		}
	}
}
