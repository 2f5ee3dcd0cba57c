/*
 * Shows one location's timesheet entries for a chosen day as "Unapproved" and "Approved" table
 * sections, with a date button, an "Add Entry" button and notification support. The constructor
 * builds the view tree and starts the first fetch for today on a worker thread. Every reload
 * follows the same path: the view model returns the current timesheet data off the main thread,
 * and PopulateTableViewData rebuilds the table on the main thread. A date change, the Refresh
 * toolbar item, or coming back from a pushed page each triggers that reload. The isInitialLoaded
 * flag stops the first Appearing from repeating the constructor's load. Later appearances always
 * reload once the page has navigated away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalbeRio.Common;
using Xamarin.Forms;
using GalbeRio.CustomControls;
using GalbeRio.ViewModels;
using GalbeRio.Helpers;
using GalbeRio.CustomControls.ViewCell;
using GalbeRio.Interfaces;
using System.Threading.Tasks;
using GalbeRio.Common.Models;
using GalbeRio.Views.Manager.Timesheets;
using GalbeRio.CustomNavigationService;

namespace GalbeRio.Views
{
    public class TimesheetsPage : CustomContentPage
    {
        private CustomTableView timeSheetTableView;
        private Button btnDate;
        private Button btnAddEntry;
        private StackLayout layout, emptySchedViewLayout;
		private TimesheetViewModel timesheetVM;
        private DatePicker datePicker;
        private Timesheets timesheetList;
        /// <summary>
        /// Location whose timesheets are fetched; passed on to the view model and to
        /// AddTimesheetPage.
        /// </summary>
        private int _locationId;
        /// <summary>
        /// True only until the page first navigates to a child page; while true, Appearing does not
        /// reload.
        /// </summary>
        private bool isInitialLoaded;
        private RelativeLayout relativelayout;
        INavigationService _navigationService;
        public TimesheetsPage(int locationId)
        {
            _locationId = locationId;
            Title = "Timesheets";
            // The view model gets a reference to this page and also becomes the binding context.
            BindingContext = timesheetVM = new TimesheetViewModel(this);
            _navigationService = DependencyService.Get<INavigationService>();
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, true);
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, "Back");
            timesheetList = new Timesheets();
            // Starts hidden and is shown through IsPageLayoutShown once the first table rebuild
            // runs.
            layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
            };
            // The constructor's own Task.Run below does the first load, so the first Appearing
            // must not start a second one.
            isInitialLoaded = true;

			Appearing += onViewWillAppear;

            // Refresh runs PopulateTableViewData on a worker thread, which reads data through
            // GetTimesheets; unlike the constructor, it does not call GetTimeclockEntries first.
            ToolbarItems.Add(new ToolbarItem("Refresh", "icon_refresh.png", async () =>
            {
                await Task.Run(() =>
                {
                    PopulateTableViewData();
                });
            })
            {
                Priority = 0,
                Order = ToolbarItemOrder.Default
            });

            // The order matters here. The picker must exist before CreateButtonsGrp subscribes to
            // its DateSelected event. The buttons are added to layout before CreateTable so they
            // sit above the table. The empty-day view must exist before it is added to
            // relativelayout below.
            InitializeDatePicker();
            CreateButtonsGrp();
            CreateTable();
            InitializeEmptySchedulesViewLayout();

            relativelayout = new RelativeLayout();
            // The picker sits in the layout so it can be focused from the date button; on
            // Android it is invisible and never used there; elsewhere it is visible but 1×1.
            layout.Children.Add(datePicker);
            // All four children fill the parent. Each child added later draws over the earlier
            // ones, so the loading view, the activity indicator and the empty-day message overlay
            // the main layout.
            relativelayout.Children.Add(layout, Constraint.Constant(0), Constraint.Constant(0),
                                     Constraint.RelativeToParent((parent) =>
                                     {
                                         return parent.Width;
                                     }),
                                     Constraint.RelativeToParent((parent) =>
                                     {
                                         return parent.Height;
                                     }));
            relativelayout.Children.Add(InitializeEmptyView("Getting Timesheets..."), Constraint.Constant(0), Constraint.Constant(0),
                                    Constraint.RelativeToParent((parent) =>
                                    {
                                        return parent.Width;
                                    }),
                                    Constraint.RelativeToParent((parent) =>
                                    {
                                        return parent.Height;
                                    }));
            // The indicator is offset by a constant 0.33 units on each axis. Its width and height
            // still follow the parent.
            relativelayout.Children.Add(GetActivityIndicator(), Constraint.Constant(0.33), Constraint.Constant(0.33),
                                    Constraint.RelativeToParent((parent) =>
                                    {
                                        return parent.Width;
                                    }),
                                    Constraint.RelativeToParent((parent) =>
                                    {
                                        return parent.Height;
                                    }));
            relativelayout.Children.Add(emptySchedViewLayout, Constraint.Constant(0), Constraint.Constant(0),
                                     Constraint.RelativeToParent((parent) =>
                                     {
                                         return parent.Width;
                                     }),
                                     Constraint.RelativeToParent((parent) =>
                                     {
                                         return parent.Height;
                                     }));

            Content = new ScrollView { Content = relativelayout };
            // The first fetch uses DateTime.Now, which matches the DateSelected value and button
            // text set in CreateButtonsGrp. The table rebuild then marshals itself onto the main
            // thread.
            Task.Run(async () =>
            {
                await timesheetVM.GetTimeclockEntries(_locationId, DateTime.Now);

                PopulateTableViewData();
            });
        }

        public void InitializeEmptySchedulesViewLayout()
        {
            // Hidden until a rebuild finds both entry lists present and empty. ProcessSelectedDate
            // hides it again before a reload.
            emptySchedViewLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Margin = new Thickness(10, 84, 10, 10)
            };
            Label emptyAgenda = new Label
            {
                Text = "There are no timesheets created on this day.",
                TextColor = Color.Gray,
                FontSize = Utils.GetFontSize() - 2,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontAttributes = FontAttributes.Italic
            };

            emptySchedViewLayout.Children.Add(emptyAgenda);
        }

        /// <summary>
        /// Callable from any thread. The data fetch runs on the calling thread, and every view
        /// change is posted to the main thread. If GetTimesheets returns null, the table is
        /// cleared, the layout is not shown and btnAddEntry stays in its current state.
        /// </summary>
        private void PopulateTableViewData()
        {
            timesheetList = timesheetVM.GetTimesheets(_locationId);
            Device.BeginInvokeOnMainThread(() =>
            {
                // Clears the old rows right away, so a null result leaves an empty table instead
                // of stale entries.
                timeSheetTableView.Root = new TableRoot();
                if (timesheetList != null)
                {
                    // Missing lists become empty lists so the lookups below just find no match.
                    // Sorting by StartTime means each FirstOrDefault match is the earliest entry
                    // when several share a key.
                    var publishes = timesheetList.PublishedShifts ?? new List<TimesheetEntry>();
                    publishes = publishes.OrderBy(p => p.StartTime).ToList();
                    var stafftimes = timesheetList.StaffEntries ?? new List<TimesheetEntry>();
                    stafftimes = stafftimes.OrderBy(p => p.StartTime).ToList();

                    TableSection section = new TableSection() { Title = "Unapproved" };
                    if (timesheetList.UnapprovedEntries != null)
                    {
                        // The sorted list is written back into timesheetList, replacing the
                        // unsorted one.
                        timesheetList.UnapprovedEntries = timesheetList.UnapprovedEntries.OrderBy(t => t.StartTime).ToList();
                        foreach (var ts in timesheetList.UnapprovedEntries)
                        {
                            // Each entry is joined three ways. The published shift is matched by
                            // PublishedShiftId, the staff entry by its TimesheetEntryId equal to
                            // the entry's Id, and the time-clock record by the same Id. Any of the
                            // three may be null when nothing matches.
                            var publishedShift = publishes.Where(s => s.PublishedShiftId == ts.PublishedShiftId).FirstOrDefault();
                            var staffEntry = stafftimes.Where(T => T.TimesheetEntryId == ts.Id).FirstOrDefault();
                            var timesheetEntryWithTimeClocks = timesheetList.EntriesWithTimeClocks == null ? null : timesheetList.EntriesWithTimeClocks.Where(t => t.Id == ts.Id).FirstOrDefault();
                            section.Add(new TimesheetViewCell(this, ts, staffEntry, publishedShift, timesheetEntryWithTimeClocks));
                        }
                    }

                    TableSection approvedSection = new TableSection() { Title = "Approved" };
                    if (timesheetList.Entries != null)
                    {
                        timesheetList.Entries = timesheetList.Entries.OrderBy(t => t.StartTime).ToList();
                        foreach (var ts in timesheetList.Entries)
                        {
                            var publishedShift = publishes.Where(s => s.PublishedShiftId == ts.PublishedShiftId).FirstOrDefault();
                            var staffEntry = stafftimes.Where(T => T.TimesheetEntryId == ts.Id).FirstOrDefault();
                            var timesheetEntryWithTimeClocks = timesheetList.EntriesWithTimeClocks == null ? null : timesheetList.EntriesWithTimeClocks.Where(t => t.Id == ts.Id).FirstOrDefault();
                            approvedSection.Add(new TimesheetViewCell(this, ts, staffEntry, publishedShift, timesheetEntryWithTimeClocks));
                        }
                    }
                    // Both sections are always added, even when empty. Their order puts Unapproved
                    // above Approved.
                    timeSheetTableView.Root = new TableRoot()
                    {
                        section,
                        approvedSection
                    };
					IsPageLayoutShown (true, layout);

                    // The empty-day message appears only when both lists exist and both have zero
                    // items. For example, Unapproved = null with Approved = [] still shows the
                    // table with its two empty headers.
                    if (timesheetList.Entries != null && timesheetList.UnapprovedEntries != null && timesheetList.UnapprovedEntries.Count == 0 && timesheetList.Entries.Count == 0)
                    {
                        timeSheetTableView.IsVisible = false;
                        emptySchedViewLayout.IsVisible = true;
                    }
                    else
                    {
                        timeSheetTableView.IsVisible = true;
                        emptySchedViewLayout.IsVisible = false;
                    }
                    // Re-enables the button that the Add Entry handler disabled. The reload that
                    // runs on returning from AddTimesheetPage makes it usable again.
                    btnAddEntry.IsEnabled = true;
                }
            });
        }

        private void InitializeDatePicker()
        {
            // Format "D" is the .NET long date pattern. The picker stays disabled until the date
            // button enables it, on platforms other than Android.
            datePicker = new CustomDatePickerControl
            {
                Format = "D",
                HeightRequest = 1,
                WidthRequest = 1,
                IsVisible = Device.RuntimePlatform != Device.Android,
                IsEnabled = false
            };

        }

        private void CreateButtonsGrp()
        {
            var heightRequest = 44;
            var buttonGroup = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = heightRequest,
                BackgroundColor = App.GrayBgColor
            };

            btnDate = new Button()
            {
                Text = String.Format("{0}", DateTime.Now.ToString(App.DefaultDateFormat)),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = heightRequest,
                BackgroundColor = App.GrayBgColor
            };

            // Seeds the view model date so that both the Android picker's initial value and later
            // child pages start from today.
            timesheetVM.DateSelected = DateTime.Now;
            btnDate.Clicked += (sender, e) => {
                if (Device.RuntimePlatform == Device.Android)
                {
                    // On Android a platform picker service shows the dialog, starting at the
                    // current DateSelected. Its callback hands the chosen date to
                    // ProcessSelectedDate.
                    DependencyService.Get<IWidgetPickerService>().ShowDatePicker((o, dateTime) =>
                    {
                        ProcessSelectedDate(dateTime);
                    }, timesheetVM.DateSelected);
                }
                else
                {
                    // Elsewhere, focusing the tiny embedded picker opens its native dialog. Its
                    // DateSelected event then reaches ProcessSelectedDate through the handler
                    // below.
                    datePicker.IsEnabled = true;
                    datePicker.Focus();
                }
            };
            datePicker.DateSelected += (sender, e) =>
            {
                ProcessSelectedDate(e.NewDate);
            };

            buttonGroup.Children.Add(btnDate);
            buttonGroup.Children.Add(new BoxView()
            {
                HeightRequest = heightRequest,
                WidthRequest = 1,
                BackgroundColor = Color.White
            });

            btnAddEntry = new Button()
            {
                Text = "Add Entry",
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = heightRequest,
                BackgroundColor = App.GrayBgColor
            };
            btnAddEntry.Clicked += (sender, e) =>
            {
                // Disabling the button blocks a second tap from pushing another modal before the
                // first is shown.
                btnAddEntry.IsEnabled = false;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Clearing the flag makes the next Appearing reload, so an entry added on the
                    // modal page shows up afterwards.
                    isInitialLoaded = false;
                    var page = new AddTimesheetPage(this, timesheetVM.DateSelected, _locationId);
                    await _navigationService.PushModalAsync(page);
                });
            };

            buttonGroup.Children.Add(btnAddEntry);



            layout.Children.Add(buttonGroup);
        }

        /// <summary>
        /// Updates the button text and the view model date first, then hides the page content and
        /// the empty message while the reload runs on a worker thread.
        /// </summary>
        private void ProcessSelectedDate(DateTime selectedDateTime)
        {
            btnDate.Text = selectedDateTime.ToString(App.DefaultDateFormat);
            timesheetVM.DateSelected = selectedDateTime;
            emptySchedViewLayout.IsVisible = false;
            IsPageLayoutShown(false, layout);
            Task.Run(() =>
            {
                PopulateTableViewData();
            });
        }

        /// <summary>
        /// Posts to the main thread, so background tasks can call it. The notification is drawn
        /// over relativelayout, the page's root container.
        /// </summary>
        public void ShowNotif(NotificationType type, string message, int span)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ShowNotification(relativelayout, type, message, span);
            });

        }

        /// <summary>
        /// On Android, an existing table is swapped for a new one at the same child index, keeping
        /// it between the buttons and the picker. On first use there is no table yet, so every
        /// platform simply appends it after the button group.
        /// </summary>
        private void CreateTable()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                if (timeSheetTableView != null)
                {
                    var index = layout.Children.IndexOf(timeSheetTableView);
                    layout.Children.Remove(timeSheetTableView);
                    timeSheetTableView = new CustomTableView() { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
                    layout.Children.Insert(index, timeSheetTableView);
                }
                else
                {
                    timeSheetTableView = new CustomTableView() { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
                    layout.Children.Add(timeSheetTableView);
                }
            }
            else
            {
                timeSheetTableView = new CustomTableView() { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
                layout.Children.Add(timeSheetTableView);
            }
        }

        /// <summary>
        /// Opens the detail page for one entry. The isApproved flag and the joined shift, staff and
        /// time-clock entries come from the tapped cell. The page also receives the shared view
        /// model.
        /// </summary>
        public void SelectTimesheet(int positionId, bool isApproved, TimesheetEntry modelEntry, TimesheetEntry staffEntry, TimesheetEntry publishedShiftEntry, TimesheetEntry timesheetEntryWithTimeClocks)
        {
            // Makes the page reload when it reappears after the detail page is popped.
            isInitialLoaded = false;
			// The date label comes from DateSelected, which every platform's date choice updates.
			string selectedDate = timesheetVM.DateSelected.ToString (App.DefaultDateFormat);
            EmployeeTimeSheetPage page = new EmployeeTimeSheetPage(selectedDate, isApproved, modelEntry, staffEntry, publishedShiftEntry, timesheetEntryWithTimeClocks, timesheetVM);
            // The push is not awaited, so this method returns before navigation completes.
            Navigation.PushAsync(page);
        }

        /// <summary>
        /// Appearing handler. It does nothing while isInitialLoaded is true. Once a child page has
        /// been opened, the flag is never set back to true, so every later appearance hides the
        /// content and reloads on a worker thread.
        /// </summary>
        private void onViewWillAppear(object sender, EventArgs e)
        {
            if (!isInitialLoaded)
            {
				IsPageLayoutShown (false, layout);
				Task.Run (() =>
				{
					PopulateTableViewData();
				});
            }
        }
    }
}
