using Xamarin.Forms;

namespace GalbeRio.CustomControls.ViewCell
{
    /// <summary>
    /// Derives from ContentView, not ViewCell, and shows fixed "Mon" and "22" text.
    /// </summary>
    public class DateViewCell : ContentView
    {
        StackLayout layout;

        public DateViewCell()
        {
            layout = new StackLayout();
            layout.HeightRequest = 100;
            layout.WidthRequest = 100;
                
            layout.Orientation = StackOrientation.Vertical;

            Label dayOfWeek = new Label
            {
                Text = "Mon",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            layout.Children.Add(dayOfWeek);

            Label date = new Label
            {
                Text = "22",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            layout.Children.Add(date);
       
            // The stack is assigned as this view's content.
            Content = layout;
        }
    }
}
