/*
 * Tints the magnifier icon of CustomSearchBar black. It finds the framework's search_mag_icon view
 * inside the native SearchView and applies a color filter to it.
 */
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using GalbeRio.Droid.CustomRenderer;
using GalbeRio.CustomControls.Control;

[assembly: ExportRenderer(typeof(CustomSearchBar), typeof(CustomSearchBarRenderer))]
namespace GalbeRio.Droid.CustomRenderer
{
    public class CustomSearchBarRenderer : SearchBarRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.SearchBar> e)
        {
            base.OnElementChanged(e);

            var searchView = Control as Android.Widget.SearchView;

            if (searchView == null)
                return;

            // GetIdentifier returns 0 when the framework has no such id, so the lookup and tint
            // run only when the id exists. SrcIn keeps the icon's shape and replaces its colors
            // with black.
            var magImage = searchView.Resources.GetIdentifier("android:id/search_mag_icon", null, null);
            if (magImage > 0)
            {
                var searchImage = searchView.FindViewById(magImage) as Android.Widget.ImageView;
                searchImage.SetColorFilter(Android.Graphics.Color.Black, PorterDuff.Mode.SrcIn);
            }
        }
    }
}
