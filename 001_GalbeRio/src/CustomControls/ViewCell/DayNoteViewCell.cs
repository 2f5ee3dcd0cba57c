/*
 * Builds a day-notes cell containing a caption, a white multi-line editor, and a row that holds a
 * "Visible to Staff" switch and a character counter. The editor's TextChanged handler caps the
 * text at restrictCount characters and writes the current length into the counter label. That
 * label is created by CreateTogglerGrp, which the constructor calls after wiring the handler and
 * before the cell is shown.
 */
using GalbeRio.CustomViews;
using GalbeRio.Helpers;
using Xamarin.Forms;

namespace GalbeRio.CustomControls.ViewCell
{
    public class DayNoteViewCell : Xamarin.Forms.ViewCell
    {
        StackLayout layout;
		/// <summary>
		/// This is the maximum note length. The counter text repeats the same limit as the literal
		/// "/300".
		/// </summary>
		int restrictCount = 300;
		int textCount;
		Label textCounter;

		public DayNoteViewCell()
		{
            layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = 10
            };
			Label dayNotesLabel = new Label
			{
                VerticalTextAlignment = TextAlignment.Center,
				FontSize = Utils.GetFontSize(),
                Text = "Day Notes",
                TextColor = Color.Black
			};
			layout.Children.Add(dayNotesLabel);

            Editor notes = new PlaceholderEditor
            {
                FontSize = 15,
				HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,

            };

            notes.TextChanged += (sender, e) =>
            {
                string text = notes.Text;
                
                // Only the last character is dropped. For example, typing a 301st character brings
                // the text back to 300, and setting notes.Text re-enters this handler with the
                // shorter text.
                if (text.Length > restrictCount )
				{
					text = text.Remove(text.Length - 1);
					notes.Text = text;
				}

                // The counter shows the length after trimming, for example "300/300" at the limit.
                textCounter.Text = text.Length.ToString() + "/300";

			};

			layout.Children.Add(notes);

			// textCount only seeds the counter's starting "0/300". The handler uses the live text
			// length instead.
			textCount = 0;
			CreateTogglerGrp();

            View = layout;
		}

		private void CreateTogglerGrp()
		{
			var togglerGrp = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand
					
			};

			Label label = new Label { Text = "Visible to Staff", FontSize = Utils.GetFontSize(), TextColor = Color.Black, VerticalTextAlignment = TextAlignment.Center };
			togglerGrp.Children.Add(label);

			Switch evenOdd = new Switch();
			// The switch starts on.
			evenOdd.IsToggled = true;

			evenOdd.Toggled += (sender, e) => {
			};

			togglerGrp.Children.Add(evenOdd);

			// The counter is pushed to the row's right end by EndAndExpand.
			textCounter = new Label
			{
				Text = textCount.ToString() + "/300",
				HorizontalOptions = LayoutOptions.EndAndExpand,
				TextColor = Color.Black,
				FontSize = Utils.GetFontSize(),
				VerticalTextAlignment = TextAlignment.Center
			};

            togglerGrp.Children.Add(textCounter);

			layout.Children.Add(togglerGrp);
		}

    }
}
