/*
 * Builds a cell with a "Notes" heading above a white, 150-unit-tall editor prefilled with the
 * given text. The editor is exposed through NoteEditor so the owning page can read back what was
 * typed.
 */
using Xamarin.Forms;

namespace GalbeRio.CustomControls.ViewCell
{
    public class TimesheetNoteViewCell : Xamarin.Forms.ViewCell
    {
        /// <summary>
        /// Only the cell assigns this property; callers read its Text after editing.
        /// </summary>
        public Editor NoteEditor { get; private set; }

        public TimesheetNoteViewCell(string noteText)
        {
            var innerLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(15, 5),
            };

            var label = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 15,
                Text = "Notes"
            };

            NoteEditor = new Editor
            {
                Text = noteText,
                FontSize = 15,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                HeightRequest = 150,
            };

            innerLayout.Children.Add(label);
            innerLayout.Children.Add(NoteEditor);

            View = innerLayout;
        }
    }
}
