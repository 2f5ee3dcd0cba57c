/*
 * Shows a modal page for marking the selected days as partly unavailable, with one editable time
 * range per table row, and saves those ranges through an AvailabilityViewModel. The page keeps a
 * flat list of CalendarEventModel objects and, in groupedByEvtTime, groups that hold the same
 * object references. Group 0 comes from the constructor, and each Add appends one more group with
 * one event per selected day. UpdateTime maps a row position to a group and changes the event
 * times in place. Save checks the hours, calls UpdateSchedules to send copies of the events for
 * the selected date span, closes the modal and notifies the AvailabilityPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalbeRio.Client.Interfaces;
using System.Threading.Tasks;
using GalbeRio.Helpers;
using GalbeRio.Common.Models;
using Xamarin.Forms;
using XFShapeView;
using GalbeRio.CustomControls;
using GalbeRio.CustomNavigationService;
using GalbeRio.CustomControls.ViewCell;
using GalbeRio.ViewModels;
using GalbeRio.Views.Employee.Availability;

namespace GalbeRio.Views.Employee
{
    /// <summary>
    /// Implements ISelectManagersPage so SelectManagersPage can report the chosen managers back
    /// through SelectManagersDoneButtonTapped.
    /// </summary>
    public class PartiallyUnavailablePage : CustomModalContentPage, ISelectManagersPage
    {
        private CustomTableView partlyUnavailableScheduleListTableView;
        private TableSection partlyUnavailableScheduleListTableViewSection;
        private TableRoot partlyUnavailableScheduleListTableViewRoot;
        private AvailabilityViewModel availabilityVM;
        private List<DateTime> _selectedDates;
        /// <summary>
        /// Flat list of every event to save. Its objects are shared with groupedByEvtTime, so an
        /// edit made through a group shows up here without copying.
        /// </summary>
        private List<CalendarEventModel> partlyUnavailableList;
        private List<LeaveRequestModel> updateLeaves;
        /// <summary>
        /// Position handed to the next row that AddNewSchedule creates. It starts at the number of
        /// initial rows, which is the boundary UpdateTime uses to tell group 0 from added groups.
        /// </summary>
        int ctr;
        /// <summary>
        /// True when default 8:00–17:00 times were filled in. Each initial row receives the
        /// negation of this flag.
        /// </summary>
        private bool isInitialLoad;
        private Page page;
        private RelativeLayout relativelayout;
        private List<PartialSchedItem> partialSchedList;
        /// <summary>
        /// Group 0 holds the events loaded or created in the constructor. Group n (n ≥ 1) holds the
        /// events made by the n-th call to AddNewSchedule.
        /// </summary>
        private List<List<CalendarEventModel>> groupedByEvtTime;
        private CustomButton selectManagerButton;
        private INavigationService _navigationService;
        public PartiallyUnavailablePage(Page _page, CalendarEventModel selectedCalendarEvent, List<DateTime> selectedDates,
            List<CalendarEventModel> partialSchedules, AvailabilityViewModel viewModel, List<LeaveRequestModel> updateLeaves)
        {
            var availabilityService = DependencyService.Get<IAvailabilityService>();

            this.groupedByEvtTime = new List<List<CalendarEventModel>>();
            this.partlyUnavailableList = partialSchedules.OrderBy(p => p.Id).ToList();
            // The page creates its own view model as BindingContext and rebinds the viewModel
            // parameter to it, so the manager and reason assignments below go to that new
            // instance.
            this.BindingContext = viewModel = availabilityVM = new AvailabilityViewModel(this, availabilityService);
            this._selectedDates = selectedDates;
            this.updateLeaves = updateLeaves;
            this.Title = "Partly Unavailable";
            NavigationPage.SetHasNavigationBar(this, true);

            _navigationService = DependencyService.Get<INavigationService>();
            this.partialSchedList = new List<PartialSchedItem>();
            if (selectedCalendarEvent != null && selectedCalendarEvent.TimeOffRequest != null)
            {
                // A null manager list becomes an empty list, and a null or empty reason becomes
                // string.Empty.
                viewModel.selectedManagers = (selectedCalendarEvent.TimeOffRequest.AssignedManagers == null) ? (new List<EmployeeDto>()) : selectedCalendarEvent.TimeOffRequest.AssignedManagers;
                viewModel.Reason = String.IsNullOrEmpty(selectedCalendarEvent.TimeOffRequest.Reason) ? string.Empty : selectedCalendarEvent.TimeOffRequest.Reason;
            }

            if (CachedData.Instance.IsAvailabilityEnabled() && !UserDefaultsManager.IsAvailabilityApprovalRequired)
                ToolbarItems.Add(new ToolbarItem("Add", null, () =>
                {
                    AddNewSchedule();
                }));
            ToolbarItems.Add(new ToolbarItem("Cancel", null, async () =>
            {
                await _navigationService.PopModalAsync();
            }));

            StackLayout stackLayout = new StackLayout()
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            relativelayout = new RelativeLayout();

            // When approval is required, a reason label and an editor bound to Reason sit above
            // the list.
            if (UserDefaultsManager.IsAvailabilityApprovalRequired)
            {
                stackLayout.Children.Add(InitializeReasonLabel());
                stackLayout.Children.Add(InitializeBodyEditor());
            }

            Label topLabel = new Label()
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = CachedData.Instance.IsAvailabilityEnabled() ? "Unavailable between?" : "Unavailable Schedules",
                FontSize = 16,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(20, 20, 0, 20),
                VerticalOptions = LayoutOptions.Center
            };
            CustomButton addBtn = new CustomButton()
            {
                Text = "Add",
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(20, 20, 20, 20),
                BackgroundColor = App.BlueGreenBgColor,
                WidthRequest = 60,
                HeightRequest = 35,
                VerticalOptions = LayoutOptions.Center
            };
            addBtn.Clicked += (sender, e) =>
            {
                AddNewSchedule();
            };
            StackLayout headerLayout = new StackLayout() { Orientation = StackOrientation.Horizontal };
            headerLayout.Children.Add(topLabel);

            if (UserDefaultsManager.IsAvailabilityApprovalRequired)
            {
                headerLayout.Children.Add(addBtn);
            }

            stackLayout.Children.Add(headerLayout);
            // The list is rebuilt from scratch here so its order matches the rows and the single
            // group built below.
            this.partlyUnavailableList = new List<CalendarEventModel>();
            List<CalendarEventModel> sameDayEvts = new List<CalendarEventModel>();
            // With no existing schedules and exactly one selected day, one default 8:00–17:00
            // event and one row are made. With no schedules and zero or several days, the else
            // branch runs and produces no rows and an empty group 0.
            if (partialSchedules.Count == 0 && selectedDates.Count == 1)
            {
                isInitialLoad = true;
                foreach (DateTime date in selectedDates)
                {
                    CalendarEventModel evt = new CalendarEventModel()
                    {
                        StartTime = new DateTime(date.Year, date.Month, date.Day, 8, 0, 0),
                        EndTime = new DateTime(date.Year, date.Month, date.Day, 17, 0, 0)
                    };
                    this.partlyUnavailableList.Add(evt);
                    sameDayEvts.Add(evt);
                }
                groupedByEvtTime.Add(sameDayEvts);
                // This row carries today's date. UpdateTime takes only hour, minute and second
                // from the times it is given, so the date part never reaches the events.
                this.partialSchedList.Add(new PartialSchedItem() { StartTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 8, 0, 0),
                    EndTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 17, 0, 0) });
            }
            else
            {
                isInitialLoad = false;
                for (int i = 0; i < partialSchedules.Count; i++)
                {
                    // Only the Hour values are compared, so 00:00–00:30 also counts as unset. Such
                    // a schedule is rewritten in place to 8:00–17:00 on the caller's own object.
                    if (partialSchedules[i].StartTime.Hour == 0 && partialSchedules[i].EndTime.Hour == 0)
                    {
                        this.isInitialLoad = true;
                        partialSchedules[i].StartTime = new DateTime(partialSchedules[i].StartTime.Year, partialSchedules[i].StartTime.Month, partialSchedules[i].StartTime.Day, 8, 0, 0);
                        partialSchedules[i].EndTime = new DateTime(partialSchedules[i].EndTime.Year, partialSchedules[i].EndTime.Month, partialSchedules[i].EndTime.Day, 17, 0, 0);
                        // Only an unset schedule at index 0 yields a row. Later unset schedules
                        // still join the list and group 0 but get no row of their own.
                        if (i == 0)
                        {
                            this.partialSchedList.Add(new PartialSchedItem()
                            {
                                StartTime = new DateTime(partialSchedules[i].StartTime.Year, partialSchedules[i].StartTime.Month, partialSchedules[i].StartTime.Day, 8, 0, 0),
                                EndTime = new DateTime(partialSchedules[i].EndTime.Year, partialSchedules[i].EndTime.Month, partialSchedules[i].EndTime.Day, 17, 0, 0)
                            });
                        }
                    }
                    else
                    {
                        // A schedule that already has times gets its own row showing those times.
                        this.partialSchedList.Add(new PartialSchedItem() { StartTime = partialSchedules[i].StartTime, EndTime = partialSchedules[i].EndTime });

                    }
                    this.partlyUnavailableList.Add(partialSchedules[i]);
                    sameDayEvts.Add(partialSchedules[i]);
                }
                groupedByEvtTime.Add(sameDayEvts);
            }
            // Example: two schedules with real times produce two rows, so the first added row gets
            // position 2, and UpdateTime maps that to group 1.
            this.ctr = this.partialSchedList.Count;

            partlyUnavailableScheduleListTableView = new CustomTableView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HasUnevenRows = true,
            };
            partlyUnavailableScheduleListTableViewSection = new TableSection();
            for (int i = 0; i < this.partialSchedList.Count; i++)
            {
                // The row index i is the position that UpdateTime resolves against group 0.
                PartiallyUnavailableViewCell tableViewCell = new PartiallyUnavailableViewCell(this, i, this.partialSchedList[i].StartTime,
                    this.partialSchedList[i].EndTime, !isInitialLoad)
                {
                    Height = 44
                };
                partlyUnavailableScheduleListTableViewSection.Add(tableViewCell);
            }

            partlyUnavailableScheduleListTableViewRoot = new TableRoot();
            partlyUnavailableScheduleListTableViewRoot.Add(partlyUnavailableScheduleListTableViewSection);

            //Attach the table root to the table view.
            partlyUnavailableScheduleListTableView.Root = partlyUnavailableScheduleListTableViewRoot;
            stackLayout.Children.Add(partlyUnavailableScheduleListTableView);

            // The Save button exists only when availability is enabled.
            if (CachedData.Instance.IsAvailabilityEnabled())
            {
                CustomButton saveBtn = new CustomButton()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Text = "Save",
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    BackgroundColor = App.BlueGreenBgColor,
                    TextColor = Color.White,
                    Margin = new Thickness(15, -10, 15, 25)
                };
                saveBtn.Clicked += async (sender, e) =>
                {
                    if (partialSchedList != null)
                    {
                        // Only hours are compared, so 9:15–9:45 counts as invalid and 9:00–10:00
                        // passes. Entries added by Add start at 8:00–17:00 and pass.
                        var invalidEvts = partlyUnavailableList.Where(s => s.StartTime.Hour >= s.EndTime.Hour).ToList();
                        // When approval is required, this hour check is skipped and the schedules
                        // are saved as they are.
                        if (invalidEvts.Count == 0 || UserDefaultsManager.IsAvailabilityApprovalRequired)
                        {
                            // The button is disabled before the await so a second tap cannot start
                            // another save while this one runs.
                            saveBtn.IsEnabled = false;
                            await UpdateSchedules();
                            // The page closes first, and the success message is then shown on the
                            // calling page, which must be an AvailabilityPage for the cast to
                            // work.
                            await _navigationService.PopModalAsync();
                            ((_page as AvailabilityPage)).ShowNotif(NotificationType.Success, "Successfully updated date availability", 2);
                        }
                        else
                        {
                            saveBtn.IsEnabled = true;
                            ShowNotification(relativelayout, NotificationType.Error, "End Time should be later than Start Time.", 2);
                        }
                    }
                };
                stackLayout.Children.Add(saveBtn);
            }

            // The content stack fills the relative layout. The activity indicator from
            // GetActivityIndicator is placed over it at the same size.
            relativelayout.Children.Add(stackLayout, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) => { return parent.Width; }), Constraint.RelativeToParent((parent) => { return parent.Height; }));
            var ActivityIndicator = GetActivityIndicator();
            // The same relativelayout is later passed to ShowNotification so validation errors
            // appear on top of this page.
            relativelayout.Children.Add(ActivityIndicator, Constraint.Constant(0.33), Constraint.Constant(0.33), Constraint.RelativeToParent((parent) => { return parent.Width; }), Constraint.RelativeToParent((parent) => { return parent.Height; }));
            this.Content = new ScrollView() { Content = relativelayout };
        }

        /// <summary>
        /// Builds a "Notify Managers" row. Its button text comes from the view model's current
        /// selection.
        /// </summary>
        private StackLayout InitializeSelectManagerLayout()
        {
            StackLayout stackLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(15,5)
            };

            Label label = new Label()
            {
                Text = "Notify Managers",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Utils.GetFontSize(),
                WidthRequest = 80
            };

            this.selectManagerButton = new CustomButton()
            {
                Text = availabilityVM.getSelectManagerButtonText(),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = Utils.GetFontSize(),
                TextColor = Color.Black,
            };
            // Opens SelectManagersPage with this page and the current selection.
            // SelectManagersDoneButtonTapped later stores the new selection and refreshes this
            // button's text.
            this.selectManagerButton.Clicked += (sender, e) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _navigationService.PushModalAsync(new SelectManagersPage(this, availabilityVM.selectedManagers));
                });
            };

            stackLayout.Children.Add(label);
            stackLayout.Children.Add(selectManagerButton);

            return stackLayout;
        }

        private Label InitializeReasonLabel()
        {
            var reasonLabel = new Label()
            {
                Text = "Reason",
                FontSize = Utils.GetFontSize(),
                Margin = new Thickness(15,5)
            };
            return reasonLabel;
        }
        /// <summary>
        /// Builds a rounded box holding a 100-unit-high reason editor. The border width is 0 on iOS
        /// and 1 on other platforms.
        /// </summary>
        private ShapeView InitializeBodyEditor()
        {
            Editor reasonEditor = new Editor()
            {
                HeightRequest = 100,
            };
            // Editor.Text binds two-way by default, so typed text is stored in the view model's
            // Reason, which UpdateSchedules reads.
            reasonEditor.SetBinding(Editor.TextProperty, new Binding("Reason"));

            ShapeView shapeView = new ShapeView()
            {
                ShapeType = ShapeType.Box,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 100,
                CornerRadius = 25,
                BorderColor = Color.Black,
                BorderWidth = Device.RuntimePlatform == Device.iOS ? 0 : 1,
                Color = Color.Transparent,
                Content = reasonEditor,
                Margin = new Thickness(10,0)
            };

            return shapeView;
        }
        /// <summary>
        /// Sends new copies of all events rather than the edited objects. It needs at least one
        /// selected date, because Min and Max throw on an empty sequence.
        /// </summary>
        private async Task UpdateSchedules()
        {
            List<CalendarEventModel> updates = new List<CalendarEventModel>();
            foreach (CalendarEventModel eventModel in this.partlyUnavailableList)
            {
                // Id is carried over so an existing entry keeps its identity. An event whose hours
                // are still both 0 is sent as 8:00–17:00.
                CalendarEventModel timeOffReq = new CalendarEventModel()
                {
                    Id = eventModel.Id,
                    StartTime = ( eventModel.StartTime.Hour == 0 && eventModel.EndTime.Hour == 0) ? 
                        new DateTime(eventModel.StartTime.Year, eventModel.StartTime.Month, eventModel.StartTime.Day, 8, 0, 0) : (eventModel.StartTime),
                    EndTime = (eventModel.StartTime.Hour == 0 && eventModel.EndTime.Hour == 0) ? (new DateTime(eventModel.EndTime.Year, eventModel.EndTime.Month, eventModel.EndTime.Day, 17, 0, 0)) : (eventModel.EndTime),
                    AllDay = false,
                    IsDeleted = false,
                    IsAvailable = false,
                    Title = "Not Available",
                    TimeOffRequest = new TimeOffRequest()
                    {
                        AssignedManagers = CachedData.Instance.ManagerList.ToList(),
                        Reason = this.availabilityVM.Reason
                    }
                };
                updates.Add(timeOffReq);
            }

            DateTime minTempDate = _selectedDates.Min(date => date);
            // Rebuilding through the DateTime constructor drops milliseconds and sets Kind to
            // Unspecified.
            minTempDate = new DateTime(minTempDate.Year, minTempDate.Month, minTempDate.Day, minTempDate.Hour, minTempDate.Minute, minTempDate.Second);

            DateTime maxTempDate = _selectedDates.Max(date => date);
            // The end of the range is the day after the latest selected date. Example: days 3 and
            // 5 at midnight give a range from day 3 00:00 to day 6 00:00.
            maxTempDate = new DateTime(maxTempDate.AddDays(1).Year, maxTempDate.AddDays(1).Month, maxTempDate.AddDays(1).Day, maxTempDate.AddDays(1).Hour, maxTempDate.AddDays(1).Minute, maxTempDate.AddDays(1).Second);

            await availabilityVM.UpdateAvailability(minTempDate, maxTempDate, updates, this.updateLeaves);
        }

        /// <summary>
        /// Example: with two initial rows, position 1 and one selected day, the target is event 1
        /// of group 0. Position 3 gives group 2, which is the second row added.
        /// </summary>
        public void UpdateTime(int position, DateTime startTime, DateTime endTime)
        {
            var daysCount = _selectedDates.Count();
            List<CalendarEventModel> listEvts = new List<CalendarEventModel>();
            // With one group and one selected day, each row maps to one event of that group by
            // position. With one group and several days, every event in the group gets the new
            // times. A row added later uses the group that was appended for it.
            if (position < partialSchedList.Count)
            {
                // With several selected days, the events in group 0 share one set of times, so any
                // initial row applies its times to the whole group.
                if(daysCount == 1)
                {
                    listEvts = new List<CalendarEventModel>() { groupedByEvtTime[0][position] };
                }
                else
                {
                    listEvts = groupedByEvtTime[0];
                }
            }
            else
            {
                listEvts = groupedByEvtTime[position - partialSchedList.Count + 1];
            }
            // Each event keeps its own date and takes the new time of day. Example: an event on
            // day 4 at 8:00 with a startTime of 10:30 becomes day 4 at 10:30.
            foreach (var evt in listEvts)
            {
                evt.StartTime = new DateTime(evt.StartTime.Year, evt.StartTime.Month, evt.StartTime.Day, startTime.Hour, startTime.Minute, startTime.Second);
                evt.EndTime = new DateTime(evt.EndTime.Year, evt.EndTime.Month, evt.EndTime.Day, endTime.Hour, endTime.Minute, endTime.Second);
            }
            // The events of listEvts sit next to each other in partlyUnavailableList, starting
            // where its first event is found. Only as many entries as listEvts holds are written.
            var start = listEvts.Count > 0 ? partlyUnavailableList.FindIndex(e => ReferenceEquals(e, listEvts[0])) : 0;
            int localCtr = 0;
            for(int j = start; j < start + daysCount; j++)
            {
                if(localCtr < listEvts.Count)
                {
                    partlyUnavailableList[j] = listEvts[localCtr];
                }
                localCtr++;
            }
        }

        /// <summary>
        /// Appends one 8:00–17:00 event per selected day to the flat list and as a new group, then
        /// adds one row for the whole group.
        /// </summary>
        private void AddNewSchedule()
        {
            var sameDayEvts = new List<CalendarEventModel>();
            foreach (var date in _selectedDates)
            {
                CalendarEventModel evt = new CalendarEventModel()
                {
                    StartTime = new DateTime(date.Year, date.Month, date.Day, 8, 0, 0),
                    EndTime = new DateTime(date.Year, date.Month, date.Day, 17, 0, 0),
                    AllDay = false,
                    IsDeleted = false,
                    IsAvailable = false,
                    Title = "Not Available"
                };
                this.partlyUnavailableList.Add(evt);
                sameDayEvts.Add(evt);
            }
            groupedByEvtTime.Add(sameDayEvts);
            // The row gets the current ctr, which is then incremented so the next Add maps to the
            // next group. The row shows the first selected day and is 50 units high, while initial
            // rows are 44.
            this.partlyUnavailableScheduleListTableViewSection.Add(new PartiallyUnavailableViewCell(this, ctr++, new DateTime(this._selectedDates[0].Year, 
                            this._selectedDates[0].Month, this._selectedDates[0].Day, 8, 0, 0), 
                            new DateTime(this._selectedDates[0].Year, this._selectedDates[0].Month, this._selectedDates[0].Day, 17, 0, 0), false) 
                            { Height = 50 });
        }
        /// <summary>
        /// Called when manager selection finishes. It stores the new list and updates the button
        /// that InitializeSelectManagerLayout created.
        /// </summary>
        public void SelectManagersDoneButtonTapped(List<EmployeeDto> selectedManagers)
        {
            availabilityVM.selectedManagers = selectedManagers;
            this.selectManagerButton.Text = this.availabilityVM.getSelectManagerButtonText();
        }

        /// <summary>
        /// Holds only the start and end times shown in the initial rows. These items are not
        /// updated when times change, and their count is the boundary UpdateTime uses.
        /// </summary>
        class PartialSchedItem
        {
            public DateTime StartTime { get; set; }
            public DateTime EndTime { get; set; }
        }
    }
}
