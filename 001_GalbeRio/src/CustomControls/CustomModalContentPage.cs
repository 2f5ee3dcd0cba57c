/*
 * Builds on-screen notices and a busy spinner for pages derived from this class. Each
 * ShowNotification variant creates an invisible StackLayout tinted by the notification type and
 * fills it with white labels. It lays that layout over the whole RelativeLayout it is given and
 * raises it above the other children. It then fades it in, holds it, fades it out and removes it.
 * The three variants differ only in whether a bold title label is added and in the layout's
 * VerticalOptions. GetActivityIndicator is separate from them: it returns a spinner whose
 * visibility and spinning both follow an IsBusy value reached through data binding.
 */
using System;
using GalbeRio.CustomViews;
using Xamarin.Forms;
using GalbeRio.Helpers;
using System.Threading.Tasks;
using Device = Xamarin.Forms.Device;

namespace GalbeRio.CustomControls
{
    public class CustomModalContentPage : BaseContentPage
    {
        /// <summary>
        /// Both bindings use the path IsBusy with no explicit source, so they resolve against
        /// whatever BindingContext the indicator has or inherits once it is placed on a page.
        /// </summary>
        public ActivityIndicator GetActivityIndicator()
        {
            ActivityIndicator activityIndicator = new ActivityIndicator
            {
                Color = App.GrayBgColor,
                HeightRequest = 50,
                WidthRequest = 50,
                VerticalOptions = LayoutOptions.Center
            };
            activityIndicator.SetBinding(ActivityIndicator.IsVisibleProperty, "IsBusy");
            activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            return activityIndicator;
        }


        /// <summary>
        /// Runs as async void, so the caller gets control back at the first await and cannot wait
        /// for the notice to finish; timeOut is given in seconds.
        /// </summary>
        public async void ShowNotification(RelativeLayout relativelayout, NotificationType notificationType, string title, string message, int timeOut)
        {
            StackLayout notificationLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Opacity = 0d,
                Padding = 10,
            };

            // A notification type other than the four checked here leaves the background at its
            // default colour.
            if (notificationType == NotificationType.Success)
            {
                notificationLayout.BackgroundColor = App.ToastSuccess;
            }
            else if (notificationType == NotificationType.Warning)
            {
                notificationLayout.BackgroundColor = App.ToastWarning;
            }
            else if (notificationType == NotificationType.Info)
            {
                notificationLayout.BackgroundColor = App.ToastInfo;
            }
            else if (notificationType == NotificationType.Error)
            {
                notificationLayout.BackgroundColor = App.ToastError;
            }

            Label titleLabel = new Label()
            {
                FontSize = Utils.GetFontSize() + 4,
                Text = title,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold
            };

            notificationLayout.Children.Add(titleLabel);

            Label messageLabel = new Label()
            {
                FontSize = Utils.GetFontSize() + 3,
                Text = message,
                TextColor = Color.White
            };
            notificationLayout.Children.Add(messageLabel);

            // Pinned at the origin and sized to the parent's full width and height, so the tinted
            // notice covers the whole RelativeLayout, not just a strip.
            relativelayout.Children.Add(notificationLayout,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; }));

            // Moves the notice to the top of the child order so it draws over content that was
            // added earlier.
            relativelayout.RaiseChild(notificationLayout);

            // timeOut is converted to milliseconds and split into quarters: one quarter fading in,
            // three held, one fading out. For timeOut 4, span is 1000 ms, giving 1 s in, 3 s held
            // and 1 s out, so the notice stays on screen for five quarters, 5 s in total.
            timeOut = timeOut * 1000;
            var span = (uint)timeOut / 4;
            await notificationLayout.FadeTo(1, span);

            await Task.Delay((int)span * 3);
            // The faded-out layout is then removed from relativelayout.
            await notificationLayout.FadeTo(0, span);
            relativelayout.Children.Remove(notificationLayout);
        }

        /// <summary>
        /// Same build, placement and timing as the titled overload, but only the message label is
        /// added.
        /// </summary>
        public async void ShowNotification(RelativeLayout relativelayout, NotificationType notificationType, string message, int timeOut)
        {
            StackLayout notificationLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Opacity = 0d,
                Padding = 10,
            };

            if (notificationType == NotificationType.Success)
            {
                notificationLayout.BackgroundColor = App.ToastSuccess;
            }
            else if (notificationType == NotificationType.Warning)
            {
                notificationLayout.BackgroundColor = App.ToastWarning;
            }
            else if (notificationType == NotificationType.Info)
            {
                notificationLayout.BackgroundColor = App.ToastInfo;
            }
            else if (notificationType == NotificationType.Error)
            {
                notificationLayout.BackgroundColor = App.ToastError;
            }

            Label messageLabel = new Label()
            {
                FontSize = Utils.GetFontSize() + 3,
                Text = message,
                TextColor = Color.White
            };
            notificationLayout.Children.Add(messageLabel);

            relativelayout.Children.Add(notificationLayout,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; }));

            relativelayout.RaiseChild(notificationLayout);

            timeOut = timeOut * 1000;
            var span = (uint)timeOut / 4;
            await notificationLayout.FadeTo(1, span);

            await Task.Delay((int)span * 3);
            await notificationLayout.FadeTo(0, span);
            relativelayout.Children.Remove(notificationLayout);
        }

        /// <summary>
        /// Identical to the untitled overload except that VerticalOptions is StartAndExpand instead
        /// of EndAndExpand; the constraints still size the layout to the whole parent.
        /// </summary>
        public async void ShowNotificationOnTop(RelativeLayout relativelayout, NotificationType notificationType, string message, int timeOut)
        {
            StackLayout notificationLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Opacity = 0d,
                Padding = 10,
            };

            if (notificationType == NotificationType.Success)
            {
                notificationLayout.BackgroundColor = App.ToastSuccess;
            }
            else if (notificationType == NotificationType.Warning)
            {
                notificationLayout.BackgroundColor = App.ToastWarning;
            }
            else if (notificationType == NotificationType.Info)
            {
                notificationLayout.BackgroundColor = App.ToastInfo;
            }
            else if (notificationType == NotificationType.Error)
            {
                notificationLayout.BackgroundColor = App.ToastError;
            }

            Label messageLabel = new Label()
            {
                FontSize = Utils.GetFontSize() + 3,
                Text = message,
                TextColor = Color.White
            };
            notificationLayout.Children.Add(messageLabel);

            relativelayout.Children.Add(notificationLayout,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; }));

            relativelayout.RaiseChild(notificationLayout);

            // Same quarter split: timeOut 2 gives a span of 500 ms and about 2.5 s on screen.
            timeOut = timeOut * 1000;
            var span = (uint)timeOut / 4;
            await notificationLayout.FadeTo(1, span);

            await Task.Delay((int)span * 3);
            await notificationLayout.FadeTo(0, span);
            relativelayout.Children.Remove(notificationLayout);
        }
    }
}
