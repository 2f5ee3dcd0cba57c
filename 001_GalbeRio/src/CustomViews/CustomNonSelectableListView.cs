/*
 * Declares a ListView subtype that adds no members; its constructor only calls the base
 * constructor.
 */
using Xamarin.Forms;

namespace GalbeRio.CustomViews
{
    public class CustomNonSelectableListView : ListView
    {
        public CustomNonSelectableListView() : base()
        {
        }
    }
}
