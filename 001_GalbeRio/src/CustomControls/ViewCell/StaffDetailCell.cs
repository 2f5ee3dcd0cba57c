/*
 * Builds a key–value row for a staff detail list: a fixed-width key label, followed by a value
 * label that fills the rest of the row. When a handler page is given, the value is drawn blue and
 * tapping it calls OnValueTapped with the key. With a null page the value is gray and taps do
 * nothing.
 */
using System;
using Xamarin.Forms;

namespace GalbeRio.CustomControls.ViewCell
{
    public class StaffDetailCell : Xamarin.Forms.ViewCell
    {
        /// <summary>
        /// The width sets the key column, so values line up across rows built with the same width.
        /// </summary>
        public StaffDetailCell(string key, string value, double width, IStaffDetailCell page)
        {
            var keyLbl = new Label
            {
                WidthRequest = width,
                FontSize = 14,
                TextColor = Xamarin.Forms.Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                Text = key,
            };

            var valueLbl = new Label
            {
                FontSize = 14,
                TextColor = page == null ? Xamarin.Forms.Color.Gray : Xamarin.Forms.Color.FromRgb(0, 122, 255),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Text = value
            };

            var stackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 0, 0, 0),
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                Children = { keyLbl, valueLbl },
            };

            var tapper = new TapGestureRecognizer();
            tapper.Tapped += (object sender, EventArgs e) =>
            {
                // The recognizer is attached in every case, so the null check inside the handler
                // is what makes taps do nothing.
                if (page == null) return;
                page.OnValueTapped(key);
            };
            valueLbl.GestureRecognizers.Add(tapper);

            // The row height is fixed at 44 units.
            Height = 44;
            View = stackLayout;
            BindingContext = this;
        }
    }
}
