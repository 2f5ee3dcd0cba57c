using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Java.Lang;
using GalbeRio.CustomControls;
using GalbeRio.Droid.CustomRenderer;
using Xamarin.Forms.Platform.Android;

using galbeRioAndroid = GalbeRio.Droid;
using Xamarin.Forms;
using Android.OS;

[assembly: ExportRenderer(typeof(MenuTableView), typeof(MenuTableViewRenderer))]
namespace GalbeRio.Droid.CustomRenderer
{
    /// <summary>
    /// Turns MenuTableView's native ListView into a bottom-anchored list with no dividers, and
    /// gives a ChatTableView element a delegate for scrolling to a row.
    /// </summary>
    public class MenuTableViewRenderer : TableViewRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<TableView> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
                return;


            // Items stack from the bottom, and AlwaysScroll keeps the newest rows in view as rows
            // are added; a zero divider height hides the separators.
            var listView = Control as Android.Widget.ListView;
            listView.StackFromBottom = true;
            listView.TranscriptMode = TranscriptMode.AlwaysScroll;
            listView.Clickable = false;
            listView.DividerHeight = 0;

            // The delegate is set only when the element is a ChatTableView; any other table gets
            // the styling but no scroll hook.
            var tableView = Element as ChatTableView;

            if (tableView != null)
            {
                tableView.ScrollToRowDelegate = new Action<int, int, bool>((itemIndex, sectionIndex, animated) =>
                {
                    this.ScrollToRow(itemIndex, sectionIndex, animated);
                });
            }
        }

        void ScrollToRow(int itemIndex, int sectionIndex, bool animated)
        {
            try
            {
                var listView = Control as Android.Widget.ListView;
                listView.ClearFocus();
                // SetSelection is posted to the list's message queue so it runs after any pending
                // layout, and itemIndex is used as a flat position in the list. Exceptions, such
                // as one from a control that is not a ListView, are caught, and the list stays
                // where it was.
                listView.Post(() =>
                {
                    listView.SetSelection(itemIndex);
                });
            }
            catch (System.Exception)
            {

            }
        }
    }
}
