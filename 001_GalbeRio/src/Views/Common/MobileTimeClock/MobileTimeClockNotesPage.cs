/*
 * Shows a modal editor prefilled with existing notes and hands the edited text back through a
 * callback. The constructor stacks a title, a bordered editor and a save button. It then layers a
 * background, a close icon and that stack in a relative layout. Saving invokes the callback with
 * the editor's text and then pops the modal. The close icon only pops, so any edits are dropped.
 */
using System;

using Xamarin.Forms;

using GalbeRio.CustomControls;

using GalbeRio.Helpers;

using XFShapeView;

namespace GalbeRio.Views.Common.MobileTimeClock
{
    public class MobileTimeClockNotesPage : CustomContentPage
    {
        StackLayout mainStackLayout;
        /// <summary>
        /// Receives the saved text; it is invoked only from the save button. It must be non-null,
        /// since it is invoked without a check.
        /// </summary>
        Action<string> notesCallBack;
        /// <summary>
        /// Stored as a field so the save handler can read the editor's current text after the user
        /// edits it.
        /// </summary>
        Editor notesTextView;

        public MobileTimeClockNotesPage(string notes,Action<string> notesCallBack)
        {
            this.notesCallBack = notesCallBack;

            // The 100-unit top margin keeps the title below the close icon, whose bottom edge is
            // at most at y = 60 (40 + 20 on iOS).
            mainStackLayout = new StackLayout
            {
                Margin = new Thickness(20, 100, 20, 20),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Spacing = 30,
            };

            mainStackLayout.Children.Add(InitializeTitleLabel());
            mainStackLayout.Children.Add(InitializeNotesTextBox(notes));
            mainStackLayout.Children.Add(InitializeActionButton());

            var relativeLayout = new RelativeLayout();
            // Instead of an aspect setting, the image is enlarged by a 1.4 scale, so it draws
            // beyond its page-sized bounds.
            var bgImage = new Image
            {
                Source = "guardhouse_bg.png",
                Scale = 1.4,
            };

            relativeLayout.Children.Add(bgImage,
                    Constraint.Constant(0),
                    Constraint.Constant(0),
                    Constraint.RelativeToParent((parent) => { return parent.Width; }),
                    Constraint.RelativeToParent((parent) => { return parent.Height; })
                );

            relativeLayout.Children.Add(InitializeCloseImageButton(),
                Constraint.RelativeToParent((parent) => { return parent.Width - 40; }),
                Constraint.Constant(Device.RuntimePlatform == Device.iOS ? 40 : 20),
                Constraint.Constant(20),
                Constraint.Constant(20));

            // The stack is added last, so it draws above the background and the close icon across
            // the full page.
            relativeLayout.Children.Add(mainStackLayout,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => parent.Width),
                Constraint.RelativeToParent((parent) => parent.Height));

            Content = relativeLayout;
        }

        Label InitializeTitleLabel()
        {
            var label = new Label()
            {
				FontSize = Utils.GetFontSize() + 2,
                Text = "Notes"
            };
            label.HorizontalOptions = LayoutOptions.Start;
            label.VerticalOptions = LayoutOptions.Start;
            label.FontAttributes = FontAttributes.Bold;
            label.TextColor = Color.White;

            return label;
        }

        /// <summary>
        /// Wraps the editor in a box shape with a 1-unit black border. Its text is black on iOS and
        /// white elsewhere.
        /// </summary>
        ShapeView InitializeNotesTextBox(string text)
        {
            this.notesTextView = new Editor()
            {
                Text = text,
                HorizontalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = 150,
                TextColor = Device.RuntimePlatform == Device.iOS ? Color.Black : Color.White,
            };

            var notesRowLayout = new ShapeView
            {
                ShapeType = ShapeType.Box,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                BorderColor = Color.Black,
                BorderWidth = 1,
                Content = notesTextView
            };

            return notesRowLayout;
        }

        CustomButton InitializeActionButton()
        {
            var actionButton = new CustomButton
            {
                Text = "Save note",
                BackgroundColor = App.BlueGreenBgColor,
				TextColor = Color.White,
                HeightRequest = 50,
                FontSize = Utils.GetFontSize()+2,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
            };
            // The callback runs before the pop, so the caller already holds the new text when this
            // page closes.
            actionButton.Clicked += async (sender, e) =>
             {
                 notesCallBack.Invoke(notesTextView.Text);
                 await Navigation.PopModalAsync();
             };

            return actionButton;
        }

        Image InitializeCloseImageButton()
        {
            var closeImageButton = new Image
            {
                Source = "icon_close.png"
            };

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            // Closing pops the page without invoking the callback, so the caller keeps its
            // previous notes.
            tapGestureRecognizer.Tapped += async (sender, e) =>
            {
                await Navigation.PopModalAsync();
            };
            closeImageButton.GestureRecognizers.Add(tapGestureRecognizer);

            return closeImageButton;
        }
    }
}
