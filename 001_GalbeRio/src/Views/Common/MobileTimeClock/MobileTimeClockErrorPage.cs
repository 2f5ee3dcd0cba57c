/*
 * Builds a full-screen modal error page for time-clock actions, along with the model that supplies
 * its text. The page is a relative layout holding a background image, a close icon, an OK button
 * and a centered body, and both the icon and the button pop the modal. The title and description
 * labels bind by property name to the model. The model picks its text from the error type and, for
 * distance errors, from the time-clock status. Both values are fixed at construction, so the text
 * never changes after the page is built.
 */
using System;

using Xamarin.Forms;

using GalbeRio.Helpers;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.MobileTimeClock
{
    public class MobileTimeClockErrorPage : CustomContentPage
	{
        MobileTimeClockErrorPageViewModel viewModel;

		public MobileTimeClockErrorPage (MobileTimeClockErrorType errorType, TimeClockStatus timeClockStatus)
		{
            // The same instance is stored in the field and set as binding context, so the body's
            // labels resolve ErrorTitle and ErrorDescription against it.
            BindingContext = viewModel = new MobileTimeClockErrorPageViewModel(errorType, timeClockStatus);

            var relativeLayout = new RelativeLayout();

            var bgImage = new Image
            {
                Source = "guardhouse_bg.png",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFill,
            };

            // The background starts at the origin and takes the parent's full width and height.
            relativeLayout.Children.Add(bgImage,
                    Constraint.Constant(0),
                    Constraint.Constant(0),
                    Constraint.RelativeToParent((parent) => { return parent.Width; }),
                    Constraint.RelativeToParent((parent) => { return parent.Height; })
                );

            // The close icon is a 20x20 box placed 40 units from the right edge, with its top at
            // 40 on iOS and 20 elsewhere. For example, on a 375-wide iOS page it sits at (335,
            // 40).
            relativeLayout.Children.Add(InitializeCloseImageButton(),
                Constraint.RelativeToParent((parent) => { return parent.Width - 40; }),
                Constraint.Constant(Device.RuntimePlatform == Device.iOS ? 40 : 20),
                Constraint.Constant(20),
                Constraint.Constant(20));

            // The OK button is a 100x40 box, centered horizontally (x = width/2 - 50) with its top
            // 80 units above the bottom. For example, on a 400x800 page it lands at (150, 720).
            relativeLayout.Children.Add(InitializeDoneButton(),
                Constraint.RelativeToParent((parent) => { return parent.Width / 2 - 50; }),
                Constraint.RelativeToParent((parent) => { return parent.Height - 80; }),
                Constraint.Constant(100),
                Constraint.Constant(40));

            // The body is added after the buttons and fills the whole page, so it is drawn over
            // them; it is input-transparent so their taps still reach them.
            relativeLayout.Children.Add(InitializeBodyLayout(),
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => parent.Width),
                Constraint.RelativeToParent((parent) => parent.Height));

            Content = relativeLayout;

		}

        /// <summary>
        /// The image acts as a close button: its tap recognizer pops the current modal, which is
        /// the same action the OK button takes.
        /// </summary>
        private Image InitializeCloseImageButton()
        {
            Image closeButton = new Image
            {
                Source = "icon_close.png"
            };

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += async (sender, e) =>
            {
                await Navigation.PopModalAsync();
            };
            closeButton.GestureRecognizers.Add(tapGestureRecognizer);

            return closeButton;
        }

        /// <summary>
        /// The body is centered and pulled up 50 units by its negative top margin. It stacks the
        /// GPS icon, the title and the description in that order.
        /// </summary>
        StackLayout InitializeBodyLayout()
        {
            var bodyStackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 20,
                InputTransparent = true,
                Margin = new Thickness(0, -50, 0, 0)
            };

            var gpsIconImage = new Image
            {
				WidthRequest = 100,
				HeightRequest = 100,
				VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Source = "icon_gps.png"
            };


            // The literal text is only an initial value; the binding set below replaces it with
            // the model's ErrorTitle.
            var errorTitleLabel = new Label
            {
                Text = "CLOCK IN ...",
                FontSize = Utils.GetFontSize() + 2,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = App.BlueGreenBgColor,
            };
            errorTitleLabel.SetBinding(Label.TextProperty, MobileTimeClockErrorPageViewModel.ErrorTitlePropertyName);

            var errorDesLabel = new Label
            {
                FontSize = Utils.GetFontSize(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(40, 0, 40, 0),
                TextColor = Color.White
            };
            errorDesLabel.SetBinding(Label.TextProperty, MobileTimeClockErrorPageViewModel.ErrorDescriptionPropertyName);

            bodyStackLayout.Children.Add(gpsIconImage);
            bodyStackLayout.Children.Add(errorTitleLabel);
            bodyStackLayout.Children.Add(errorDesLabel);

            return bodyStackLayout;
        }

        /// <summary>
        /// The OK button closes the page exactly as the close icon does, so both routes leave the
        /// error screen the same way.
        /// </summary>
        CustomControls.CustomButton InitializeDoneButton()
        {
            var doneButton = new CustomControls.CustomButton
            {
                Text = "OK",
                BackgroundColor = App.BlueGreenBgColor,
				TextColor = Color.White,
                FontSize = Utils.GetFontSize(),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 200,
                BorderRadius = 20
            };
            
            doneButton.Clicked += async (sender, e) =>
            {
                await Navigation.PopModalAsync();
            };
            return doneButton;
        }
    }

    /// <summary>
    /// Supplies the error page's title and description. Both are computed in getters from the error
    /// type and time-clock status given to the constructor.
    /// </summary>
    public class MobileTimeClockErrorPageViewModel : OldBaseViewModel
    {
        MobileTimeClockErrorType errorType;
        TimeClockStatus timeClockStatus;
        /// <summary>
        /// These strings are the binding paths used by the page, so they must match the names of
        /// the ErrorTitle and ErrorDescription properties.
        /// </summary>
        public static string ErrorTitlePropertyName = "ErrorTitle";
        public static string ErrorDescriptionPropertyName = "ErrorDescription";

        public string ErrorTitle
        {
            get
            {
                // Both distance errors take their title from DistanceNotInRangeTitle, so the title
                // reflects the attempted action. GPS gets its own title, and any other type gets
                // the generic one.
                switch (errorType)
                {
                    case MobileTimeClockErrorType.DistanceNotInRange:
                    case MobileTimeClockErrorType.UnscheduledDistanceNotInRange:
                        return DistanceNotInRangeTitle;
                    case MobileTimeClockErrorType.GPSNotEnabled:
                        return "HOLD UP...";
                    default:
                        return "TIMECLOCK...";
                }
            }
        }

        public string ErrorDescription
        {
            get
            {
                // The maximum distance is read from the shared cached company config on every get,
                // before the switch, for all error types. For example, a value of 100 yields
                // "within [100] meters". Types that are neither a distance error nor GPS return an
                // empty description.
                var maxDistance = CachedData.Instance.CompanyConfig.MobileTimeclockMaxDistance.ToString();
                switch (errorType)
                {
                    case MobileTimeClockErrorType.DistanceNotInRange:
                        return $"You must be within [{maxDistance}] meters of your assigned shift site to clock in.";
                    case MobileTimeClockErrorType.GPSNotEnabled:
                        return "Before you continue, GUARDHOUSE needs to access your location. Turn on Location Services in your device settings.";
                    case MobileTimeClockErrorType.UnscheduledDistanceNotInRange:
                        return $"You must be within [{maxDistance}] meters of your assigned site to clock in.";
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// Maps the time-clock status to an action-specific title. Any status not listed falls back
        /// to the same generic title that ErrorTitle uses.
        /// </summary>
        public string DistanceNotInRangeTitle {

            get
            {
                switch (timeClockStatus)
                {
                    case TimeClockStatus.Clockin: return "CLOCK IN...";
                    case TimeClockStatus.StartBreak: return "START BREAK...";
                    case TimeClockStatus.EndBreak: return "END BREAK...";
                    case TimeClockStatus.Clockout: return "CLOCK OUT...";
                    case TimeClockStatus.UnscheduledShifts: return "UNSCHEDULE SHIFTS...";
                    default: return "TIMECLOCK...";
                }
            }
        }

        /// <summary>
        /// Nothing raises a change notification, so the bound labels show whatever the getters
        /// return when the bindings are first applied.
        /// </summary>
        public MobileTimeClockErrorPageViewModel(MobileTimeClockErrorType errorType, TimeClockStatus timeClockStatus)
        {
            this.errorType = errorType;
            this.timeClockStatus = timeClockStatus;
        }
    }

}
