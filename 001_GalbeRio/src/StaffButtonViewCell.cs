/*
 * Builds a list cell holding a full-width button with a hidden activity indicator drawn over it.
 * Each tap hands the cell's key, the button and the indicator to the IStaffButtonCell page, which
 * can then show progress inside this row.
 */
using System;
using Xamarin.Forms;
using GalbeRio.CustomControls;
using GalbeRio.Helpers;

namespace GalbeRio
{
    public class StaffButtonViewCell : ViewCell
    {
        public StaffButtonViewCell(string key, string buttonText, IStaffButtonCell page)
        {
            var button = new CustomButton
            {
                Text = buttonText,
                BackgroundColor = App.BlueGreenBgColor,
                FontSize = Utils.GetFontSize(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40,
                TextColor = Color.White,
            };

            var activityIndicator = new ActivityIndicator
            {
                Color = App.GrayBgColor,
                HeightRequest = 50,
                WidthRequest = 50,
                VerticalOptions = LayoutOptions.Center,
                IsVisible = false
            };

            button.Clicked += (object sender, EventArgs e) =>
            {
                // With no page given, a tap does nothing.
                if (page == null)
                    return;

                // Passing the button and indicator lets the handler change them directly without
                // searching the cell.
                page.OnValueTapped(key, button, activityIndicator);
            };

            var relativeLayout = new RelativeLayout();
            relativeLayout.Padding = new Thickness(10, 3, 10, 3);
            relativeLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            relativeLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            relativeLayout.Children.Add(button, Constraint.Constant(0), Constraint.Constant(0),
                                          Constraint.RelativeToParent(parent => parent.Width),
                                          Constraint.RelativeToParent(parent => parent.Height));

            // The indicator is added after the button, so it draws on top. It starts hidden.
            relativeLayout.Children.Add(activityIndicator, Constraint.Constant(0.33), Constraint.Constant(0.33),
                                              Constraint.RelativeToParent(parent => parent.Width),
                                              Constraint.RelativeToParent(parent => parent.Height));


            // The row height is fixed at 44 units. The layout padding and the view margin each add
            // 3 units above and below the button.
            Height = 44;
            View = relativeLayout;

            View.Margin = new Thickness(10, 3, 10, 3);
        }
    }
}
