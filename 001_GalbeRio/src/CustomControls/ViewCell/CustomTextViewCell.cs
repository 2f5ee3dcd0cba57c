/*
 * Builds a row that cannot be tapped and shows the given text in black at the app's font size,
 * inside a 10-unit margin.
 */
using GalbeRio.Helpers;
using Xamarin.Forms;

namespace GalbeRio.CustomControls.ViewCell
{
    public class CustomTextViewCell : Xamarin.Forms.ViewCell
    {
        public CustomTextViewCell(string textCell)
        {
            // Disabling the cell stops the list from selecting or tapping this row.
            IsEnabled = false;

            StackLayout cellWrapper = new StackLayout {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Margin = 10,
			};


			Label label = new Label {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				TextColor = Color.Black,
				FontSize = Utils.GetFontSize(),
				Text = textCell
			};
			
			cellWrapper.Children.Add(label);

			View = cellWrapper;
        }
    }
}
