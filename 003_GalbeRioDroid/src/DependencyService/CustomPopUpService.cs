/*
 * Shows a Xamarin.Forms ContentView inside a native Android AlertDialog and can dismiss it later.
 * ShowDialogView builds a dialog on the current activity and sizes it to half the screen height
 * and 90% of its width. It renders the Forms view to a native ViewGroup at that size and places it
 * in a centered LinearLayout. DismissDialogView closes whatever dialog the shared field holds.
 */
using GalbeRio.Common.Interfaces;
using Android.App;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Views;
using Android.Widget;

namespace GalbeRio.Droid.DependencyService
{
    public class CustomPopUpService : ICustomPopUpService
    {
        /// <summary>
        /// Each ShowDialogView call replaces this, so DismissDialogView only closes the most
        /// recently shown dialog; it does nothing before the first show.
        /// </summary>
        AlertDialog _alertDialog;

        public void DismissDialogView()
        {
            _alertDialog?.Dismiss();
        }

        public void ShowDialogView(ContentView contentView)
        {
            var builder = new AlertDialog.Builder(MainActivity.CurrentActivity);

            _alertDialog = builder.Create();

            LinearLayout customView = new LinearLayout(MainActivity.CurrentActivity);
            LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            customView.SetGravity(GravityFlags.Center);
            customView.LayoutParameters = layoutParams;

            var screenInfo = DeviceDisplay.MainDisplayInfo;

            //height should be 50% and width 90% of the screen
            int height = (int)(screenInfo.Height * 0.5);
            // DeviceDisplay reports pixels. On a 1080 by 2340 display this gives height 1170 and
            // width 972. The casts truncate any fraction.
            int width = (int)(screenInfo.Width * 0.9);

            // The Forms view gets the same size the dialog window is set to below, so its content
            // fills the window.
            ViewGroup viewpop = ConvertFormsToNative(contentView, new Rectangle(0, 0, width, height));
            customView.AddView(viewpop);

            _alertDialog?.SetView(customView);

            //set width and height to dialog
            _alertDialog?.Window?.SetLayout(width, height);

            _alertDialog?.Show();

        }

        /// <summary>
        /// Gets the Android renderer for the Forms view and gives the Forms element and the native
        /// group the same bounds, starting at 0,0 with the given size. This lets the content be
        /// laid out before the dialog displays it.
        /// </summary>
        static ViewGroup ConvertFormsToNative(Xamarin.Forms.View view, Rectangle size)
        {
            IVisualElementRenderer visualElementRenderer = Xamarin.Forms.Platform.Android.RendererFactory.GetRenderer(view);
            var _viewGroup= visualElementRenderer.ViewGroup;
         
            visualElementRenderer.Tracker.UpdateLayout();
            var layoutParams = new ViewGroup.LayoutParams((int)size.Width, (int)size.Height);
            _viewGroup.LayoutParameters = layoutParams;

           

            // Lays out the Forms element to the rectangle so its children get positions matching
            // the native bounds set next.
            view.Layout(size);
            // The native bounds come from size.
            _viewGroup.Layout(0, 0, (int)size.Width, (int)size.Height);

            return _viewGroup;
        }
    }
}
