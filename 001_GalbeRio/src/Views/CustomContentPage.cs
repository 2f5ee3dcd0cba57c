/*
 * Base page with shared UI helpers: busy spinners bound to the binding context's IsBusy, an
 * empty-state view with a centered gray italic message, a switch between that empty view and the
 * page's own layout, and toast notifications laid over a RelativeLayout. InitializeEmptyView must
 * run before IsPageLayoutShown, which reads the layout it stores. Each notification method builds
 * a colored StackLayout, adds it full-size on top of the RelativeLayout, fades it in, holds it,
 * fades it out and removes it. Because these methods are async void, they return at the first
 * await, and callers can neither wait for them nor catch their exceptions.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using GalbeRio.CustomControls.Control;
using GalbeRio.CustomViews;
using GalbeRio.Helpers;

namespace GalbeRio.Views
{
    public class CustomContentPage : BaseContentPage
    {
        /// <summary>
        /// Null until InitializeEmptyView runs; each call replaces it with a new label.
        /// </summary>
        public CustomLabel emptyTextLabel;

        /// <summary>
        /// Holds the layout from the last InitializeEmptyView call; IsPageLayoutShown toggles its
        /// visibility.
        /// </summary>
        StackLayout emptyLayout;

        /// <summary>
        /// Returns a new 50×50 spinner on every call. Its bindings are path-only, so they resolve
        /// against whatever BindingContext it inherits once placed on the page, and it is visible
        /// and running only while IsBusy is true. The 200-unit bottom margin shifts it up from the
        /// vertical center.
        /// </summary>
        public ActivityIndicator GetActivityIndicator()
        {
            var activityIndicator = new Xamarin.Forms.ActivityIndicator()
            {
                Color = App.GrayBgColor,
                HeightRequest = 50,
                WidthRequest = 50,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 200),
            };
            activityIndicator.SetBinding(ActivityIndicator.IsVisibleProperty, "IsBusy");
            activityIndicator.SetBinding(Xamarin.Forms.ActivityIndicator.IsRunningProperty, "IsBusy");
            return activityIndicator;
        }

        /// <summary>
        /// Same as GetActivityIndicator but without the bottom margin, so the spinner sits at the
        /// true vertical center.
        /// </summary>
        public ActivityIndicator GetCenteredActivityIndicator()
        {
            var activityIndicator = new Xamarin.Forms.ActivityIndicator()
            {
                Color = App.GrayBgColor,
                HeightRequest = 50,
                WidthRequest = 50,
                VerticalOptions = LayoutOptions.Center,
            };
            activityIndicator.SetBinding(ActivityIndicator.IsVisibleProperty, "IsBusy");
            activityIndicator.SetBinding(Xamarin.Forms.ActivityIndicator.IsRunningProperty, "IsBusy");
            return activityIndicator;
        }

        /// <summary>
        /// Builds a fresh visible layout on each call and overwrites both fields; the caller must
        /// add the returned layout to the page itself.
        /// </summary>
        public StackLayout InitializeEmptyView(string emptyContentMessage)
        {
            emptyLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = true,
            };

            // The center layout options keep the label centered as an element, and the center text
            // alignment keeps multi-line text centered within it; the 100-unit bottom margin
            // raises the label from the center.
            emptyTextLabel = new CustomLabel()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = emptyContentMessage,
                FontAttributes = FontAttributes.Italic,
                TextColor = Color.Gray,
                FontSize = Utils.GetFontSize(),
                Margin = new Thickness(0, 0, 0, 100),
            };

            emptyLayout.Children.Add(emptyTextLabel);

            return emptyLayout;
        }

        /// <summary>
        /// Shows either the page layout or the empty view, never both; throws
        /// NullReferenceException if InitializeEmptyView has not run yet.
        /// </summary>
        public void IsPageLayoutShown(bool isLayoutShown, View pageLayout)
        {
            emptyLayout.IsVisible = !isLayoutShown;
            pageLayout.IsVisible = isLayoutShown;
            GetActivityIndicator().IsVisible = isLayoutShown;
        }

        /// <summary>
        /// Helper to use on RelativeLayout  stack the child elements
        /// </summary>
        /// <param name="relativelayout">Relativelayout.</param>
        /// <param name="notificationType">Notification type.</param>
        /// <param name="title">Title.</param>
        /// <param name="message">Notification message.</param>
        /// <param name="timeOut">Time out in seconds.</param>
        public async void ShowNotification(RelativeLayout relativelayout, NotificationType notificationType, string title, string message, int timeOut)
        {
            // Starts at opacity 0 so the overlay stays invisible until the first FadeTo.
            var notificationLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Opacity = 0,
                Padding = 10,
            };

            // Picks the background color by notification type; any other value keeps the
            // StackLayout's default background.
            switch (notificationType)
            {
                case NotificationType.Success:
                    notificationLayout.BackgroundColor = App.ToastSuccess;
                    break;
                case NotificationType.Warning:
                    notificationLayout.BackgroundColor = App.ToastWarning;
                    break;
                case NotificationType.Info:
                    notificationLayout.BackgroundColor = App.ToastInfo;
                    break;
                case NotificationType.Error:
                    notificationLayout.BackgroundColor = App.ToastError;
                    break;
            }

            // The title is drawn 4 above the base font size and bold, and the message below is 3
            // above the base size.
            Label titleLabel = new Label()
            {
                FontSize = Utils.GetFontSize() + 4,
                Text = title,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
            };
            notificationLayout.Children.Add(titleLabel);

            Label messageLabel = new Label()
            {
                FontSize = Utils.GetFontSize() + 3,
                Text = message,
                TextColor = Color.White
            };
            notificationLayout.Children.Add(messageLabel);

            // Anchored at (0,0) and sized by constraints to the parent's full width and height, so
            // the overlay spans the whole RelativeLayout and follows later size changes.
            relativelayout.Children.Add(notificationLayout, Constraint.Constant(0), Constraint.Constant(0),//X,Y
                                        Constraint.RelativeToParent((parent) =>
                                        {
                                            return parent.Width;
                                        }),
                                        Constraint.RelativeToParent((parent) =>
                                        {
                                            return parent.Height;
                                        }));
            // Moves the overlay to the top of the z-order so it draws above children that were
            // added earlier.
            relativelayout.RaiseChild(notificationLayout);

            // Converts seconds to milliseconds. A quarter of the total is spent fading in, three
            // quarters holding and another quarter fading out, so the toast lasts 1.25× the
            // timeout. For example, timeOut 4 gives 4000 ms, timePart 1000, and a 1 s fade-in, 3 s
            // hold and 1 s fade-out, 5 s in all.
            timeOut *= 1000;

            var timePart = (uint)timeOut / 4;

            await notificationLayout.FadeTo(1, timePart);

            // Keeps the overlay at full opacity between the two fades.
            await Task.Delay((int)timePart * 3);

            // After fading out, the layout is removed from relativelayout.
            await notificationLayout.FadeTo(0, timePart);
            relativelayout.Children.Remove(notificationLayout);
        }

        /// <summary>
        /// Helper to use on RelativeLayout  stack the child elements: Only for messages
        /// </summary>
        /// <param name="relativelayout">Relativelayout.</param>
        /// <param name="notificationType">Notification type.</param>
        /// <param name="message">Notification message.</param>
        /// <param name="timeOut">Time out in seconds.</param>
        public async void ShowNotification(RelativeLayout relativelayout, NotificationType notificationType, string message, int timeOut)
        {
            // Same flow as the titled overload but with only a message label, so the toast is a
            // single line block.
            var notificationLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Opacity = 0,
                Padding = 10,
            };

            // Same color mapping as the titled overload; unlisted types keep the default
            // background.
            switch (notificationType)
            {
                case NotificationType.Success:
                    notificationLayout.BackgroundColor = App.ToastSuccess;
                    break;
                case NotificationType.Warning:
                    notificationLayout.BackgroundColor = App.ToastWarning;
                    break;
                case NotificationType.Info:
                    notificationLayout.BackgroundColor = App.ToastInfo;
                    break;
                case NotificationType.Error:
                    notificationLayout.BackgroundColor = App.ToastError;
                    break;
            }

            Label messageLabel = new Label()
            {
                FontSize = Utils.GetFontSize() + 3,
                Text = message,
                TextColor = Color.White
            };
            notificationLayout.Children.Add(messageLabel);

            // Covers the full RelativeLayout like the titled overload does, and RaiseChild puts it
            // above earlier children.
            relativelayout.Children.Add(notificationLayout, Constraint.Constant(0), Constraint.Constant(0),//X,Y
                                        Constraint.RelativeToParent((parent) =>
                                        {
                                            return parent.Width;
                                        }),
                                        Constraint.RelativeToParent((parent) =>
                                        {
                                            return parent.Height;
                                        }));
            relativelayout.RaiseChild(notificationLayout);

            // Same quarter split; a timeOut of 2 gives a 500 ms fade-in, a 1500 ms hold and a 500
            // ms fade-out.
            timeOut *= 1000;

            var timePart = (uint)timeOut / 4;

            await notificationLayout.FadeTo(1, timePart);

            await Task.Delay((int)timePart * 3);

            await notificationLayout.FadeTo(0, timePart);
            // Removes the overlay only after the fade-out completes, so the RelativeLayout's
            // children return to what they were before the call.
            relativelayout.Children.Remove(notificationLayout);
        }

        /// <summary>
        /// Helper to use on RelativeLayout  stack the child elements: Only for messages
        /// </summary>
        /// <param name="relativelayout">Relativelayout.</param>
        /// <param name="notificationType">Notification type.</param>
        /// <param name="message">Notification message.</param>
        /// <param name="timeOut">Time out in seconds.</param>
        public async void ShowNotificationOnTop(RelativeLayout relativelayout, NotificationType notificationType, string message, int timeOut)
        {
            // Differs from the message-only ShowNotification only in using StartAndExpand instead
            // of EndAndExpand for VerticalOptions.
            var notificationLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Opacity = 0,
                Padding = 10,
            };

            switch (notificationType)
            {
                case NotificationType.Success:
                    notificationLayout.BackgroundColor = App.ToastSuccess;
                    break;
                case NotificationType.Warning:
                    notificationLayout.BackgroundColor = App.ToastWarning;
                    break;
                case NotificationType.Info:
                    notificationLayout.BackgroundColor = App.ToastInfo;
                    break;
                case NotificationType.Error:
                    notificationLayout.BackgroundColor = App.ToastError;
                    break;
            }

            Label messageLabel = new Label()
            {
                FontSize = Utils.GetFontSize() + 3,
                Text = message,
                TextColor = Color.White
            };
            notificationLayout.Children.Add(messageLabel);

            // Uses the same full-parent size constraints as the other overloads, so the overlay's
            // frame is the whole RelativeLayout.
            relativelayout.Children.Add(notificationLayout, Constraint.Constant(0), Constraint.Constant(0),//X,Y
                                        Constraint.RelativeToParent((parent) =>
                                        {
                                            return parent.Width;
                                        }),
                                        Constraint.RelativeToParent((parent) =>
                                        {
                                            return parent.Height;
                                        }));
            relativelayout.RaiseChild(notificationLayout);

            // Seconds to milliseconds, then a quarter each for fade-in and fade-out with three
            // quarters held between them.
            timeOut *= 1000;

            var timePart = (uint)timeOut / 4;

            await notificationLayout.FadeTo(1, timePart);

            await Task.Delay((int)timePart * 3);

            await notificationLayout.FadeTo(0, timePart);
            // Removes the overlay after it has faded out, as the other overloads do.
            relativelayout.Children.Remove(notificationLayout);
        }
    }
}
