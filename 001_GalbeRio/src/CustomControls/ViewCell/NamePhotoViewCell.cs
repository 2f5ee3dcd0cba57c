/*
 * Builds a fixed-height list row that shows a placeholder user icon next to a bold name. The icon
 * file is picked from the gender code, and the cell binds to itself.
 */
using System;
using Xamarin.Forms;

namespace GalbeRio.CustomControls.ViewCell
{
    public class NamePhotoViewCell : Xamarin.Forms.ViewCell
    {
        public NamePhotoViewCell(string photoUrl, string name, string gender)
        {
            var path = "icon_user.jpg";

            // Only an exact, case-sensitive "F" selects the female icon. Null, empty or any other
            // value, for example "f" or "M", keeps the default icon.
            if (!string.IsNullOrEmpty(gender) && gender.Equals("F"))
            {
                path = "icon_femaleUser.jpg";
            }

            var image = new Image
            {
                Source = path,
                HeightRequest = Device.RuntimePlatform == Device.iOS ? 40 : 50,
                WidthRequest = Device.RuntimePlatform == Device.iOS ? 40 : 50,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Start                
            };

            var txtLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Text = name,
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(10,0,0,0),
            };

            var stackLayout = new StackLayout
            {                
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10,0,0,0),
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                Children = { image, txtLabel },
            };

            // The height is fixed at 60 so the largest icon (50) fits with room to spare.
            Height = 60;
            View = stackLayout;
            BindingContext = this;
        }
    }
}
