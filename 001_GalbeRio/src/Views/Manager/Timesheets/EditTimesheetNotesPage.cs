/*
 * Shows an existing timesheet note for editing, laid out like the add note page but prefilled with
 * the note's text. The page saves and deletes nothing itself. The Save Note button and the Delete
 * toolbar item forward the note object to the IEditTimeSheetNotePage given to the constructor, and
 * save also sends the current editor text. Because both calls are null-conditional, both actions
 * do nothing when that page is null.
 */
using Xamarin.Forms;
using GalbeRio.Common.Models;
using GalbeRio.CustomControls;
using GalbeRio.CustomViews;
using GalbeRio.Helpers;
using Color = Xamarin.Forms.Color;
using GalbeRio.Common;
using XFShapeView;

namespace GalbeRio.Views.Manager.Timesheets
{
    public class EditTimesheetNotesPage : BaseContentPage
    {
        /// <summary>
        /// The note passed in, handed back unchanged to the callbacks so the receiver knows which
        /// note to update or delete.
        /// </summary>
        TimeSheetNote timeSheetNote;
        /// <summary>
        /// Receiver of the save and delete actions; may be null.
        /// </summary>
        IEditTimeSheetNotePage page;
        Editor notesTextView;

        public EditTimesheetNotesPage(TimeSheetNote timeSheetNote, IEditTimeSheetNotePage page)
        {
            this.Title = "Timesheet Note";
            this.timeSheetNote = timeSheetNote;
            this.page = page;

            var stackLayout = new StackLayout()
            {
                Padding = 20,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Spacing = 30,
            };

            stackLayout.Children.Add(InitializeTitleLabel());
            // timeSheetNote is dereferenced here, so a null note throws during construction.
            stackLayout.Children.Add(InitializeNotesTextBox(timeSheetNote.Note));
            stackLayout.Children.Add(InitializeSaveButton());

            // A toolbar item with no icon; its lambda reads the field, so it passes the same note
            // that was given to the constructor.
            this.ToolbarItems.Add(new ToolbarItem("Delete", null, () => { page?.DeleteButtonDidTapped(this.timeSheetNote); }));

            this.Content = stackLayout;
        }

        Label InitializeTitleLabel()
        {
            return new Label
            {
                FontSize = Utils.GetFontSize() + 2,
                Text = "Notes",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                FontAttributes = FontAttributes.Bold
            };
        }

        ShapeView InitializeNotesTextBox(string text)
        {
            notesTextView = new Editor
            {
                Text = text,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 150
            };

            return new ShapeView
            {
                ShapeType = ShapeType.Box,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                BorderColor = Color.Black,
                BorderWidth = 1,
                Content = notesTextView
            };
        }

        CustomButton InitializeSaveButton()
        {
            var signInButton = new CustomButton
            {
                Text = "Save Note",
                BackgroundColor = Color.FromHex("#102840"),
                TextColor = Color.White,
                FontSize = Utils.GetFontSize() - 2,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40,
                BorderRadius = 20
            };

            // The text is read when the button is clicked, so the receiver gets the edited text
            // rather than the original; this page never changes the note object.
            signInButton.Clicked += (sender, e) =>
            {
                page?.SaveButtonDidTapped(timeSheetNote, notesTextView.Text);
            };

            return signInButton;
        }
    }
}
