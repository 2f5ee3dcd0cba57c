/*
 * Renders every TextCell and hides those whose Text is null or empty by collapsing the native
 * cell. The cell is set to Gone, its child views are removed, and its minimum height and padding
 * are zeroed.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using GalbeRio.Droid.CustomRenderer;

using galbeRioAndroid = GalbeRio.Droid;

[assembly: ExportRenderer(typeof(TextCell), typeof(TableSectionHeaderRenderer))]
namespace GalbeRio.Droid.CustomRenderer
{
    public class TableSectionHeaderRenderer : TextCellRenderer
    {
        protected override global::Android.Views.View GetCellCore(Cell item, global::Android.Views.View convertView, ViewGroup parent, Context context)
        {
            // A Gone view has already lost its children, so reusing it would give a cell with text
            // nothing to show; passing null makes the base build a fresh view.
            if (convertView != null && convertView.Visibility == ViewStates.Gone)
            {
                convertView = null;
            }
            var cell = base.GetCellCore(item, convertView, parent, context);

            var view = cell as ViewGroup;

            if (string.IsNullOrEmpty((item as Xamarin.Forms.TextCell).Text))
            {
                view.Visibility = ViewStates.Gone;
                //Use this if you want to remove always the line and don't want to use the separator properties
                while (view.ChildCount > 0)
                {
                    view.RemoveViewAt(0);
                }


                //This one is required to deal with recyclng
                view.SetMinimumHeight(0);
                view.SetPadding(0, 0, 0, 0);
            }
            return cell;
        }
    }
}
