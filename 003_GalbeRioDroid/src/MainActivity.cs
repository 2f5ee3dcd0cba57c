/*
 * Single launcher activity that initialises the platform libraries, loads the Forms App with
 * display settings and the app version, and provides the notification channels used by
 * MyFirebaseMessagingService. It exposes itself through static CurrentActivity, which ClientHelper
 * reads for the version and the static helpers use to start AndroidService. Unhandled exceptions
 * from three sources go to LogUnhandledException, which writes Fatal.log; DisplayCrashReport can
 * show and clear that file in DEBUG builds. Permission results and NFC intents are forwarded to
 * their libraries.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Renderscripts;
using Android.Runtime;
using GalbeRio.Droid.Controllers;
using GalbeRio.Droid.DependencyService;
using Android.Widget;
using FFImageLoading.Forms.Platform;
using Plugin.CurrentActivity;
using Plugin.NFC;
using Quickblox.Sdk.Platform;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using GalbeRio.Common.Constants;
using GalbeRio.Common.Interfaces;
using GalbeRio.Common.Models.AndrideModels;
using GalbeRio.Helpers;
using GalbeRio.IOC;
using GalbeRio.Interfaces;
using ZXing.Net.Mobile.Android;
using ZXing.Net.Mobile.Forms.Android;
using AlertDialog = Android.App.AlertDialog;
using Application = Android.App.Application;
using Debug = System.Diagnostics.Debug;

namespace GalbeRio.Droid
{
	[Activity(Label = "Guardhouse", Icon = "@drawable/icon", Theme = "@style/MyTheme", MainLauncher = true,
		ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,
		ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop, Exported = true)]
	public class MainActivity : FormsAppCompatActivity
	{
		/// <summary>
		/// Set in OnCreate from AndroidDeviceController and null before that; ClientHelper compares
		/// the server version against it.
		/// </summary>
		public Version CurrentAppVersion;

		/// <summary>
		/// Null until the first OnCreate; the static service helpers below dereference it, so
		/// calling them earlier throws.
		/// </summary>
		public static MainActivity CurrentActivity => instance;
		public const string TAG = "MainActivity";
		private static MainActivity instance = null;
		/// <summary>
		/// Request code for the default notification tap intent built in
		/// MyFirebaseMessagingService.
		/// </summary>
		internal static readonly int NOTIFICATION_ID = 100;
		/// <summary>
		/// Request code that OnActivityResult matches to hand a save location to the PDF saver.
		/// </summary>
		internal static readonly int ACTIVITY_RESULT_SAVE_FILE = 200;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			Xamarin.Essentials.Platform.Init(this, bundle);
			ToolbarResource = Resource.Layout.toolbar;
			CrossNFC.Init(this);
			// Assigned before LoadApplication so the App and its startup work can already reach
			// CurrentActivity.
			instance = this;
			AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
			TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;
			AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironmentOnUnhandledException;

			var displayMetrics = Resources.DisplayMetrics;
			App.AndroidScreenWidth = displayMetrics.WidthPixels;
			App.AndroidScreenHeight = displayMetrics.HeightPixels;

            // Forms must be initialised before LoadApplication builds the App below.
            Xamarin.Forms.Forms.Init(this,bundle);

			CachedImageRenderer.Init(true);
			CachedImageRenderer.InitImageViewHandler();
			new SqliteAndroid();

			QuickbloxPlatform.Init();

			DisplaySettings displaySettings = new DisplaySettings();
			CrossCurrentActivity.Current.Activity = this;
			CurrentAppVersion = new AndroidDeviceController().GetApplicationVersion(this);
			ZXing.Net.Mobile.Forms.Android.Platform.Init();
			LoadApplication(new App(displaySettings, CurrentAppVersion));

			// Logs launch extras, such as a push payload copied onto the intent when a
			// notification is tapped.
			if (this.Intent.Extras != null)
			{
				foreach (var key in this.Intent.Extras.KeySet())
				{
					if (key != null)
					{
						// GetString yields null for extras that are not strings, so such values
						// log as empty.
						var value = this.Intent.Extras.GetString(key);
						Android.Util.Log.Debug(TAG, "Key: {0} Value: {1}", key, value);
					}
				}
			}

			PushNotificationBase.ProvideChannel();
			PushNotificationBase.ProvideWelfareCheckChannel();
			PushNotificationBase.ProvideWelfareCheckManagerChannel();

			Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(global::Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);

		}

		/// <summary>
		/// With SingleTop a new intent for the running activity arrives here; only NFC receives it,
		/// base is not called and the Intent property keeps the launch intent.
		/// </summary>
		protected override void OnNewIntent(Intent intent)
		{
			CrossNFC.OnNewIntent(intent);
		}

		private static void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs unobservedTaskExceptionEventArgs)
		{
			LogUnhandledException(new Exception("TaskSchedulerOnUnobservedTaskException", unobservedTaskExceptionEventArgs.Exception));
		}

		private static void AndroidEnvironmentOnUnhandledException(object sender, RaiseThrowableEventArgs args)
		{
			LogUnhandledException(new Exception("AndroidEnvironmentOnUnhandledException", args.Exception));
		}

		private static void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
		{
			// A thrown object that is not an Exception becomes null, giving a wrapper without an
			// inner exception.
			LogUnhandledException(new Exception("CurrentDomainOnUnhandledException", unhandledExceptionEventArgs.ExceptionObject as Exception));
		}

		/// <summary>
		/// WriteAllText overwrites Fatal.log, so only the latest crash is kept; errors are
		/// swallowed because this runs while the app is failing.
		/// </summary>
		internal static void LogUnhandledException(Exception exception)
		{
			try
			{
				var path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "Fatal.log");
				var errorMessage = $"Time: {DateTime.Now}\r\nError: Unhandled Exception\r\n{exception}";

				File.WriteAllText(path, errorMessage);
				Android.Util.Log.Error("Crash Report", errorMessage);
			}
			catch { }
		}

		/// <summary>
		/// Calls to this method are compiled only in DEBUG builds; "Clear" deletes the log, "Close"
		/// leaves it.
		/// </summary>
		[Conditional("DEBUG")]
		private void DisplayCrashReport()
		{
			string dir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
			string errorFilePath = System.IO.Path.Combine(dir, "Fatal.log");
			if (!File.Exists(errorFilePath))
			{
				return;
			}
			var errorMessage = File.ReadAllText(errorFilePath);
			new AlertDialog.Builder(this)
				.SetPositiveButton("Clear", (sender, args) => { File.Delete(errorFilePath); })
				.SetNegativeButton("Close", (sender, args) => { })
				.SetMessage(errorMessage)
				.SetTitle("Crash Report")
				.Show();
		}

		protected override void OnResume()
		{
			base.OnResume();
			// Sends true on every resume; the push service sends false for welfare-check messages.
			MessagingCenter.Send<object, bool>(this, MessagingCenterKey.DashboardLoad.ToString(), true);
			CrossNFC.OnResume();
		}

		/// <summary>
		/// Treats the device as an emulator when the build fingerprint contains any of three
		/// substrings; a null fingerprint means false.
		/// </summary>
		bool IsRunningInEmulator()
		{
			string fingerprint = Android.OS.Build.Fingerprint;
			bool isEmulator = false;
			if (fingerprint != null)
			{
				isEmulator = fingerprint.Contains("vbox") || fingerprint.Contains("generic") || fingerprint.Contains("vsemu");
			}
			return isEmulator;
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
		{
			// Results go to ZXing's handler and Xamarin.Essentials before the base class.
			PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
			Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
			base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			// Only save-file results with data are handled; other results are ignored and the base
			// method is not called.
			if (ACTIVITY_RESULT_SAVE_FILE == requestCode && data != null)
			{
				this.ContentResolver.OpenOutputStream(data.Data);
				var outputstream = this.ContentResolver.OpenOutputStream(data.Data);
				Xamarin.Forms.DependencyService.Get<IPDFSaveAndOpen>().SaveData(outputstream);
			}

		}
		/// <summary>
		/// Each helper starts AndroidService with the notification ID; isUpdate tells adding from
		/// updating, and isCustomer is sent only for updates.
		/// </summary>
		public static void ProvideAddIncidentReportService(int notificationID)
		{
			var intent = new Intent(CurrentActivity, typeof(AndroidService));
			intent.PutExtra("notificationID", notificationID);
			intent.PutExtra("isUpdate", false);
			CurrentActivity.StartService(intent);
		}
		public static void ProvideUpdateIncidentReport(int notificationID, bool isCustomer)
		{
			var intent = new Intent(CurrentActivity, typeof(AndroidService));
			intent.PutExtra("notificationID", notificationID);
			intent.PutExtra("isCustomer", isCustomer);
			intent.PutExtra("isUpdate", true);
			CurrentActivity.StartService(intent);
		}

		/// <summary>
		/// Marks the notification as failed through the updateProgressToFailed extra, passing the
		/// title along.
		/// </summary>
		internal static void UpdateNotificationToFailed(int notificationID, string complianceTitle)
		{
			var intent = new Intent(CurrentActivity, typeof(AndroidService));
			intent.PutExtra("notificationID", notificationID);
			intent.PutExtra("updateProgressToFailed", true);
			intent.PutExtra("complianceTitle", complianceTitle);
			CurrentActivity.StartService(intent);
		}
	}
}
