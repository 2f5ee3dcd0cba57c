/*
 * Builds a modal page that asks the user which of their shifts is the correct one. The page is a
 * RelativeLayout holding, in order, a close image, a stack with a title and a "None of these"
 * button, an activity indicator and a "Loading ..." view. The view model is the binding context,
 * and busy state is set through setViewModelIsBusy. Each time the page appears, it dismisses
 * itself if isPopNeeded is true. The button checks GPS and, when it is off, pushes an error page
 * through the navigation service from DependencyService. InitializeShiftLayout turns one
 * EmployeeShiftModel into a card showing its date, times, position and location.
 */
using System;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using GalbeRio.Common.Models;
using GalbeRio.CustomControls;
using GalbeRio.CustomNavigationService;
using GalbeRio.Helpers;
using GalbeRio.Views.Common.MobileTimeClock;

namespace GalbeRio.Views.Common
{
    public class MobileTimeClockConflictSchedulePage : CustomContentPage
    {
        IBackgroundTasks backgroundTasks;
        /// <summary>
        /// Public flag read on every Appearing; while true, showing the page makes it close itself
        /// at once.
        /// </summary>
        public bool isPopNeeded;
        /// <summary>
        /// Static, so one Color instance is shared by every page of this type; it colors the whole
        /// root layout.
        /// </summary>
        private static Color backgroundColor = Color.FromHex("#F2F2F5");
        public StackLayout mainStackLayout;
        MobileTimeClockConflictScheduleViewModel viewModel;

