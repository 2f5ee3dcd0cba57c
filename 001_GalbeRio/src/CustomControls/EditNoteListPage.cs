/*
 * A CustomContentPage subclass whose empty constructor adds nothing of its own.
 */
using GalbeRio.Views;
using Xamarin.Forms;

namespace GalbeRio.CustomControls
{
    public class EditNoteListPage : CustomContentPage
    {
        public EditNoteListPage()
        {
    }
    }
}
