/*
 * Modal form for an unavailability request over a date range. The user types a reason and presses
 * Save, whose command lives in UnavailableRequestViewModel. That view model receives this page,
 * the dates, the selected calendar events, the updated leaves and a navigation service. As an
 * ISelectManagersPage, the page can push SelectManagersPage with the view model's current manager
 * selection. The Done callback writes the new list back to the view model and refreshes the button
 * text. The content sits in a RelativeLayout so that an activity indicator and notifications can
 * be drawn over the form.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using XFShapeView;
using GalbeRio.Common.Models;
using GalbeRio.CustomControls;
using GalbeRio.CustomNavigationService;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Employee.Availability
{
    public class UnavailableRequestPage : CustomModalContentPage, ISelectManagersPage
    {
        /// <summary>
        /// Keeps the AvailabilityPage that opened this modal.
        /// </summary>
        public AvailabilityPage SourcePage;
        CustomButton selectManagerButton;
        UnavailableRequestViewModel viewModel;
        RelativeLayout relativeLayout;
        INavigationService _navigationService;

        public UnavailableRequestPage(AvailabilityPage rootPage, DateTime startDate, DateTime endDate, List<CalendarEventModel> selectedDates, List<LeaveRequestModel> updatedLeaves)
        {
            Title = "Unavailable Request";
            // The view model gets this page and its own navigation service from DependencyService,
            // resolved separately from the _navigationService field below.
            BindingContext = viewModel = new UnavailableRequestViewModel(this, startDate, endDate, selectedDates, updatedLeaves, DependencyService.Get<INavigationService>());
            SourcePage = rootPage;
            _navigationService = DependencyService.Get<INavigationService>();

            AddCancelButton();

            var stack = new StackLayout
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    InitializeReasonLabel(),
                    InitializeBodyEditor(),
                    InitializeSaveButton()
                }
            };

            relativeLayout = new RelativeLayout();
            // The form fills the whole parent, starting at its top-left corner.
            relativeLayout.Children.Add(
                stack,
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

            var myActivityIndicator = GetActivityIndicator();
            // The indicator is added after the stack, so it is drawn above the form. Its size
            // follows the parent, and it is offset by a small constant.
            relativeLayout.Children.Add(
                myActivityIndicator,
                Constraint.Constant(0.33),
                Constraint.Constant(.33),
                Constraint.RelativeToParent((parent) =>
                {
                    return parent.Width;
                }),
                Constraint.RelativeToParent((parent) =>
                {
                    return parent.Height;
                })
            );

            // relativeLayout is kept in a field because ShowNotif draws notifications into it.
            Content = relativeLayout;
        }

        StackLayout InitializeSelectManagerLayout()
        {
            StackLayout layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(15, 5)
            };

            Label notifyManagerLabel = new Label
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
                TextColor = Color.Black,
            };
            selectManagerButton.Clicked += (sender, e) =>
            {
                // The modal push is marshalled onto the main thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Passes this page as the callback and the current selection, so the picker
                    // opens with those managers already checked.
                    await _navigationService.PushModalAsync(new SelectManagersPage(this, viewModel.selectedManagers));
                });
            };
            layout.Children.Add(notifyManagerLabel);
            layout.Children.Add(selectManagerButton);
            return layout;
        }

        Label InitializeReasonLabel()
        {
            return new Label
            {
                Text = "Reason",
                Margin = new Thickness(15, 5),
                FontSize = Utils.GetFontSize(),
                TextColor = Color.Black
            };
        }

        ShapeView InitializeBodyEditor()
        {
            Editor descriptionEditor = new Editor
            {
                HeightRequest = 100,
                Margin = new Thickness(10, 0)
            };
            // The editor's text is bound to the view model's Reason property.
            descriptionEditor.SetBinding(Editor.TextProperty, "Reason");

            return new ShapeView
            {
                ShapeType = ShapeType.Box,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 100,
                CornerRadius = 25,
                BorderColor = Color.Black,
                BorderWidth = Device.RuntimePlatform == Device.iOS ? 0 : 1,
                Color = Color.Transparent,
                Content = descriptionEditor,
                Margin = new Thickness(10, 0)
            };
        }

        CustomButton InitializeSaveButton()
        {
            CustomButton saveButton = new CustomButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Save",
                VerticalOptions = LayoutOptions.EndAndExpand,
                BackgroundColor = App.BlueGreenBgColor,
                TextColor = Color.White,
                Margin = new Thickness(15, -10, 15, 25)
            };
            // Saving is handled entirely by the view model's SaveCommand.
            saveButton.SetBinding(Button.CommandProperty, "SaveCommand");
            return saveButton;
        }

        void AddCancelButton()
        {
            ToolbarItems.Add(new ToolbarItem("Cancel", null, async () =>
            {
                // While the view model reports IsBusy, Cancel does nothing, so the page stays open
                // until that work finishes.
                if (viewModel.IsBusy) { return; }
                await _navigationService.PopModalAsync();
            }, 0, 0));
        }

        public void SelectManagersDoneButtonTapped(List<EmployeeDto> selectedManagers)
        {
            // Replaces the stored list instead of merging into it, so a manager unchecked in the
            // picker is dropped.
            viewModel.selectedManagers = selectedManagers;
            selectManagerButton.Text = viewModel.getSelectManagerButtonText();
        }

        public void ShowNotif(NotificationType type, string message, int span)
        {
            // Marshalled to the main thread so that this method can be called from any thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                ShowNotification(relativeLayout, type, message, span);
            });
        }
    }
}
