/*
 * Builds view cells through the base renderer while keeping the most recently created native cell
 * view; property changes are passed to the base unchanged.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using GalbeRio.Droid.CustomRenderer;

namespace GalbeRio.Droid.CustomRenderer
{
    public class CustomViewCellRenderer : ViewCellRenderer
    {
        /// <summary>
        /// Overwritten by every GetCellCore call, so with several cells it holds only the last one
        /// built, not one per cell.
        /// </summary>
        global::Android.Views.View _cellCore;

        protected override global::Android.Views.View GetCellCore(Cell item, global::Android.Views.View convertView, ViewGroup parent, Context context)
        {
            _cellCore = base.GetCellCore(item, convertView, parent, context);
            return _cellCore;
        }

        protected override void OnCellPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnCellPropertyChanged(sender, args);
        }
    }
}
