/*
 * Shows a non-cancelable alert built from the static TITLE and MESSAGE that
 * MyFirebaseMessagingService sets before the tap. Pressing OK reports MESSAGE_ID as "read" through
 * MyFirebaseMessagingService.UpdateStatus, closes this activity and opens MainActivity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using GalbeRio.Client;
using GalbeRio.Core.Models.DTO;

namespace GalbeRio.Droid
{
	[Activity(Label = "Guardhouse", Icon = "@drawable/icon", Theme = "@style/MyTheme",
		ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation,
		ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Exported = true)]
	public class NotificationActivity : FormsAppCompatActivity
	{
		static NotificationActivity instance;

		public static string TITLE;
		public static string MESSAGE;
		/// <summary>
		/// Holds 0 until a roster message with a parsable ID sets it.
		/// </summary>
		public static int MESSAGE_ID;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			this.SetContentView(Resource.Layout.Notification);

			Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);

			alert.SetTitle(TITLE);
			alert.SetMessage(MESSAGE);
			alert.SetCancelable(false);

			// The alert cannot be dismissed without OK, so leaving always reports the read status
			// first.
			alert.SetPositiveButton("OK", (senderAlert, args) =>
			{
				MyFirebaseMessagingService.UpdateStatus(MESSAGE_ID, "read");
				this.Finish();
				StartActivity(typeof(MainActivity));
			});

			alert.Show();
		}
	}
}
