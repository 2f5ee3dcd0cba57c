/*
 * Builds a one-row cell that pairs a title label with a right-aligned entry holding message. The
 * entry can be edited only when isEnabled is true. Widths are split from the display width: on
 * Android the entry takes dynamicFactor and the label the rest, and on other platforms the label
 * takes 0.45 and the entry 0.55.
 */
using Xamarin.Forms;
using GalbeRio.CustomControls.Control;
using GalbeRio.Helpers;

namespace GalbeRio.CustomControls.ViewCell
{
    public class EditTimesheetViewCell : Xamarin.Forms.ViewCell
    {
        StackLayout layout;

        /// <summary>
        /// isEnabled defaults to false, so callers get a read-only value unless they ask otherwise.
        /// </summary>
        public EditTimesheetViewCell(string title, string message, bool isEnabled = false)
        {
			layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            // On Android, dynamicFactor is the entry's share of the display width and the label
            // takes the rest, e.g. 0.25 of the display width for the entry on screens up to 720.
            var dynamicFactor = 0.0;
			// The screen-width test runs on every platform, but only the Android width choices use
			// its result. For example, a width of 1080 gives the entry 0.15 and the label 0.85.
			if(App.AndroidScreenWidth > 720){
				dynamicFactor = 0.15;
			} else {
				dynamicFactor = 0.25;
			}

			Label label = new Label
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = Utils.GetFontSize(),
				Text = title,
				Margin = new Thickness(15, 10, 10, 10),
                WidthRequest = Device.RuntimePlatform == "Android" ? App.DisplaySettings.GetWidth() * (1 - dynamicFactor) : App.DisplaySettings.GetWidth() * 0.45
			};
			layout.Children.Add(label);

			// The entry's 15-unit right margin mirrors the label's 15-unit left margin.
			CustomEntry content = new CustomEntry
            { TextAlignment = CustomEntryTextAlignment.Right, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, FontSize = Utils.GetFontSize(), Text = message, Margin = new Thickness(0, 0, 15, 0), IsEnabled = isEnabled, HorizontalTextAlignment = TextAlignment.Center, WidthRequest = Device.RuntimePlatform == "Android" ? App.DisplaySettings.GetWidth() * dynamicFactor : App.DisplaySettings.GetWidth() * 0.55 };

			layout.Children.Add(content);
           

            View = layout;
        }
    }
}
