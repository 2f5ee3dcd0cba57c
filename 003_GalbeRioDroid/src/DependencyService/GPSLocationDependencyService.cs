/*
 * Handles location permission and position lookup on Android. Below Android 6.0 (API 23),
 * permissions are granted at install time, so it reads a position directly. From API 23 on, it
 * asks at runtime for coarse and fine location. It does not ask when fine location is already
 * granted or when the system says a rationale should be shown. Exceptions are caught and written
 * to the console.
 */
using System;
using System.Threading.Tasks;
using Android;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using GalbeRio.Client.Interfaces;

namespace GalbeRio.Droid.DependencyService
{
	public class GPSLocationDependencyService : IAndroidGPSLocationDependecyService
	{
		/// <summary>
		/// Request code passed with the permission request; the activity's permission result uses
		/// it to tell this request apart.
		/// </summary>
		const int RequestLocationId = 0;

		readonly string[] PermissionsLocation =
 {
  Manifest.Permission.AccessCoarseLocation,
  Manifest.Permission.AccessFineLocation
};

		public GPSLocationDependencyService()
		{

		}

		async Task GetLocationPermissionAsync()
		{
			if (MainActivity.CurrentActivity.CheckSelfPermission(Manifest.Permission.AccessFineLocation) == Permission.Granted)
			{
				return;
			}

			// When a rationale should be shown, the method returns without asking, so no
			// permission dialog appears in that case.
			if (MainActivity.CurrentActivity.ShouldShowRequestPermissionRationale(Manifest.Permission.AccessFineLocation))
			{
				return;
			}

			MainActivity.CurrentActivity.RequestPermissions(PermissionsLocation, RequestLocationId);
		}

		async Task GetLocationAsync()
		{
			try
			{
				var locator = CrossGeolocator.Current;
				// The value is in meters, so any fix within about 100 meters is acceptable.
				locator.DesiredAccuracy = 100; //100 meters
				var Position = await locator.GetPositionAsync();
			}
			catch (Exception ex)
			{

			}

		}

		async Task IAndroidGPSLocationDependecyService.CheckLocationPermissionAsync()
		{
			try
			{
				// Runtime permissions only exist from Marshmallow (API 23), so older versions can
				// query the locator right away.
				if (Build.VERSION.SdkInt < BuildVersionCodes.M)
				{
					await GetLocationAsync();
					return;
				}

				await GetLocationPermissionAsync();
			}
			catch (Exception ex)
			{
				Console.WriteLine("TryGetLocationAsync Exception : {0}", ex.Message);
			}
		}
	}
}
