/*
 * Builds a manager's detail page for one employee's timesheet on one date. The page stacks
 * read-only sections for the scheduled (published) shift, the staff-submitted timesheet and the
 * timeclock punches, then a Notes block, an Actual section and approve/reject buttons. The entry
 * to be saved lives in CachedData's cached timesheet entry: each Use Times button puts a source
 * entry there through LoadActualData, which also redraws the Actual labels, and the approve,
 * reject, edit and delete handlers read it back before calling the view model. Construction must
 * run in order, because CreateActualLayout picks its starting entry from flags that the Scheduled
 * and Staff sections set. Every edit or save action first calls GetTimeSheetEntryIsLocked and
 * shows an alert instead when the entry is locked.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

using Microsoft.AppCenter.Analytics;

using Xamarin.Forms;

using GalbeRio.Client;
using GalbeRio.Common;
using GalbeRio.Helpers;
using GalbeRio.Common.Models;
using GalbeRio.ViewModels;
using GalbeRio.CustomControls;
using System.Security.Cryptography;
using FFImageLoading.Forms;
using GalbeRio.Common.DependencyService;
using GalbeRio.Interfaces;

namespace GalbeRio.Views.Manager.Timesheets
{
    /// <summary>
    /// Fields hold the timesheet sources passed in, the layouts and labels that LoadActualData and
    /// the notes builders rewrite later, and the flags that link the sections; the view model is
    /// the page's binding context.
    /// </summary>
    public class EmployeeTimeSheetPage : CustomContentPage
    {
        /// <summary>
        /// Inner scroll view holding layout; it sits in relativelayout underneath the empty-view
        /// and activity-indicator overlays.
        /// </summary>
        ScrollView _scrollView;
        /// <summary>
        /// layout is the single vertical column that every section is appended to, in construction
        /// order; notesLayout is the parent of the staff, mobile, tablet and manager note
        /// sub-layouts that reloadNotesLayout rebuilds.
        /// </summary>
        StackLayout layout, scheduledLayout, staffLayout, actualLayout, notesLayout, staffNotesLayout, mobileTimeClockNotesLayout, tabletTimeClockNotesLayout, managersNotesLayout;


        /// <summary>
        /// modelEntry is the stored timesheet under review and the fallback shown when no source is
        /// chosen; staffEntry, publishedShiftEntry and timesheetWithTimeClocks are the sources a
        /// Use Times button can copy; actualEntry is the starting choice made in
        /// CreateActualLayout.
        /// </summary>
        TimesheetEntry modelEntry, staffEntry, actualEntry, publishedShiftEntry, timesheetWithTimeClocks;
        /// <summary>
        /// hasPublishedShiftEntry and hasStaffEntry are set while the Scheduled and Staff sections
        /// are built and are read by CreateActualLayout and LoadActualData, so those sections must
        /// be built first.
        /// </summary>
        bool isApproved, hasPublishedShiftEntry, hasStaffEntry;

        /// <summary>
        /// Height requested for each Use Times and Edit button.
        /// </summary>
        int viewHeight = 44;

        /// <summary>
        /// Labels of the Actual section, created once in CreateActualLayout; afterwards only their
        /// Text is rewritten, by LoadActualData.
        /// </summary>
        Label actualStaffName, actualSitePositionName, actualPositionName, actualShiftSched, actualMealBreak;

        TimesheetViewModel timesheetVm;

        /// <summary>
        /// Set to true when the Edit button opens the edit page, which makes onViewWillAppear
        /// reload the Actual section on return; the first Appearing after construction skips that
        /// reload. Inside LoadActualData a parameter of the same name hides this field.
        /// </summary>
        bool isInitialLoad = false;

        /// <summary>
        /// approveBtn's Text doubles as state: its click handler chooses between approving and
        /// saving by comparing the text with "Approve" or "Save Changes".
        /// </summary>
        CustomButton approveBtn, unapproveBtn, actualUseTimesBtn;
        IDialogService _dialogService;
        string currentDate;

        /// <summary>
        /// When true, LoadActualData and onViewWillAppear turn approveBtn into an enabled green
        /// "Save Changes" button.
        /// </summary>
        public bool HasMadeChanges = false;
        /// <summary>
        /// Root layout stacking the scroll view under the overlays; the timeclock Use Times handler
        /// also passes it to ShowNotification.
        /// </summary>
        RelativeLayout relativelayout;

        /// <summary>
        /// Sections are appended to layout in the order below. CreateActualLayout must follow
        /// CreateScheduledLayout and CreateStaffTimesheet because it reads the flags they set.
        /// approveBtn is created afterwards, before the queued LoadActualData call that touches it
        /// runs.
        /// </summary>
        public EmployeeTimeSheetPage(string currentDate, bool isApproved, TimesheetEntry modelEntry, TimesheetEntry staffEntry, TimesheetEntry publishedShiftEntry, TimesheetEntry timesheetWithTimeclocks, TimesheetViewModel timesheetVm)
        {
            _dialogService = DependencyService.Get<IDialogService>();

            this.isApproved = isApproved;
            this.staffEntry = staffEntry;
            this.timesheetVm = timesheetVm;
            this.modelEntry = modelEntry;
            this.publishedShiftEntry = publishedShiftEntry;
            this.timesheetWithTimeClocks = timesheetWithTimeclocks;

            // Stores the published and staff entries; onViewWillAppear later reads the "published"
            // and "staff" entries back through GetTimesheets.
            CachedData.Instance.SetTimesheets(publishedShiftEntry, staffEntry);

            this.currentDate = currentDate;

            // The view model is the binding context; its IsBusy flag is set around the notes fetch
            // queued below.
            BindingContext = timesheetVm;

            this.Title = currentDate;

            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetBackButtonTitle(this, "Back");

            layout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // The lock banner is added first so it sits at the top of the column.
            if (GetTimeSheetEntryIsLocked())
            {
                CreateTimeSheetLockedLayout();
            }
            CreateScheduledLayout();
            // The Staff section is built only when staff timesheets are enabled; otherwise
            // staffLayout stays null and hasStaffEntry stays false.
            if (CachedData.Instance.IsStaffTimesheetEnabled)
            {
                CreateStaffTimesheet();
            }
            // The Timeclock section needs either kind of timeclock enabled and at least one clock
            // entry. Otherwise CreateTimeclockLayout is skipped and the timeclock entry never
            // reaches the cache.
            if ((CachedData.Instance.IsTimeclockEnabled() || CachedData.Instance.isMobileTimeClockEnabled()) && timesheetWithTimeclocks != null && timesheetWithTimeclocks.TimeClockEntries != null && timesheetWithTimeclocks.TimeClockEntries.Count > 0)
            {
                CreateTimeclockLayout();
            }
            // The Notes container starts with only its heading; its sub-layouts are added later by
            // reloadNotesLayout.
            layout.Children.Add(notesLayout = InitializeNotesLayout());
            CreateActualLayout();
            CreateApproveUnapproveButtons();

            // Delete is offered only when there is no published shift entry at all.
            if (this.publishedShiftEntry == null)
            {
                ToolbarItems.Add(new ToolbarItem("Delete", null, async () =>
                {
                    if (GetTimeSheetEntryIsLocked())
                    {
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_TIMESHEET_LOCKED_MESSAGE);
                        return;
                    }
                    // The id comes from the cached entry, which is whatever the Actual section
                    // currently holds, not from modelEntry. If that entry has no id, nothing is
                    // deleted, but the page still closes.
                    var id = CachedData.Instance.GetCachedTimesheetEntry().Id;
                    if (id.HasValue)
                    {
                        timesheetVm.DeleteTimesheet(id.Value);
                    }
                    await this.Navigation.PopAsync();
                }));
            }

            // Appearing also fires on the first show; onViewWillAppear then only rebuilds notes,
            // because the isInitialLoad field is still false.
            this.Appearing += onViewWillAppear;

            _scrollView = new ScrollView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = layout
            };

            relativelayout = new RelativeLayout();

            // The scroll view is pinned at 0,0 and sized to the parent, so it fills the relative
            // layout.
            relativelayout.Children.Add(_scrollView,
            Constraint.Constant(0),
            Constraint.Constant(0),
            Constraint.RelativeToParent((parent) =>
            {
                return parent.Width;
            }),
                 Constraint.RelativeToParent((parent) =>
            {
                return parent.Height;
            }));

            // The empty view and the activity indicator below use a fixed 0.33-unit offset and the
            // parent's full size, so they cover the scroll view when shown.
            relativelayout.Children.Add(InitializeEmptyView("Getting Timesheets..."),
             Constraint.Constant(.33),
             Constraint.Constant(.33),
            Constraint.RelativeToParent((parent) =>
            {
                return parent.Width;
            }),
                 Constraint.RelativeToParent((parent) =>
            {
                return parent.Height;
            })); ;

            relativelayout.Children.Add(GetActivityIndicator(),
            Constraint.Constant(.33),
            Constraint.Constant(.33),
           Constraint.RelativeToParent((parent) =>
           {
               return parent.Width;
           }),
                Constraint.RelativeToParent((parent) =>
           {
               return parent.Height;
           }));

            // The relative layout is wrapped in a second scroll view to form the page content.
            this.Content = new ScrollView() { Content = relativelayout };

            // Runs after the constructor returns. The page layout is hidden, the Actual section is
            // filled from the entry CreateActualLayout cached, then notes are fetched and the
            // layout is shown again.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                IsPageLayoutShown(false, layout);
                // Passing true marks the initial load, so an approved modelEntry is shown as
                // stored and HasMadeChanges is not set.
                LoadActualData(CachedData.Instance.GetCachedTimesheetEntry(), true);

                timesheetVm.IsBusy = true;

                // Notes can only be fetched for a saved timesheet. An entry without an Id gets an
                // empty list on modelEntry, and the view model's notes are left as they were.
                if (modelEntry.Id.HasValue)
                {
                    await timesheetVm.GetTimeSheetNotes(modelEntry.Id.Value);
                    modelEntry.TimeSheetNotes = timesheetVm.TimeSheetNotes;
                }
                else
                {
                    modelEntry.TimeSheetNotes = new List<TimeSheetNote>();
                }

                // reloadNotesLayout reads the view model's notes, not modelEntry's.
                reloadNotesLayout();
                timesheetVm.IsBusy = false;
                IsPageLayoutShown(true, layout);

            });
        }



        /// <summary>
        /// On a return from the edit page the Actual section is refreshed twice: once at once from
        /// the cache, and again after the published and staff entries are read back on a background
        /// task. Notes are rebuilt on every appearance.
        /// </summary>
        void onViewWillAppear(object sender, EventArgs e)
        {
            if (isInitialLoad)
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    var cachedEntry = CachedData.Instance.GetCachedTimesheetEntry();
                    LoadActualData(cachedEntry, false);

                    // This runs before the label update that LoadActualData queues, so the button
                    // is restyled without waiting for it.
                    if (HasMadeChanges)
                    {
                        approveBtn.BackgroundColor = App.GreenBGColor;
                        approveBtn.Text = "Save Changes";
                        approveBtn.IsEnabled = true;
                    }
                });

                // Task.Run keeps the fetch off the UI thread. The fields are replaced, so later
                // Use Times clicks copy the refreshed objects. ContinueWith runs whether or not
                // the fetch faulted, so the Actual labels are reloaded either way.
                Task.Run(async () =>
                {
                    var timesheets = await CachedData.Instance.GetTimesheets();
                    publishedShiftEntry = timesheets["published"];
                    staffEntry = timesheets["staff"];
                }).ContinueWith(t =>
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        var cachedEntry = CachedData.Instance.GetCachedTimesheetEntry();
                        LoadActualData(cachedEntry, false);
                    });
                });
            }
            reloadNotesLayout();
        }

        /// <summary>
        /// Does nothing while the view model's notes are null. Otherwise the Notes block is hidden
        /// when there are zero notes, and the group builders run in a fixed order: staff, mobile
        /// timeclock, tablet timeclock, manager.
        /// </summary>
        void reloadNotesLayout()
        {
            if (timesheetVm.TimeSheetNotes == null)
            {
                return;
            }
            notesLayout.IsVisible = timesheetVm.TimeSheetNotes.Count() == 0 ? false : true;
            CreateStaffNotesLayout();
            CreateMobileTimeClockNotesLayout();
            CreateTimeClockNotesLayout();
            CreateManagerNotesLayout();
        }

        /// <summary>
        /// Adds a centred row with the lock icon and the locked message. The row is built once
        /// during construction.
        /// </summary>
        void CreateTimeSheetLockedLayout()
        {
            StackLayout timeStamp = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 2,
                Margin = new Thickness(0, 10, 0, 0)
            };

            Image lockIcon = new Image
            {
                Source = Constants.ICON_LOCK_PATH,
                HeightRequest = 15,
                WidthRequest = 15,
                Margin = new Thickness(0, 0, 10, 0),
            };

            timeStamp.Children.Add(lockIcon);

            Label timestampLabel = new Label
            {
                Text = Constants.ALERTVIEW_TIMESHEET_LOCKED_MESSAGE,
                FontSize = Utils.GetFontSize(),
                TextColor = Color.Black,
                LineBreakMode = LineBreakMode.TailTruncation
            };

            timeStamp.Children.Add(timestampLabel);

            layout.Children.Add(timeStamp);
        }

        /// <summary>
        /// Builds the read-only Scheduled block. Values are shown only when the published entry has
        /// a PublishedShiftId; otherwise each label keeps just its caption, such as "Staff: ".
        /// </summary>
        void CreateScheduledLayout()
        {
            scheduledLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            StackLayout infoLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = 10
            };

            // A published entry without a PublishedShiftId counts as no schedule when
            // CreateActualLayout picks its starting entry.
            if (publishedShiftEntry != null && publishedShiftEntry.PublishedShiftId != null)
            {
                hasPublishedShiftEntry = true;
            }

            Label scheduleMainLabel = new Label()
            {
                FontSize = 20,
                Text = "Scheduled",
                TextColor = Color.Black,
                LineBreakMode = LineBreakMode.TailTruncation
            };

            infoLayout.Children.Add(scheduleMainLabel);

            Label staffLabel = new Label()
            {
                Text = "Staff: " + (publishedShiftEntry != null && publishedShiftEntry.PublishedShiftId != null ? $"{publishedShiftEntry.Employee?.FullNameKnownAsWithSubcon}" : ""),
                FontSize = Utils.GetFontSize(),
                LineBreakMode = LineBreakMode.TailTruncation
            };

            infoLayout.Children.Add(staffLabel);

            Label siteLabel = new Label()
            {
                Text = "Site: " + (publishedShiftEntry != null && publishedShiftEntry.PublishedShiftId != null ? $"{publishedShiftEntry.PositionName}" : ""),
                FontSize = Utils.GetFontSize(),
                LineBreakMode = LineBreakMode.TailTruncation
            };

            infoLayout.Children.Add(siteLabel);

            // The Position row depends on the company setting; CreateActualLayout applies the same
            // rule to its Position label.
            if (CachedData.Instance.CompanyConfig.AllowSitePositions)
            {
                Label sitePositionLabel = new Label()
                {
                    Text = "Position: " + (publishedShiftEntry != null && publishedShiftEntry.PublishedShiftId != null ? $"{publishedShiftEntry.SitePositionName}" : ""),
                    FontSize = Utils.GetFontSize(),
                    LineBreakMode = LineBreakMode.TailTruncation
                };

                infoLayout.Children.Add(sitePositionLabel);
            }

            Label shiftLabel = new Label()
            {
                Text = "Shift: " + (publishedShiftEntry != null && publishedShiftEntry.PublishedShiftId != null ? $"{Utils.GetTimeDisplayText(publishedShiftEntry.StartTime)} - {Utils.GetTimeDisplayText(publishedShiftEntry.EndTime)}" : ""),
                FontSize = Utils.GetFontSize(),
                LineBreakMode = LineBreakMode.TailTruncation
            };

            infoLayout.Children.Add(shiftLabel);

            // For example, BreakMinutes 30 shows as "Meal Break: 30 minutes".
            Label breakLabel = new Label()
            {
                Text = "Meal Break: " + (publishedShiftEntry != null && publishedShiftEntry.PublishedShiftId != null ? $"{publishedShiftEntry.BreakMinutes.ToString() + " minutes"}" : ""),
                FontSize = Utils.GetFontSize(),
                LineBreakMode = LineBreakMode.TailTruncation
            };

            infoLayout.Children.Add(breakLabel);

            scheduledLayout.Children.Add(infoLayout);

            // Visible only when a scheduled shift exists, so the handler below is reachable only
            // with one.
            var usePublishedTimesBtn = new CustomButton()
            {
                HeightRequest = viewHeight,
                BackgroundColor = App.GrayBgColor,
                TextColor = Color.White,
                Text = "Use Times >",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = (publishedShiftEntry != null && publishedShiftEntry.PublishedShiftId != null ? true : false),
                WidthRequest = 100,
                Margin = new Thickness(0, 0, 15, 0)
            };

            usePublishedTimesBtn.Clicked += (object sender, EventArgs e) =>
            {
                if (GetTimeSheetEntryIsLocked())
                {
                    _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_TIMESHEET_LOCKED_MESSAGE);
                    return;
                }
                // The published entry object is modified to take modelEntry's Id (0 when
                // modelEntry has none), so the entry later saved from the cache carries the
                // reviewed timesheet's Id.
                publishedShiftEntry.Id = modelEntry.Id ?? default(int);
                LoadActualData(publishedShiftEntry, false);
            };
            scheduledLayout.Children.Add(usePublishedTimesBtn);

            layout.Children.Add(scheduledLayout);
        }

        /// <summary>
        /// Builds the Staff Timesheet block from staffEntry. Labels get values only when staffEntry
        /// exists and staff timesheets are enabled.
        /// </summary>
        void CreateStaffTimesheet()
        {
            staffLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = CachedData.Instance.IsStaffTimesheetEnabled
            };

            StackLayout infoLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = 10
            };

            // hasStaffEntry feeds the starting choice made in CreateActualLayout.
            if (staffEntry != null && CachedData.Instance.IsStaffTimesheetEnabled)
            {
                hasStaffEntry = true;
            }


            Label scheduleMainLabel = new Label()
            {
                FontSize = 20,
                Text = "Staff Timesheet",
                TextColor = Color.Black,
                LineBreakMode = LineBreakMode.TailTruncation
            };

            infoLayout.Children.Add(scheduleMainLabel);

            Label staffLabel = new Label()
            {
                Text = "Staff: " + (staffEntry != null && CachedData.Instance.IsStaffTimesheetEnabled ? $"{ staffEntry.Employee?.FullNameKnownAsWithSubcon}" : ""),
                FontSize = Utils.GetFontSize(),
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            infoLayout.Children.Add(staffLabel);

            Label siteLabel = new Label()
            {
                Text = "Site: " + (staffEntry != null && CachedData.Instance.IsStaffTimesheetEnabled ? $"{staffEntry.PositionName}" : ""),
                FontSize = Utils.GetFontSize(),
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            infoLayout.Children.Add(siteLabel);

            Label shiftLabel = new Label()
            {
                Text = "Shift: " + (staffEntry != null && CachedData.Instance.IsStaffTimesheetEnabled ? $"{ Utils.GetTimeDisplayText(staffEntry.StartTime)} - { Utils.GetTimeDisplayText(staffEntry.EndTime)}" : ""),
                FontSize = Utils.GetFontSize(),
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            infoLayout.Children.Add(shiftLabel);

            Label breakLabel = new Label()
            {
                Text = "Meal Break: " + (staffEntry != null && CachedData.Instance.IsStaffTimesheetEnabled ? $"{staffEntry.BreakMinutes.ToString() + " minutes"}" : ""),
                FontSize = Utils.GetFontSize(),
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            infoLayout.Children.Add(breakLabel);

            staffLayout.Children.Add(infoLayout);

            // Shown only when staffEntry exists and the feature is enabled; the handler checks the
            // same condition again at click time.
            var useStaffTimesBtn = new CustomButton()
            {
                HeightRequest = viewHeight,
                BackgroundColor = App.GrayBgColor,
                TextColor = Color.White,
                Text = "Use Times >",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = (staffEntry == null || CachedData.Instance.IsStaffTimesheetEnabled == false) == true ? false : true,
                WidthRequest = 100,
                Margin = new Thickness(0, 0, 15, 0)
            };

            useStaffTimesBtn.Clicked += (object sender, EventArgs e) =>
            {
                if (GetTimeSheetEntryIsLocked())
                {
                    _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_TIMESHEET_LOCKED_MESSAGE);
                    return;
                }
                if (staffEntry != null && CachedData.Instance.IsStaffTimesheetEnabled)
                {
                    // Copies modelEntry's Id (0 if none), as the scheduled button does. It also
                    // copies a non-negative TimesheetEntryType, so the staff times keep the
                    // reviewed entry's type.
                    staffEntry.Id = modelEntry.Id ?? default(int);
                    if (modelEntry != null && modelEntry.TimesheetEntryType >= 0)
                    {
                        staffEntry.TimesheetEntryType = modelEntry.TimesheetEntryType;
                    }
                    LoadActualData(staffEntry, false);
                }
            };
            staffLayout.Children.Add(useStaffTimesBtn);

            layout.Children.Add(staffLayout);
        }


        /// <summary>
        /// Builds the Timeclock block from the Work and Break clock entries. It also rewrites
        /// timesheetWithTimeClocks' StartTime and EndTime, so its Use Times button loads the
        /// clocked shift.
        /// </summary>
        void CreateTimeclockLayout()
        {
            StackLayout timeclockMainLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            StackLayout timeclockInfoLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = 10,
            };


            Label timeclockMainLabel = new Label()
            {
                FontSize = 20,
                Text = "Timeclock",
                TextColor = Color.Black,
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            timeclockInfoLayout.Children.Add(timeclockMainLabel);

            var staffName = "Staff:";
            var siteName = "Site:";
            var shift = "Shift:";
            var mealBreak = "Meal Break:";


            if (timesheetWithTimeClocks != null && timesheetWithTimeClocks.TimeClockEntries != null)
            {
                // Caches the timeclock entry, but CreateActualLayout runs later and replaces the
                // cache with its own choice, so this is not what the Actual section starts with.
                CachedData.Instance.SetCachedTimesheetEntry(timesheetWithTimeClocks);

                // A null PositionName keeps the bare "Site:" caption.
                if (timesheetWithTimeClocks.PositionName != null)
                {
                    siteName = $"Site: {timesheetWithTimeClocks.PositionName}";
                }

                staffName = $"Staff: {timesheetWithTimeClocks.Employee?.FullNameKnownAsWithSubcon}";

                if (timesheetWithTimeClocks.TimeClockEntries != null)
                {
                    // The Work clock entry supplies the shift start and end. Its start and end are
                    // written onto the timeclock entry so that "Use Times" copies them.
                    var clockTimes = timesheetWithTimeClocks.TimeClockEntries.Where(t => t.EntryType == TimeClockEntryType.Work).FirstOrDefault();

                    // When there is no Work entry, or it has no TimeOut, EndTime becomes
                    // DateTime.MinValue. That value marks an unfinished shift here, at the button
                    // check below and in LoadActualData, which shows it as "Open".
                    timesheetWithTimeClocks.EndTime = clockTimes?.TimeOut ?? DateTime.MinValue;
                    if (clockTimes != null)
                    {
                        timesheetWithTimeClocks.StartTime = clockTimes.TimeIn;
                    }

                    // A TimeOut equal to DateTime.MinValue is treated like a missing one, so the
                    // start time is followed by "- Open".
                    if (clockTimes != null && clockTimes.TimeOut != null && clockTimes.TimeOut != DateTime.MinValue)
                    {
                        shift = $"Shift: { Utils.GetTimeDisplayText(clockTimes.TimeIn)} - { Utils.GetTimeDisplayText(clockTimes.TimeOut.Value)}";
                    }
                    else if (clockTimes != null)
                    {
                        shift = $"Shift: { Utils.GetTimeDisplayText(clockTimes.TimeIn)} - Open";
                    }

                    // The meal break is the sum of all Break entries that have ended. For
                    // example, 12:00–12:30 plus 15:00–15:10:24 gives 40.4 minutes, shown as 40.
                    var breakTimes = timesheetWithTimeClocks.TimeClockEntries.Where(t => t.EntryType == TimeClockEntryType.Break).ToList();
                    // Math.Round rounds halves to even, so 40.5 minutes shows as 40 and 41.5 as
                    // 42. A zero total leaves the bare "Meal Break:" caption.
                    double totalMinutes = 0;
                    if (breakTimes != null)
                    {
                        foreach (var entry in breakTimes)
                        {
                            if (entry.TimeOut.HasValue)
                            {
                                totalMinutes += (entry.TimeOut.Value - entry.TimeIn).TotalMinutes;
                            }
                        }

                        if (totalMinutes > 0)
                        {
                            mealBreak = $"Meal Break: {(int)Math.Round(totalMinutes)} minutes";
                        }
                    }
                }
            }

            var staffNameLabel = new Label()
            {
                FontSize = Utils.GetFontSize(),
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = staffName
            };

            timeclockInfoLayout.Children.Add(staffNameLabel);

            var siteNameLabel = new Label()
            {
                FontSize = Utils.GetFontSize(),
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = siteName
            };

            timeclockInfoLayout.Children.Add(siteNameLabel);

            var shiftLabel = new Label()
            {
                FontSize = Utils.GetFontSize(),
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = shift
            };
            timeclockInfoLayout.Children.Add(shiftLabel);

            var breakLabel = new Label()
            {
                FontSize = Utils.GetFontSize(),
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = mealBreak
            };
            timeclockInfoLayout.Children.Add(breakLabel);

            timeclockMainLayout.Children.Add(timeclockInfoLayout);

            // The whole Timeclock block, not only its button, is added to the page only when the
            // Work entry has ended; an open shift leaves the section off the page.
            if (timesheetWithTimeClocks.EndTime != DateTime.MinValue)
            {
                var timeclockUseBtn = new CustomButton()
                {
                    HeightRequest = viewHeight,
                    BackgroundColor = App.GrayBgColor,
                    TextColor = Color.White,
                    Text = "Use Times >",
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    WidthRequest = 100,
                    Margin = new Thickness(0, 0, 15, 0)
                };

                timeclockUseBtn.Clicked += (object sender, EventArgs e) =>
                {
                    if (GetTimeSheetEntryIsLocked())
                    {
                        _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_TIMESHEET_LOCKED_MESSAGE);
                        return;
                    }

                    // EndTime is checked again because it is read from the shared object at click
                    // time.
                    if(timesheetWithTimeClocks.EndTime == DateTime.MinValue)
                    {
                        ShowNotification(relativelayout, NotificationType.Error, "Cannot use times of a shift that hasn't ended.", 3);
                        return;
                    }


                    // Convert.ToInt16 rounds to the nearest whole minute with ties to even,
                    // matching the label. It throws OverflowException above 32767 minutes.
                    timesheetWithTimeClocks.BreakMinutes = Convert.ToInt16(GetTotatlBreakMinutes(timesheetWithTimeClocks));
                    // Unlike the scheduled and staff buttons, no Id is copied from modelEntry
                    // here, so the timeclock entry keeps its own Id when it becomes the cached
                    // entry.
                    LoadActualData(timesheetWithTimeClocks, false, true);
                };

                timeclockMainLayout.Children.Add(timeclockUseBtn);

                layout.Children.Add(timeclockMainLayout);
            }
        }

        /// <summary>
        /// Uses the same rule as the Timeclock label: only ended Break entries count, and the
        /// total is in minutes.
        /// </summary>
        double GetTotatlBreakMinutes(TimesheetEntry entry)
        {
            // Expects TimeClockEntries to be non-null, as it is whenever the Timeclock section
            // with this button was built. A Break entry without a TimeOut adds nothing.
            double totalMinutes = 0;
            var breakEntries = entry.TimeClockEntries.Where(t => t.EntryType == TimeClockEntryType.Break).ToList();
            if (breakEntries != null)
            {
                foreach (var breakEntry in breakEntries)
                {
                    if(breakEntry.TimeOut.HasValue)
                    {
                        totalMinutes += (breakEntry.TimeOut.Value - breakEntry.TimeIn).TotalMinutes;
                    }
                }
            }

            return totalMinutes;
        }

        /// <summary>
        /// Returns the Notes container holding only its heading; the constructor stores it in
        /// notesLayout, and the group builders append to it.
        /// </summary>
        StackLayout InitializeNotesLayout()
        {
            StackLayout notesContainerLayout = new StackLayout
            {
                Padding = 10,
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };

            var notesMainLabel = new Label()
            {
                FontSize = 20,
                Text = "Notes",
                TextColor = Color.Black,
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            notesContainerLayout.Children.Add(notesMainLabel);

            return notesContainerLayout;
        }

        /// <summary>
        /// Shows only the first note from the web staff entry or mobile submit sources, under a
        /// "Staff" heading.
        /// </summary>
        void CreateStaffNotesLayout()
        {
            // The previous sub-layout is emptied, not removed, so it stays in notesLayout as an
            // empty child and a fresh one is appended after it. Repeated reloads therefore add
            // empty children but never repeat note text.
            if (staffNotesLayout != null)
            {
                staffNotesLayout.Children.Clear();
            }

            staffNotesLayout = new StackLayout
            {
                Spacing = 3,
                Orientation = StackOrientation.Vertical
            };

            // FirstOrDefault returns null when no staff note exists, and then no staff group is
            // added.
            var entries = timesheetVm.TimeSheetNotes.Where(t => t.Source == TimeSheetNoteSource.WebStaffEntry || t.Source == TimeSheetNoteSource.MobileSubmitTimeSheet).FirstOrDefault();

            if (entries == null)
            {
                return;
            }

            var sourceLabel = new Label()
            {
                Text = "Staff",
                FontSize = Utils.GetFontSize(),
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            var noteLabel = new Label()
            {
                Text = $"- {entries.Note}",
                FontSize = Utils.GetFontSize(),
                LineBreakMode = LineBreakMode.WordWrap,
                Margin = new Thickness(8, 0, 8, 0)
            };
            staffNotesLayout.Children.Add(sourceLabel);
            staffNotesLayout.Children.Add(noteLabel);

            notesLayout.Children.Add(staffNotesLayout);
        }

        /// <summary>
        /// Groups mobile timeclock notes by event, in the order clock in, start break, end break,
        /// clock out. Each event gets a sub-heading with its notes indented beneath; events with no
        /// notes get no sub-heading.
        /// </summary>
        void CreateMobileTimeClockNotesLayout()
        {
            if (mobileTimeClockNotesLayout != null)
            {
                mobileTimeClockNotesLayout.Children.Clear();
            }

            mobileTimeClockNotesLayout = new StackLayout
            {
                Spacing = 1,
                Orientation = StackOrientation.Vertical
            };

            var entries = timesheetVm.TimeSheetNotes.Where(t => t.Source == TimeSheetNoteSource.MobileTimeClockClockIn
                                                || t.Source == TimeSheetNoteSource.MobileTimeClockStartBreak
                                                || t.Source == TimeSheetNoteSource.MobileTimeClockEndBreak
                                                || t.Source == TimeSheetNoteSource.MobileTimeClockClockOut).ToList();

            // With no mobile timeclock notes, nothing is added to notesLayout.
            if (entries == null || entries.Count() == 0)
            {
                return;
            }

            Label mobileTimeClockLabel = new Label()
            {
                Text = "Mobile TimeClock",
                FontSize = Utils.GetFontSize(),
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            mobileTimeClockNotesLayout.Children.Add(mobileTimeClockLabel);

            // This fixed list sets the display order, regardless of the order the notes arrive in.
            foreach (var source in new List<TimeSheetNoteSource> { TimeSheetNoteSource.MobileTimeClockClockIn, TimeSheetNoteSource.MobileTimeClockStartBreak, TimeSheetNoteSource.MobileTimeClockEndBreak, TimeSheetNoteSource.MobileTimeClockClockOut })
            {
                var getNotes = entries.Where(t => t.Source == source).ToList();
                if (getNotes.Count() == 0)
                {
                    continue;
                }

                var mobileTimeSourceLabel = new Label()
                {
                    Text = GetTimeSheetNoteSource(source),
                    FontSize = Utils.GetFontSize(),
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Margin = new Thickness(8, 0, 8, 0)
                };

                mobileTimeClockNotesLayout.Children.Add(mobileTimeSourceLabel);

                foreach (var note in getNotes)
                {
                    var noteLabel = new Label()
                    {
                        Text = $"- {note.Note}",
                        FontSize = Utils.GetFontSize(),
                        LineBreakMode = LineBreakMode.WordWrap,
                        Margin = new Thickness(12, 0, 12, 0)
                    };

                    mobileTimeClockNotesLayout.Children.Add(noteLabel);
                }
            }

            notesLayout.Children.Add(mobileTimeClockNotesLayout);
        }


        /// <summary>
        /// Uses the same grouping as the mobile notes, for the tablet timeclock sources, under a
        /// "TimeClock" heading.
        /// </summary>
        void CreateTimeClockNotesLayout()
        {
            if (tabletTimeClockNotesLayout != null)
            {
                tabletTimeClockNotesLayout.Children.Clear();
            }

            tabletTimeClockNotesLayout = new StackLayout
            {
                Spacing = 1,
                Orientation = StackOrientation.Vertical
            };

            var entries = timesheetVm.TimeSheetNotes.Where(t => t.Source == TimeSheetNoteSource.TabletTimeClockClockIn
                                                || t.Source == TimeSheetNoteSource.TabletTimeClockStartBreak
                                                || t.Source == TimeSheetNoteSource.TabletTimeClockEndBreak
                                                || t.Source == TimeSheetNoteSource.TabletTimeClockClockOut).ToList();

            if (entries == null || entries.Count() == 0)
            {
                return;
            }

            Label tabletClockLabel = new Label()
            {
                Text = "TimeClock",
                FontSize = Utils.GetFontSize(),
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            tabletTimeClockNotesLayout.Children.Add(tabletClockLabel);

            foreach (var source in new List<TimeSheetNoteSource> { TimeSheetNoteSource.TabletTimeClockClockIn, TimeSheetNoteSource.TabletTimeClockStartBreak, TimeSheetNoteSource.TabletTimeClockEndBreak, TimeSheetNoteSource.TabletTimeClockClockOut })
            {
                var getNotes = entries.Where(t => t.Source == source).ToList();
                if (getNotes.Count() == 0)
                {
                    continue;
                }

                var tableTimeSourceLabel = new Label()
                {
                    Text = GetTimeSheetNoteSource(source),
                    FontSize = Utils.GetFontSize(),
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Margin = new Thickness(8, 0, 8, 0)
                };

                tabletTimeClockNotesLayout.Children.Add(tableTimeSourceLabel);

                foreach (var note in getNotes)
                {
                    var noteLabel = new Label()
                    {
                        Text = $"- {note.Note}",
                        FontSize = Utils.GetFontSize(),
                        LineBreakMode = LineBreakMode.WordWrap,
                        Margin = new Thickness(12, 0, 12, 0)
                    };

                    tabletTimeClockNotesLayout.Children.Add(noteLabel);
                }
            }

            notesLayout.Children.Add(tabletTimeClockNotesLayout);
        }


        /// <summary>
        /// Lists every manager note, from the web timesheet or mobile approve sources, in list
        /// order.
        /// </summary>
        void CreateManagerNotesLayout()
        {
            if (managersNotesLayout != null)
            {
                managersNotesLayout.Children.Clear();
            }

            managersNotesLayout = new StackLayout
            {
                Spacing = 1,
                Orientation = StackOrientation.Vertical
            };

            var managerNotes = timesheetVm.TimeSheetNotes.Where(t => t.Source == TimeSheetNoteSource.WebManagerTimeSheet || t.Source == TimeSheetNoteSource.MobileApproveTimeSheet).ToList();

            if (managerNotes == null || managerNotes.Count() == 0)
            {
                return;
            }

            var managerLabel = new Label()
            {
                Text = "Manager Notes",
                FontSize = Utils.GetFontSize(),
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            managersNotesLayout.Children.Add(managerLabel);

            foreach (var timeSheetNote in managerNotes)
            {
                // The author is looked up by matching CreatedBy against active employees'
                // EmployeeID. A match gives text such as "[full name]: note text"; otherwise the
                // note text stands alone.
                var manager = CachedData.Instance.ActiveEmployees.Where(e => e.EmployeeID == timeSheetNote.CreatedBy).FirstOrDefault();

                var noteText = manager != null ? $"[{manager.FullName}]: {timeSheetNote.Note}" : $"{timeSheetNote.Note}";
                var noteLabel = new Label()
                {
                    Text = $"{noteText}",
                    FontSize = Utils.GetFontSize(),
                    LineBreakMode = LineBreakMode.WordWrap,
                    Margin = new Thickness(8, 0, 8, 0)
                };

                managersNotesLayout.Children.Add(noteLabel);
            }

            notesLayout.Children.Add(managersNotesLayout);
        }

        /// <summary>
        /// Builds the Actual block, chooses the entry it starts from and caches that entry.
        /// </summary>
        void CreateActualLayout()
        {
            actualLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            StackLayout infoLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = 10
            };


            Label scheduleMainLabel = new Label()
            {
                FontSize = 20,
                Text = "Actual",
                TextColor = Color.Black,
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            infoLayout.Children.Add(scheduleMainLabel);

            // With both a scheduled and a staff entry, or with neither, actualEntry is null and
            // LoadActualData falls back to modelEntry. With exactly one, that entry is used after
            // taking modelEntry's Id (0 if none).
            if (hasPublishedShiftEntry && hasStaffEntry)
            {
                actualEntry = null;
            }
            else if (hasPublishedShiftEntry && !hasStaffEntry)
            {
                actualEntry = publishedShiftEntry;
                actualEntry.Id = modelEntry.Id ?? default(int);

            }
            else if (!hasPublishedShiftEntry && hasStaffEntry)
            {
                actualEntry = staffEntry;
                actualEntry.Id = modelEntry.Id ?? default(int);
            }
            else
            {
                actualEntry = null;
            }

            // This cached entry is what the constructor's queued LoadActualData and the approve,
            // reject, delete and edit actions read.
            CachedData.Instance.SetCachedTimesheetEntry(actualEntry);

            actualStaffName = new Label()
            {
                FontSize = Utils.GetFontSize(),
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            infoLayout.Children.Add(actualStaffName);

            actualPositionName = new Label()
            {
                FontSize = Utils.GetFontSize(),
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            infoLayout.Children.Add(actualPositionName);

            actualSitePositionName = new Label()
            {
                FontSize = Utils.GetFontSize(),
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            // The Position label is always created so LoadActualData can set its text, but it
            // appears on screen only when site positions are allowed.
            if (CachedData.Instance.CompanyConfig.AllowSitePositions)
            {
                infoLayout.Children.Add(actualSitePositionName);
            }

            actualShiftSched = new Label()
            {
                FontSize = Utils.GetFontSize(),
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            infoLayout.Children.Add(actualShiftSched);

            actualMealBreak = new Label()
            {
                FontSize = Utils.GetFontSize(),
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            infoLayout.Children.Add(actualMealBreak);

            actualLayout.Children.Add(infoLayout);

            actualUseTimesBtn = new CustomButton()
            {
                HeightRequest = viewHeight,
                BackgroundColor = App.GrayBgColor,
                TextColor = Color.White,
                Text = "Edit >",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 100,
                Margin = new Thickness(0, 0, 15, 0)
            };

            // Opens the edit page with the cached entry and the current notes. Setting
            // isInitialLoad first makes onViewWillAppear reload the Actual section when the user
            // comes back.
            actualUseTimesBtn.Clicked += (object sender, EventArgs e) =>
            {
                if (GetTimeSheetEntryIsLocked())
                {
                    _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_TIMESHEET_LOCKED_MESSAGE);
                    return;
                }
                isInitialLoad = true;
                var cachedEntry = CachedData.Instance.GetCachedTimesheetEntry();
                // Makes sure the edit page receives a list, storing an empty one on the view model
                // when notes are null.
                if (timesheetVm.TimeSheetNotes == null)
                {
                    timesheetVm.TimeSheetNotes = new List<TimeSheetNote>();
                }
                cachedEntry.TimeSheetNotes = timesheetVm.TimeSheetNotes;
                EditTimesheetPage editPage = new EditTimesheetPage(this, cachedEntry);
                // PushAsync is not awaited, so the handler returns while navigation is still in
                // progress.
                Navigation.PushAsync(editPage);
            };
            actualLayout.Children.Add(actualUseTimesBtn);

            layout.Children.Add(actualLayout);
        }

        /// <summary>
        /// Fills the Actual labels and updates the cache, choosing between modelEntry and
        /// actualData. The work is queued on the main thread, so callers return before the labels
        /// change. In here isInitialLoad means the parameter, not the field.
        /// </summary>
        void LoadActualData(TimesheetEntry actualData, bool isInitialLoad, bool isAutoSave = false)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                // With no source given, modelEntry is cached and shown.
                if (actualData == null)
                {
                    CachedData.Instance.SetCachedTimesheetEntry(modelEntry);
                    if (modelEntry.Approved)
                    {
                        actualStaffName.Text = "Staff: " + $"{modelEntry.Employee?.FullNameKnownAsWithSubcon}";
                        actualPositionName.Text = "Site: " + modelEntry.PositionName;
                        actualSitePositionName.Text = "Position: " + modelEntry.SitePositionName;
                        actualShiftSched.Text = "Shift: " + $"{Utils.GetTimeDisplayText(modelEntry.StartTime)} - { (modelEntry.EndTime == DateTime.MinValue ? "Open" : Utils.GetTimeDisplayText(modelEntry.EndTime))}";
                        actualMealBreak.Text = "Meal Break: " + $"{modelEntry.BreakMinutes.ToString() + " minutes"}";

                        // Any load of an approved entry after the initial one counts as a change.
                        if (!isInitialLoad)
                        {
                            HasMadeChanges = true;
                        }
                    }
                    else
                    {
                        // For an unapproved entry that has both a scheduled and a staff entry,
                        // every value is left blank, so no default is presented.
                        actualStaffName.Text = "Staff: " + (hasPublishedShiftEntry && hasStaffEntry ? "" : $"{modelEntry.Employee?.FullNameKnownAsWithSubcon}");
                        actualPositionName.Text = "Site: " + (hasPublishedShiftEntry && hasStaffEntry ? "" : $"{modelEntry.PositionName}");
                        actualSitePositionName.Text = "Position: " + (hasPublishedShiftEntry && hasStaffEntry ? "" : $"{modelEntry.SitePositionName}");
                        actualShiftSched.Text = "Shift: " + (hasPublishedShiftEntry && hasStaffEntry ? "" : $"{Utils.GetTimeDisplayText(modelEntry.StartTime)} - { (modelEntry.EndTime == DateTime.MinValue ? "Open" : Utils.GetTimeDisplayText(modelEntry.EndTime))}");
                        actualMealBreak.Text = "Meal Break: " + (hasPublishedShiftEntry && hasStaffEntry ? "" : $"{modelEntry.BreakMinutes.ToString() + " minutes"}");
                    }
                }
                else
                {
                    // On the initial load, an approved timesheet shows its stored values and
                    // ignores actualData. Later loads, and every load of an unapproved one, cache
                    // and show actualData instead.
                    if (modelEntry.Approved && isInitialLoad)
                    {
                        CachedData.Instance.SetCachedTimesheetEntry(modelEntry);

                        actualStaffName.Text = "Staff: " + $"{modelEntry.Employee?.FullNameKnownAsWithSubcon}";
                        actualPositionName.Text = "Site: " + $"{modelEntry.PositionName}";
                        actualSitePositionName.Text = "Position: " + $"{modelEntry.SitePositionName}";
                        actualShiftSched.Text = "Shift: " + $"{Utils.GetTimeDisplayText(modelEntry.StartTime)} - { (modelEntry.EndTime == DateTime.MinValue ? "Open" : Utils.GetTimeDisplayText(modelEntry.EndTime))}";
                        actualMealBreak.Text = "Meal Break: " + $"{modelEntry.BreakMinutes.ToString() + " minutes"}";
                    }
                    else
                    {
                        CachedData.Instance.SetCachedTimesheetEntry(actualData);

                        actualStaffName.Text = "Staff: " + $"{actualData.Employee?.FullNameKnownAsWithSubcon}";
                        actualPositionName.Text = "Site: " + $"{actualData.PositionName}";
                        actualSitePositionName.Text = "Position: " + $"{actualData.SitePositionName}";
                        actualShiftSched.Text = "Shift: " + $"{Utils.GetTimeDisplayText(actualData.StartTime)} - { (actualData.EndTime == DateTime.MinValue ? "Open" : Utils.GetTimeDisplayText(actualData.EndTime))}";
                        actualMealBreak.Text = "Meal Break: " + $"{actualData.BreakMinutes.ToString() + " minutes"}";

                        // For an approved timesheet, replacing its values is a change that needs
                        // saving. For an unapproved one, the Approve button already saves the
                        // cached entry.
                        if (modelEntry.Approved)
                        {
                            HasMadeChanges = true;
                        }
                    }
                }

                // Example: an approved timesheet opens with its approve button hidden. After a Use
                // Times click, HasMadeChanges is true, so the button becomes an enabled green
                // "Save Changes" and the next check makes it visible.
                if (HasMadeChanges)
                {
                    approveBtn.BackgroundColor = App.GreenBGColor;
                    approveBtn.Text = "Save Changes";
                    approveBtn.IsEnabled = true;
                }

                // For an approved timesheet the approve button stays hidden until a change is
                // made.
                if (modelEntry.Approved)
                {
                    approveBtn.IsVisible = HasMadeChanges;
                }
            });
        }

        /// <summary>
        /// Builds the bottom row. An approved timesheet gets a disabled grey "Approved" button and
        /// a Reject button; an unapproved one gets an enabled green "Approve" and a Reject button.
        /// </summary>
        void CreateApproveUnapproveButtons()
        {
            StackLayout approveUnapporveLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand
            };

            if (modelEntry.Approved)
            {
                approveBtn = new CustomButton()
                {
                    Text = "Approved",
                    BackgroundColor = App.InactiveBgColor,
                    TextColor = Color.White,
                    Margin = new Thickness(8, 8, 2, 8),
                    WidthRequest = 100,
                    IsEnabled = false,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                approveUnapporveLayout.Children.Add(approveBtn);

                unapproveBtn = new CustomButton()
                {
                    Text = "Reject",
                    BackgroundColor = App.ToastError,
                    TextColor = Color.White,
                    Margin = new Thickness(2, 8, 8, 8),
                    WidthRequest = 100,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                approveUnapporveLayout.Children.Add(unapproveBtn);
            }
            else
            {
                approveBtn = new CustomButton()
                {
                    Text = "Approve",
                    BackgroundColor = App.GreenBGColor,
                    TextColor = Color.White,
                    Margin = new Thickness(8, 8, 2, 8),
                    WidthRequest = 100,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    IsEnabled = true
                };

                approveUnapporveLayout.Children.Add(approveBtn);

                unapproveBtn = new CustomButton()
                {
                    Text = "Reject",
                    BackgroundColor = App.ToastError,
                    TextColor = Color.White,
                    Margin = new Thickness(2, 8, 8, 8),
                    WidthRequest = 100,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                approveUnapporveLayout.Children.Add(unapproveBtn);
            }
            // Two paths, chosen by button text. "Approve" on an unapproved entry approves the
            // cached entry and calls ExecuteUpdateTimesheet with true. "Save Changes" in either
            // state also writes modelEntry's Id onto it and passes false. Both clear Rejected and
            // close the page; any other text does nothing.
            approveBtn.Clicked += async (object sender, EventArgs e) =>
            {
                if (GetTimeSheetEntryIsLocked())
                {
                    await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_TIMESHEET_LOCKED_MESSAGE);
                    return;
                }
                var cachedEntry = CachedData.Instance.GetCachedTimesheetEntry();
                cachedEntry.TimeSheetNotes = timesheetVm.TimeSheetNotes;
                if (!modelEntry.Approved && approveBtn.Text.Equals("Approve"))
                {
                    cachedEntry.Approved = true;
                    cachedEntry.Rejected = null;

                    await timesheetVm.ExecuteUpdateTimesheet(cachedEntry, true);
                    await this.Navigation.PopAsync();
                }
                else if (modelEntry.Approved && approveBtn.Text.Equals("Save Changes") || !modelEntry.Approved && approveBtn.Text.Equals("Save Changes"))
                {
                    cachedEntry.Approved = true;
                    cachedEntry.Rejected = null;
                    cachedEntry.Id = modelEntry.Id;
                    await timesheetVm.ExecuteUpdateTimesheet(cachedEntry, false);
                    await this.Navigation.PopAsync();
                }
            };

            // Reject sends an update only when the timesheet was approved, marking it not approved
            // and rejected. For an unapproved timesheet the page just closes without saving.
            unapproveBtn.Clicked += async (object sender, EventArgs e) =>
            {
                if (GetTimeSheetEntryIsLocked())
                {
                    await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_TIMESHEET_LOCKED_MESSAGE);
                    return;
                }
                // The current notes go with the cached entry, as in the approve handler.
                var cachedEntry = CachedData.Instance.GetCachedTimesheetEntry();
                cachedEntry.TimeSheetNotes = timesheetVm.TimeSheetNotes;
                if (modelEntry.Approved)
                {
                    cachedEntry.Approved = false;
                    cachedEntry.Rejected = true;
                    await timesheetVm.ExecuteUpdateTimesheet(cachedEntry, false);
                }
                await this.Navigation.PopAsync();
            };


            layout.Children.Add(approveUnapporveLayout);
        }

        /// <summary>
        /// Marks the cached entry approved and passes it to the view model's UpdateTimesheet. For
        /// an already approved timesheet it first takes modelEntry's Id and sets updateExisting to
        /// true.
        /// </summary>
        void UpdateTimesheetStatus()
        {
            var model = CachedData.Instance.GetCachedTimesheetEntry();
            bool updateExisting = false;
            if (modelEntry.Approved)
            {
                model.Id = modelEntry.Id;
                updateExisting = true;
            }
            model.Approved = true;

            timesheetVm.UpdateTimesheet(model, updateExisting);
        }

        /// <summary>
        /// Maps a timeclock note source to its sub-heading. The mobile and tablet variants of each
        /// event share one text, and any other source gives an empty string.
        /// </summary>
        string GetTimeSheetNoteSource(TimeSheetNoteSource source)
        {
            switch (source)
            {
                case TimeSheetNoteSource.MobileTimeClockClockIn:
                case TimeSheetNoteSource.TabletTimeClockClockIn:
                    {
                        return "Clock In";
                    }
                case TimeSheetNoteSource.MobileTimeClockStartBreak:
                case TimeSheetNoteSource.TabletTimeClockStartBreak:
                    {
                        return "Start Break";
                    }
                case TimeSheetNoteSource.MobileTimeClockEndBreak:
                case TimeSheetNoteSource.TabletTimeClockEndBreak:
                    {
                        return "End Break";
                    }
                case TimeSheetNoteSource.MobileTimeClockClockOut:
                case TimeSheetNoteSource.TabletTimeClockClockOut:
                    {
                        return "Clock Out";
                    }
                default:
                    return "";
            }
        }

        /// <summary>
        /// The first entry that has an IsLocked value decides, checked in the order modelEntry,
        /// staffEntry, actualEntry, publishedShiftEntry, timesheetWithTimeClocks. For example,
        /// modelEntry.IsLocked false with staffEntry.IsLocked true gives false. Only when none has
        /// a value is the entry unlocked.
        /// </summary>
        bool GetTimeSheetEntryIsLocked()
        {
            if (modelEntry != null && modelEntry.IsLocked.HasValue)
            {
                return modelEntry.IsLocked.Value;
            }
            if (staffEntry != null && staffEntry.IsLocked.HasValue)
            {
                return staffEntry.IsLocked.Value;
            }
            if (actualEntry != null && actualEntry.IsLocked.HasValue)
            {
                return actualEntry.IsLocked.Value;
            }
            if (publishedShiftEntry != null && publishedShiftEntry.IsLocked.HasValue)
            {
                return publishedShiftEntry.IsLocked.Value;
            }
            if (timesheetWithTimeClocks != null &&
                timesheetWithTimeClocks.IsLocked.HasValue)
            {
                return timesheetWithTimeClocks.IsLocked.Value;
            }

            return false;
        }
    }
}
