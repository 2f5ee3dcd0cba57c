/*
 * Shows toast messages on the current activity, long or short. The toast is posted with
 * RunOnUiThread, so callers on background threads can use it.
 */
using Android.Widget;
using GalbeRio.Interfaces;

namespace GalbeRio.Droid.DependencyService
{
	public class MessageAndroid : IMessage
	{
		public void LongAlert(string message)
		{
			MainActivity.CurrentActivity.RunOnUiThread(() =>
			 {
				 Toast.MakeText(MainActivity.CurrentActivity, message, ToastLength.Long).Show();
			 });
		}

		public void ShortAlert(string message)
		{
			MainActivity.CurrentActivity.RunOnUiThread(() =>
			{
				Toast.MakeText(MainActivity.CurrentActivity, message, ToastLength.Short).Show();
			});
		}
	}
}
