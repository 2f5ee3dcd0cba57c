/*
 * Declares a TableView subtype that adds no members; its constructor only calls the base
 * constructor.
 */
using Xamarin.Forms;

namespace GalbeRio.CustomViews
{
    public class CustomNonSelectableTableView : TableView
    {
        public CustomNonSelectableTableView() : base()
        {
        }
    }
}
