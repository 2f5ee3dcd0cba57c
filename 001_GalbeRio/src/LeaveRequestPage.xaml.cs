/*
 * Builds, in code, a modal page where an employee picks paid or unpaid leave, types a reason and
 * taps Save. A LeaveRequestViewModel is created first and set as the binding context; the page
 * then reads its LeaveType to colour the two type buttons and binds the reason editor and the Save
 * button to it by property name. The view model gets a reference to this page so that, while
 * saving, it can disable btnSave and reach AvailabilityPage. Tapping a type button writes the
 * chosen entry type back into the view model and recolours both buttons. Notifications are shown
 * over the root RelativeLayout, which is kept in a field for that purpose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using XFShapeView;
using GalbeRio.Common.Models;
using GalbeRio.CustomControls;
using GalbeRio.CustomNavigationService;
using GalbeRio.Helpers;
using GalbeRio.Views.Employee.Availability;

namespace GalbeRio
{
    /// <summary>
    /// Implements ISelectManagersPage, so this page can receive the chosen managers through
    /// SelectManagersDoneButtonTapped.
    /// </summary>
    public class LeaveRequestPage : CustomModalContentPage, ISelectManagersPage
    {
        LeaveRequestViewModel viewModel;
        /// <summary>
        /// These buttons are public because LeaveRequestViewModel disables and re-enables btnSave
        /// around a save.
        /// </summary>
        public Button btnSave, paidButton, unpaidButton, selectManagerButton;
        /// <summary>
        /// The view model shows the save result on this page after the modal closes.
        /// </summary>
        public AvailabilityPage AvailabilityPage;

        RelativeLayout relativeLayout;
        private INavigationService _navigationService;

        public LeaveRequestPage(AvailabilityPage availabilityPage, LeaveRequestModel existingPendingLeave, DateTime startDate, DateTime endDate, List<LeaveRequestModel> newLeaves, List<LeaveRequestModel> updateLeaves, List<CalendarEventModel> updatedCalendarEventModels)
        {
            // The view model must exist before the Initialize methods run, because they read
            // viewModel.LeaveType and bind to its properties. Setting BindingContext here also
            // lets the Title binding below resolve.
            BindingContext = viewModel = new LeaveRequestViewModel(this, existingPendingLeave, startDate, endDate, newLeaves, updateLeaves, updatedCalendarEventModels, DependencyService.Get<INavigationService>());
            this.SetBinding(TitleProperty, "Title");

            AvailabilityPage = availabilityPage;
            _navigationService = DependencyService.Get<INavigationService>();
            NavigationPage.SetHasNavigationBar(this, true);
            // Only iOS gets a Cancel toolbar item. Other platforms get no toolbar item from this
            // method.
            SetCancelButton();

            var stackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 20, 0, 0)
            };

            // The order of these four calls is the top-to-bottom order on screen: type selector,
            // Reason label, editor, Save button.
            stackLayout.Children.Add(InitializeLeaveRequestTypeLayout());
            stackLayout.Children.Add(InitializeReasonLabel());
            stackLayout.Children.Add(InitializeBodyEditor());
            stackLayout.Children.Add(InitializeSaveButton());

            relativeLayout = new RelativeLayout();
            // The stack fills the whole RelativeLayout at the origin.
            relativeLayout.Children.Add(stackLayout, Constraint.Constant(0), Constraint.Constant(0),
                                          Constraint.RelativeToParent(parent => parent.Width),
                                          Constraint.RelativeToParent(parent => parent.Height));

            var activity = GetActivityIndicator();

            // The activity indicator is added after the stack, so it is drawn on top of the form.
            relativeLayout.Children.Add(activity, Constraint.Constant(0.33), Constraint.Constant(0.33),
                                              Constraint.RelativeToParent(parent => parent.Width),
                                              Constraint.RelativeToParent(parent => parent.Height));
            // relativeLayout is also kept in a field, because ShowNotif draws notifications on it.
            Content = relativeLayout;
        }

        void SetCancelButton()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                // The Cancel item only pops the modal. It leaves the view model's reason, type and
                // managers untouched.
                ToolbarItems.Add(new ToolbarItem("Cancel", null, async () =>
                {
                    await _navigationService.PopModalAsync();
                }));
            }
        }

        StackLayout InitializeLeaveRequestTypeLayout()
        {
            var layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(15, 5)
            };

            var label = new Label
            {
                Text = "Leave Type",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Utils.GetFontSize(),
                WidthRequest = 80
            };
            layout.Children.Add(label);

            layout.Children.Add(InitializeLeaveTypeLayout());

            return layout;
        }

        StackLayout InitializeSelectManagerLayout()
        {
            var layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(15, 5)
            };

            var label = new Label
            {
                Text = "Notify Managers",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Utils.GetFontSize(),
                WidthRequest = 80
            };

            selectManagerButton = new CustomButton
            {
                Text = viewModel.getSelectManagerButtonText(),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = Utils.GetFontSize(),
                TextColor = Color.Black
            };
            selectManagerButton.Clicked += (sender, e) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _navigationService.PushModalAsync(new SelectManagersPage(this, viewModel.selectedManagers));
                });
            };

            layout.Children.Add(label);
            layout.Children.Add(selectManagerButton);

            return layout;
        }

        private StackLayout InitializeLeaveTypeLayout()
        {
            // Height is 30 on iOS and 40 elsewhere. The 8-unit bottom margin separates the buttons
            // from the Reason label.
            var layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = Device.RuntimePlatform == Device.iOS ? 30 : 40,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Spacing = 3,
                Margin = new Thickness(0, 0, 0, 8)
            };

            // PAID is highlighted for any LeaveType whose Id is not Unpaid, and UNPAID only for
            // Unpaid. Exactly one of the two buttons starts filled, even when an existing pending
            // leave carries some other type.
            paidButton = InitializeButton("PAID", viewModel.LeaveType.Id != (int)LeaveTypeKind.Unpaid ? App.BlueGreenBgColor : Color.White);
            unpaidButton = InitializeButton("UNPAID", viewModel.LeaveType.Id == (int)LeaveTypeKind.Unpaid ? App.BlueGreenBgColor : Color.White);

            paidButton.Clicked += SetViewModelLeaveType;
            unpaidButton.Clicked += SetViewModelLeaveType;

            layout.Children.Add(paidButton);
            layout.Children.Add(unpaidButton);

            return layout;
        }

        private CustomButton InitializeButton(string text, Color backgroundColor)
        {
            return new CustomButton
            {
                Text = text,
                TextColor = backgroundColor != Color.White ? Color.White : App.BlueGreenBgColor,
                FontSize = Device.RuntimePlatform == Device.iOS ? Utils.GetFontSize() - 2 : Utils.GetFontSize() - 3,
                FontAttributes = FontAttributes.Bold,
                BorderColor = App.BlueGreenBgColor,
                BorderWidth = 1,
                WidthRequest = Device.RuntimePlatform == Device.iOS ? 70 : 80,
                HeightRequest = 30,
                BackgroundColor = backgroundColor
            };
        }

        private Label InitializeReasonLabel()
        {
            var reasonLabel = new Label
            {
                Text = "Reason",
                FontSize = Utils.GetFontSize()
            };
            reasonLabel.Margin = new Thickness(15, 5);

            return reasonLabel;
        }

        private ShapeView InitializeBodyEditor()
        {
            var bodyEditor = new Editor
            {
                HeightRequest = 100,
                Margin = new Thickness(10, 0)
            };

            // The editor binds by the view model's ReasonPropertyName constant, so the constant
            // and the Reason property must keep the same name. Editor.Text binds two-way by
            // default, so typed text lands in Reason.
            bodyEditor.SetBinding(Editor.TextProperty, LeaveRequestViewModel.ReasonPropertyName);

            // The ShapeView wraps the editor to draw a rounded box around it. Its border is 1 unit
            // wide, except on iOS where it is 0.
            var shapeView = new ShapeView
            {
                ShapeType = ShapeType.Box,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 100,
                CornerRadius = 25,
                BorderColor = Color.Black,
                BorderWidth = Device.RuntimePlatform == Device.iOS ? 0 : 1,
                Color = Color.Transparent,
                Content = bodyEditor,
                Margin = new Thickness(10, 0)
            };

            return shapeView;
        }


        private Button InitializeSaveButton()
        {
            btnSave = new CustomButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Save",
                VerticalOptions = LayoutOptions.EndAndExpand,
                BackgroundColor = App.BlueGreenBgColor,
                TextColor = Color.White,
                Margin = new Thickness(15, -10, 15, 25)
            };

            // A tap runs the view model's SaveCommand, which is bound by name, so no Clicked
            // handler is needed here.
            btnSave.SetBinding(Button.CommandProperty, LeaveRequestViewModel.SaveCommandPropertyName);

            return btnSave;
        }

        private static double GetPickerWidth()
        {
            double widthContributor = 0;
            if (App.AndroidScreenWidth > 720)
            {
                widthContributor = 0.15;
            }
            else
            {
                widthContributor = 0.25;
            }

            return Device.RuntimePlatform == Device.Android ? App.DisplaySettings.GetWidth() * widthContributor : App.DisplaySettings.GetWidth() * 0.55;
        }

        /// <summary>
        /// Both buttons share this handler and tell themselves apart by their Text, so renaming
        /// "PAID" in InitializeLeaveTypeLayout breaks it. PAID maps to the Paid entry type.
        /// </summary>
        void SetViewModelLeaveType(object sender, EventArgs e)
        {
            viewModel.LeaveType = (sender as CustomButton).Text == "PAID"
                ? CachedData.Instance.LeaveTypes.Where(l => l.Id == (int)LeaveTypeKind.Paid).FirstOrDefault()
                : CachedData.Instance.LeaveTypes.Where(l => l.Id == (int)LeaveTypeKind.Unpaid).FirstOrDefault();

            // Background colours are set with the same rule as in InitializeLeaveTypeLayout. For
            // example, choosing PAID with a Paid Id fills paidButton with BlueGreen and sets
            // unpaidButton to white.
            paidButton.BackgroundColor = viewModel.LeaveType.Id != (int)LeaveTypeKind.Unpaid ? App.BlueGreenBgColor : Color.White;
            // Each text colour is derived from the background just assigned, so each background
            // line must run before its text-colour line.
            paidButton.TextColor = paidButton.BackgroundColor != Color.White ? Color.White : App.BlueGreenBgColor;
            unpaidButton.BackgroundColor = viewModel.LeaveType.Id == (int)LeaveTypeKind.Unpaid ? App.BlueGreenBgColor : Color.White;
            unpaidButton.TextColor = unpaidButton.BackgroundColor != Color.White ? Color.White : App.BlueGreenBgColor;
        }

        /// <summary>
        /// Replaces the whole manager list rather than merging into it, then refreshes the button
        /// caption. Three managers, for example, give "3 Manager/s".
        /// </summary>
        public void SelectManagersDoneButtonTapped(List<EmployeeDto> selectedManagers)
        {
            viewModel.selectedManagers = selectedManagers;
            selectManagerButton.Text = viewModel.getSelectManagerButtonText();
        }

        public void ShowNotif(NotificationType type, string message, int span)
        {
            // Switching to the main thread lets this method be called from any thread before the
            // UI is touched.
            Device.BeginInvokeOnMainThread(() =>
            {
                ShowNotification(relativeLayout, type, message, span);
            });
        }
    }
}
