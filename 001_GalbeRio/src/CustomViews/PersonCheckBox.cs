/*
 * Horizontal row with a checkbox image followed by a truncated text label. The check and unCheck
 * methods update the IsChecked flag and swap the image between "checked.png" and "unchecked.png".
 */
using Xamarin.Forms;

namespace GalbeRio.CustomViews
{
	public class PersonCheckBox: ContentView
	{
        /// <summary>
        /// Computed once for all instances: 16 on Android and 12 on any other platform.
        /// </summary>
        static double fontSize = Device.RuntimePlatform == "Android"? 16: 12;

		Label lblText;
		Image image;
		/// <summary>
		/// Public field: assigning it directly leaves the image unchanged, so check and unCheck are
		/// the calls that keep the flag and the image in step.
		/// </summary>
		public bool IsChecked;
		public PersonCheckBox(string checkBoxLabel)
		{
            // FillAndExpand lets the label take the row's remaining width, and TailTruncation ends
            // a long name with an ellipsis instead of wrapping it.
            lblText = new Label 
			{ 
				FontSize = fontSize, 
				HorizontalOptions = LayoutOptions.FillAndExpand, 
                VerticalOptions = LayoutOptions.FillAndExpand, 
				VerticalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.TailTruncation,
			}; 
			image = new Image ();
			Resources = new ResourceDictionary ();
			Resources.Add ("ImageName","unchecked.png");
			IsChecked = false;
			var b = Resources ["ImageName"];
			image.Source = ImageSource.FromFile ("unchecked.png");
			var thisLayout = new StackLayout() 
			{
				Orientation = StackOrientation.Horizontal,
				Children = 
				{
					image,
                    lblText,                            					
				}
			};
			lblText.Text = checkBoxLabel;
			Content = thisLayout;
		}

		public void check()
		{
			// Calling this when already checked just sets the same state again.
			IsChecked = true;
			image.Source = ImageSource.FromFile ("checked.png");
		}
		public void unCheck()
		{
			IsChecked = false;
			image.Source = ImageSource.FromFile ("unchecked.png");
		}
	}
}
