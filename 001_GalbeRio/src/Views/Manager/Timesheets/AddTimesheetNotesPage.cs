/*
 * Builds in code a page with a bold "Notes" heading, a bordered multi-line editor and an "Add
 * Note" button, stacked vertically. The editor and the button are public fields assigned during
 * construction. A caller therefore reads the typed note from notesTextView and attaches its own
 * Clicked handler to addNotesButton, since the page itself saves nothing.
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
    public class AddTimesheetNotesPage : BaseContentPage
    {
        /// <summary>
        /// Assigned by InitializeNotesTextBox while the constructor runs.
        /// </summary>
        public Editor notesTextView;

        public CustomButton addNotesButton;


        public AddTimesheetNotesPage()
        {
            this.Title = "Add Timesheet Note";

            // Children appear in the order they are added: heading, editor, button.
            var stackLayout = new StackLayout()
            {
                Padding = 20,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Spacing = 30,
            };

            stackLayout.Children.Add(InitializeTitleLabel());
            stackLayout.Children.Add(InitializeNotesTextBox());
            stackLayout.Children.Add(InitializeSaveButton());

            this.Content = stackLayout;
        }

        Label InitializeTitleLabel()
        {
            // The heading is two points above the shared Utils font size, and the button below is
            // two points below it.
            return new Label
            {
                FontSize = Utils.GetFontSize() + 2,
                Text = "Notes",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                FontAttributes = FontAttributes.Bold
            };
        }

        ShapeView InitializeNotesTextBox()
        {
            notesTextView = new Editor
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 150
            };

            // The Editor is wrapped in a box ShapeView to give it a 1-unit black border.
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
            // No Clicked handler is attached here; the caller must add one through this public
            // field.
            addNotesButton = new CustomButton
            {
                Text = "Add Note",
                BackgroundColor = Color.FromHex("#102840"),
                TextColor = Color.White,
                FontSize = Utils.GetFontSize() - 2,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40,
                BorderRadius = 20
            };

            return addNotesButton;
        }
    }
}
