/*
 * Builds a modal page for creating one timesheet entry on a given date and location. The page
 * binds a fresh TimesheetInfoViewModel and lays out a TimesheetDetailTableView, with an activity
 * indicator layered over it. The Save toolbar item asks the view model to save, then either closes
 * the modal and shows success on the calling page or shows the returned error here. When the view
 * model raises its position-selection event, the page opens a paginated list of positions for the
 * chosen site and writes the tapped position back to the view model.
 */
using System;
using Xamarin.Forms;
using GalbeRio.Common.Models;
using GalbeRio.CustomControls;
using GalbeRio.CustomNavigationService;
using GalbeRio.Helpers;
using GalbeRio.CustomViews.SelectionListView;
using GalbeRio.ViewModels;
using GalbeRio.Common;
using GalbeRio.Client.Models;

namespace GalbeRio.Views.Manager.Timesheets
{
    public class AddTimesheetPage : CustomModalContentPage
    {
        TimesheetInfoViewModel timesheetVm;
        Page page;

        StackLayout layout;
        RelativeLayout relativelayout;
        INavigationService _navigationService;

        public AddTimesheetPage(Page page, DateTime dateSelected, int locationId)
        {
            _navigationService = DependencyService.Get<INavigationService>();

            this.page = page;

            BindingContext = timesheetVm = new TimesheetInfoViewModel();
            timesheetVm.DateSelected = dateSelected;
            Title = "Add New Timesheet";

            layout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Saving is awaited first, and only the handling of its result is marshalled to the
            // main thread, since it touches navigation and notifications.
            ToolbarItems.Add(new ToolbarItem("Save", null, async () => {
                CustomResponseMessage result = await timesheetVm.SaveTimesheet();
                Device.BeginInvokeOnMainThread(async () => {
                    // A response whose Content is empty or exactly "OK" counts as success, and any
                    // other text is treated as an error message to show.
                    if (result.Content.Equals(string.Empty) || result.Content.Equals("OK"))
                    {
                        // The modal is popped before the success banner is raised, so the notice
                        // appears on the calling page once it is visible again.
                        await _navigationService.PopModalAsync();
                        ((page as TimesheetsPage)).ShowNotif(NotificationType.Success, "Successfully saved timesheet entry.", 2);
                    }
                    else
                    {
                        // The error banner is hosted in relativelayout, which is always assigned
                        // before the constructor returns and so before Save can be tapped.
                        ShowNotification(relativelayout, NotificationType.Error, result.Content, 2);
                    }
                });
            }));

            // A Cancel item is added only on iOS, and it closes the modal without saving.
            if (Device.RuntimePlatform == Device.iOS)
            {
                ToolbarItems.Add(new ToolbarItem("Cancel", null, async () => {
                    await _navigationService.PopModalAsync();
                }));
            }

            timesheetVm.PositionSelectionTappedEventHandler += PositionSelectionTappedEventHandler;
            layout.Children.Add(new TimesheetDetailTableView(dateSelected, timesheetVm, null, locationId));

            relativelayout = new RelativeLayout();
            // The content layout is pinned at the origin and sized to the parent's full width and
            // height.
            relativelayout.Children.Add(layout, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) => parent.Width), Constraint.RelativeToParent((parent) => parent.Height));
            // The activity indicator shares the same parent-sized frame but sits at a 0.33 offset,
            // on top of the content because it is added second.
            relativelayout.Children.Add(GetActivityIndicator(), Constraint.Constant(0.33), Constraint.Constant(0.33), Constraint.RelativeToParent((parent) => parent.Width), Constraint.RelativeToParent((parent) => parent.Height));

            Content = new ScrollView()
            {
                Content = relativelayout
            };
        }

        void PositionSelectionTappedEventHandler(object sender, EventArgs eventArgs)
        {
            // An index of 0 means no site has been chosen yet, so positions cannot be listed and
            // the user is alerted instead.
            if (timesheetVm.SelectedPositionIndex == 0)
            {
                DisplayAlert(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_TIMESHEET_NO_SITE_MESSAGE, Constants.ALERTVIEW_OK);
                return;
            }

            PositionModel site = timesheetVm.GetSelectedSite();
            // The selected site's Id scopes the list to that site's positions.
            PaginatedSelectionListViewPage page = new PaginatedSelectionListViewPage(PaginatedSelectionType.ManagerScheduleSitePositionSelection, "Select Position", site.Id, null, false);
            // The list page is popped before the selection is stored, and an item that is not a
            // SitePosition is stored as null.
            page.MyListView.ItemTapped += async (sender1, itemTapped) => {
                await Navigation.PopAsync();

                timesheetVm.SelectedSitePosition = itemTapped.Item as SitePosition;
            };
            Navigation.PushAsync(page);
        }
    }
}