        INavigationService _navigationService;
        public MobileTimeClockConflictSchedulePage(IBackgroundTasks backgroundTasks)
        {
            // The view model receives this page in its constructor and is stored both in the field
            // and as BindingContext in one statement.
            BindingContext = viewModel = new MobileTimeClockConflictScheduleViewModel(this);
            this.backgroundTasks = backgroundTasks;
            // Subscribing to Appearing, rather than running the check once in the constructor,
            // makes the isPopNeeded test repeat each time the page comes back into view.
            Appearing += ViewWillAppear;

            // Resolved once per page; the button handler uses it to push the error page modally.
            _navigationService = DependencyService.Get<INavigationService>();

            // The 100-point top margin keeps the title below the close image, which sits at a y of
            // 20 or 40.
            mainStackLayout = new StackLayout
            {
                Margin = new Thickness(20, 100, 20, 20),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Spacing = 30,
            };
            mainStackLayout.Children.Add(InitializeTitleLabel());
            mainStackLayout.Children.Add(InitializeActionButton());

            var rlayout = new RelativeLayout
            {
                BackgroundColor = backgroundColor
            };
            // The close image is a 20 by 20 box placed 40 points from the right edge, which leaves
            // a 20-point margin; on a 375-wide parent it sits at x 335. It is lower on iOS (y 40)
            // than elsewhere (y 20).
            rlayout.Children.Add(
                InitializeCloseImageButton(),
                Constraint.RelativeToParent((parent) => { return parent.Width - 40;}),
                    Constraint.Constant(Device.RuntimePlatform == "iOS" ? 40 : 20), 
                    Constraint.Constant(20),
                Constraint.Constant(20)
            );
            rlayout.Children.Add(
                mainStackLayout,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) =>
                         {
                             return parent.Width;
                         }),
                Constraint.RelativeToParent((parent) =>
                         {
                             return parent.Height;
                         })
            );
            // Later children of a RelativeLayout draw over earlier ones, so the indicator and then
            // the loading view cover the stack and the close image.
            rlayout.Children.Add(GetActivityIndicator(),
                Constraint.Constant(0.33),
                Constraint.Constant(0.33),
                Constraint.RelativeToParent((parent) =>
                         {
                             return parent.Width;
                         }),
                Constraint.RelativeToParent((parent) =>
                         {
                             return parent.Height;
                         })
            );
            // Added last, so this full-page "Loading ..." view is the top-most child.
            rlayout.Children.Add(InitializeEmptyView("Loading ..."),
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) =>
                         {
                             return parent.Width;
                         }),
                Constraint.RelativeToParent((parent) =>
                         {
                             return parent.Height;
                         })
            );
            // The page starts out not busy once its layout is built.
            viewModel.setViewModelIsBusy(false);
            this.Content = rlayout;
        }

        void ViewWillAppear(object sender, EventArgs e) {
            // The pop is posted to the main thread, so it runs after the Appearing handler
            // returns; false pops without animation.
            Device.BeginInvokeOnMainThread(async () =>
            { 
                if (isPopNeeded) {
                    await Navigation.PopModalAsync(false);
                }
            });
        }

        Label InitializeTitleLabel()
        {
            // The title uses the shared base size from Utils.GetFontSize, plus 2 points.
            return new Label()
            {
                FontSize = Utils.GetFontSize() + 2,
                Text = "Which is your correct shift?",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                FontAttributes = FontAttributes.Bold
            };
        }

        /// <summary>
        /// Builds a white card 100 points high with star columns in a 1:2 ratio, so on a 300-wide
        /// card the date gets 100 and the shift details get 200.
        /// </summary>
        Grid InitializeShiftLayout(EmployeeShiftModel shiftModel)
        {
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 100,
                BackgroundColor = Color.White,
                ColumnDefinitions = 
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) }
                    }
            };

            var dateLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            // The month and day both come from StartTime only, so for a shift starting on 5 March
            // the labels read "Mar" and "05" (the month text follows the current culture).
            var monthLabel = new Label
            {
                Text = shiftModel.StartTime.ToString("MMM"),
                FontSize = Utils.GetFontSize() + 10,
                HorizontalTextAlignment = TextAlignment.Center
            };
            var dayLabel = new Label
            {
                Text = shiftModel.StartTime.ToString("dd"),
                FontSize = Utils.GetFontSize() + 2,
                HorizontalTextAlignment = TextAlignment.Center
            };

            dateLayout.Children.Add(monthLabel);
            dateLayout.Children.Add(dayLabel);

            var shiftInfoLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            // Shows the range as "start - end", each side formatted by Utils.GetTimeDisplayText.
            var shiftTimeLabel = new Label
            {
                Text = string.Format("{0} - {1}", Utils.GetTimeDisplayText(shiftModel.StartTime),
                                   Utils.GetTimeDisplayText(shiftModel.EndTime)),
                TextColor = Color.FromHex("#484848"),
                FontSize = Utils.GetFontSize()
            };

            var positionLabel = new Label
            {
                Text = shiftModel.PositionName,
                TextColor = Color.FromHex("#B5B4B5"),
                FontSize = Utils.GetFontSize() - 1
            };

            var locationLabel = new Label
            {
                Text = shiftModel.LocationName,
                TextColor = Color.FromHex("#B5B4B5"),
                FontSize = Utils.GetFontSize() - 2
            };

            shiftInfoLayout.Children.Add(shiftTimeLabel);
            shiftInfoLayout.Children.Add(positionLabel);
            shiftInfoLayout.Children.Add(locationLabel);

            // The date stack goes in column 0 and the details in column 1, both in the single row.
            grid.Children.Add(dateLayout, 0, 0);
            grid.Children.Add(shiftInfoLayout, 1, 0);
			var tapGestureRecognizer = new TapGestureRecognizer();
			grid.GestureRecognizers.Add(tapGestureRecognizer);
            return grid;
        }

        CustomButton InitializeActionButton()
        {
            var customActionButton = new CustomButton
            {
                Text = "None of these",
                BackgroundColor = Color.White,
                TextColor = Color.Red,
                HeightRequest = 50,
                FontSize = Utils.GetFontSize() + 2,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };

            customActionButton.Clicked += async (object sender, EventArgs e) =>
            {
                // Busy is set before the awaited GPS check, so the page shows as busy while that
                // check is pending.
                viewModel.setViewModelIsBusy(true);
                // A new GeolocatorManager is created on every click.
                GeolocatorManager geolocationManager = new GeolocatorManager();
                bool isGPSEnabled = await geolocationManager.IsGPSEnabledAsync();

                // When GPS is off, the error page is pushed with the UnscheduledShifts status and
                // the handler returns. Busy is cleared on this path before the push.
                if (!isGPSEnabled)
                {
                    viewModel.setViewModelIsBusy(false);
                    await _navigationService.PushModalAsync(new MobileTimeClockErrorPage(MobileTimeClockErrorType.GPSNotEnabled, TimeClockStatus.UnscheduledShifts));
                    return;
                }
            };
            return customActionButton;
        }

        Image InitializeCloseImageButton()
        {
            var closeImage = new Image
            {
                Source = "icon_close.png"
            };
            var tapGestureRecognizer = new TapGestureRecognizer();
            // A tap pops this modal with the default animation, unlike the unanimated pop in
            // ViewWillAppear.
            tapGestureRecognizer.Tapped += async (sender, e) =>
            {
                await Navigation.PopModalAsync();
            };

            closeImage.GestureRecognizers.Add(tapGestureRecognizer);
            return closeImage;
        }
    }
}
