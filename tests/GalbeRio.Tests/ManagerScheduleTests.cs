/*
 * Drives the manager's schedule screens end to end. Each test signs in as the manager and picks a
 * site from LocationSelectPage, then uses toolbar items, list taps and named controls. The tests
 * view, add and edit shifts, list, add and edit day notes, publish the week behind an overtime
 * password, share shifts with a customer or subcontractor, and reject a shared shift. Results are
 * checked both in view-model state and in the bodies the fixture's server logged, read with Last
 * because the log also holds earlier tests' traffic. Refusal cases record the log length first and
 * assert that no matching request follows it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using GalbeRio.Common;
using GalbeRio.Common.Models;
using GalbeRio.ViewModels.ManagerSchedule;
using System.Threading.Tasks;
using GalbeRio.Views.Common.Menu;
using GalbeRio.Views.Manager;
using GalbeRio.Views.Manager.ScheduleShifts;
using GalbeRio.Views.Manager.PublishShifts;
using GalbeRio.Views.Manager.ScheduleShifts.Version2;
using GalbeRio.Views.Manager.ScheduleShifts.Version2.PopUpPage;
using Xamarin.Forms;
using Xunit;

namespace GalbeRio.Tests
{
    /// <summary>
    /// Shares the "app" collection with the other app tests, so it never runs in parallel with them
    /// against the same fixture.
    /// </summary>
    [Collection("app")]
    public class ManagerScheduleTests
    {
        /// <summary>
        /// The shared fixture whose Requests() log every assertion about sent data reads.
        /// </summary>
        readonly AppFixture _app;
        readonly AppDriver _driver;

        public ManagerScheduleTests(AppFixture app)
        {
            _app = app;
            _driver = new AppDriver(app);
        }

        [Fact]
        public async Task ScheduleShowsTheSitesShiftsForTheDay()
        {
            // Site row 0 is the site with three shifts and two day notes.
            var page = await OpenSchedule(0);
            var vm = (ManagerSchedulePageViewModel)page.BindingContext;
            // Waits for the second shift's conflict flag as well as the count, so the asserts
            // below read a fully loaded list.
            await Until(() => vm.Shifts.Count == 3 && vm.Shifts[1].HasScheduleConflicts);

            // The list's items are copied into a List on the main thread, so later asserts read a
            // fixed snapshot.
            var shifts = await _driver.OnMain(() => _driver.Find<ListView>(page, "ShiftList").ItemsSource.Cast<ManagerScheduleItemViewModel>().ToList());
            Assert.Equal(new[] { "Front Desk", "Front Desk", "Car Park Patrol" }, shifts.Select(s => s.EmployeeShiftModel.PositionName));
            // DisplayText ends with "| " followed by the employee's name.
            Assert.EndsWith("| Morgan Lee", shifts[0].EmployeeShiftModel.DisplayText);
            Assert.EndsWith("| Erin Walsh", shifts[1].EmployeeShiftModel.DisplayText);
            Assert.False(shifts[0].HasScheduleConflicts);
            Assert.Equal("Loading dock closed until 10am", vm.ScheduleDayNote.Text);
            // DayNotesCount counts every note, while ScheduleDayNote holds the one shown on the
            // schedule.
            Assert.Equal(2, vm.DayNotesCount);
            // The shifts request's query must name the site's CustomerId and an EmployeeId.
            Assert.Contains(Log(), r => r.Path == "/api/v2/schedule/mobile/manager/shifts" && r.Query.Contains("CustomerId=71") && r.Query.Contains("EmployeeId=202"));
        }

        [Fact]
        public async Task AddShiftWithChosenStaffIsSavedAndTheListReloads()
        {
            var schedule = await OpenSchedule(0);
            await Tool(schedule, "Add");
            var page = await _driver.WaitForPage<ManagerAddShiftPage>();
            var vm = (ManagerAddShiftPageViewModel)page.BindingContext;
            // The add page loads asynchronously; a default site is chosen and IsBusy cleared
            // before the form is filled.
            await Until(() => vm.SelectedSite != null && !vm.IsBusy);
            Assert.Equal("Front Desk", vm.SelectedSite.Name);

            await _driver.OnMain(() =>
            {
                _driver.Find<TimePicker>(page, "StartTimePicker").Time = new TimeSpan(8, 0, 0);
                _driver.Find<TimePicker>(page, "EndTimePicker").Time = new TimeSpan(16, 0, 0);
                // Picks the 30-minute entry of the meal-break picker, which the saved body must
                // carry as BreakMinutes 30.
                _driver.Find<Picker>(page, "MealBreakOptionPicker").SelectedItem = 30;
                // Tap here is the local helper that finds a recognizer by name; StaffTap opens the
                // staff selection page.
                Tap(page, "StaffTap");
            });
            var staff = await _driver.WaitForPage<ManagerStaffSelectionListPage>();
            var staffVm = (ManagerStaffSelectionListPageViewModel)staff.BindingContext;
            await Until(() => staffVm.Employees.Count == 3);
            Assert.Equal(new[] { "Erin Walsh", "Sam Patel", "Shield Security" }, staffVm.Employees.Select(e => e.ShiftEmployeeOrSubcontractor.DisplayName));
            // This list is grouped, so (0, 0) is group 0, item 0: the first staff member, sent
            // below as EmployeeId 201.
            await _driver.OnMain(() => staff.MyListView.NotifyRowTapped(0, 0, null));
            await _driver.WaitForPage<ManagerAddShiftPage>();
            // Picking staff also sets a pay group; waiting for it ensures the save sends
            // PayGroupId 61.
            await Until(() => vm.SelectedPayGroup != null);

            await Tool(page, "Save");
            await _driver.WaitForAlert("Successfully saved employee shift");
            await _driver.WaitForPage<ManagerSchedulePage>();

            // Last takes the newest add request in the shared log.
            var saved = _app.Requests().Last(r => r.Path == "/api/v1/schedule/add").Body;
            Assert.Equal(201, saved.GetProperty("EmployeeId").GetInt32());
            Assert.Equal(301, saved.GetProperty("PositionId").GetInt32());
            Assert.Equal(71, saved.GetProperty("LocationId").GetInt32());
            Assert.Equal(30, saved.GetProperty("BreakMinutes").GetInt32());
            Assert.Equal(61, saved.GetProperty("PayGroupId").GetInt32());
            // Only the time of day is compared; the date part is not checked.
            Assert.Equal(new TimeSpan(8, 0, 0), saved.GetProperty("StartTime").GetDateTime().TimeOfDay);
            Assert.Equal(new TimeSpan(16, 0, 0), saved.GetProperty("EndTime").GetDateTime().TimeOfDay);
        }

        [Fact]
        public async Task EditShiftTimesAndBreakSendsTheUpdate()
        {
            var schedule = await OpenSchedule(0);
            var vm = (ManagerSchedulePageViewModel)schedule.BindingContext;
            await Until(() => vm.Shifts.Count == 3);
            // Row (0, 1) is the second shift, id 6002. Its 14:00 start is left alone and must be
            // sent unchanged.
            await _driver.OnMain(() => _driver.Find<ListView>(schedule, "ShiftList").NotifyRowTapped(0, 1, null));
            var page = await _driver.WaitForPage<ManagerEditShiftPage>();
            var editVm = (ManagerEditShiftPageViewModel)page.BindingContext;
            // Waiting for IsBusy to clear means the selected site and employee are loaded before
            // they are read.
            await Until(() => !editVm.IsBusy);
            Assert.Equal("Front Desk", editVm.SelectedSite.Name);
            Assert.Equal("Erin Walsh", editVm.SelectedEntity.Employee.FullName);

            await _driver.OnMain(() =>
            {
                _driver.Find<TimePicker>(page, "EndTimePicker").Time = new TimeSpan(21, 0, 0);
                _driver.Find<Picker>(page, "MealBreakOptionPicker").SelectedItem = 45;
            });
            await Tool(page, "Save");
            await _driver.WaitForAlert("Successfully saved employee shift");
            await _driver.WaitForPage<ManagerSchedulePage>();

            // The update body wraps the shift in a scheduleShift property.
            var sent = _app.Requests().Last(r => r.Path == "/api/v1/schedule/update").Body.GetProperty("scheduleShift");
            Assert.Equal(6002, sent.GetProperty("Id").GetInt32());
            Assert.Equal(201, sent.GetProperty("EmployeeId").GetInt32());
            Assert.Equal(45, sent.GetProperty("BreakMinutes").GetInt32());
            Assert.Equal(new TimeSpan(14, 0, 0), sent.GetProperty("StartTime").GetDateTime().TimeOfDay);
            Assert.Equal(new TimeSpan(21, 0, 0), sent.GetProperty("EndTime").GetDateTime().TimeOfDay);
        }

        [Fact]
        public async Task DayNotesAreListedAddedAndEdited()
        {
            var schedule = await OpenSchedule(0);
            var vm = (ManagerSchedulePageViewModel)schedule.BindingContext;
            // The note count comes from the schedule load; waiting for it ensures the notes exist
            // before the notes page opens.
            await Until(() => vm.DayNotesCount == 2);
            await _driver.OnMain(() => _driver.Find<Button>(schedule, "DayNotesButton").SendClicked());
            var notes = await _driver.WaitForPage<ManagerDayNotesPage>();
            var list = _driver.Find<ListView>(notes, "NotesList");
            // The pattern test keeps the wait from throwing while ItemsSource is still null or of
            // another type.
            await Until(() => list.ItemsSource is System.Collections.Generic.List<ScheduleNoteModel> l && l.Count == 2);
            Assert.Equal("Fire drill at 2pm, escort visitors out", ((System.Collections.Generic.List<ScheduleNoteModel>)list.ItemsSource)[1].Text);

            await Tool(notes, "Add");
            var add = await _driver.WaitForPage<ManagerAddDayNotePage>();
            await _driver.OnMain(() => _driver.Find<Editor>(add, "DayNoteEditor").Text = "Contractors on level 3 all day");
            await Tool(add, "Save");
            await _driver.WaitForAlert("Successfully added day note");
            await _driver.WaitForPage<ManagerDayNotesPage>();
            // Adding posts and editing puts to the same path, so Method tells the two requests
            // apart.
            var added = _app.Requests().Last(r => r.Method == "POST" && r.Path == "/api/v1/schedule/mobile/daynote").Body;
            Assert.Equal("Contractors on level 3 all day", added.GetProperty("Text").GetString());
            Assert.Equal(71, added.GetProperty("LocationId").GetInt32());
            Assert.True(added.GetProperty("IncludeInSchedule").GetBoolean());

            // Row (0, 1) is the second note, the one with id 802.
            await _driver.OnMain(() => list.NotifyRowTapped(0, 1, null));
            var edit = await _driver.WaitForPage<ManagerEditDayNotePage>();
            var editor = _driver.Find<Editor>(edit, "DayNoteEditor");
            Assert.Equal("Fire drill at 2pm, escort visitors out", editor.Text);
            // The editor is read, then changed, on the main thread.
            await _driver.OnMain(() => editor.Text = "Fire drill moved to 3pm");
            await Tool(edit, "Save");
            await _driver.WaitForAlert("Successfully updated day note");
            var updated = _app.Requests().Last(r => r.Method == "PUT" && r.Path == "/api/v1/schedule/mobile/daynote").Body;
            Assert.Equal(802, updated.GetProperty("Id").GetInt32());
            Assert.Equal("Fire drill moved to 3pm", updated.GetProperty("Text").GetString());
        }

        [Fact]
        public async Task PublishWeekAfterOvertimeApprovalSendsEveryShift()
        {
            // OpenPublish leaves the publish page with its overtime approval panel showing.
            var publish = await OpenPublish();
            var overtime = _driver.Find<OvertimeOverrideView>(publish, "OvertimeOverrideView");
            await _driver.OnMain(() =>
            {
                // The correct password; the approval request then carries it in its query.
                overtime.FindByName<Entry>("PasswordEntry").Text = "manager123";
                overtime.FindByName<Button>("ApproveButton").SendClicked();
            });
            await _driver.WaitForAlert("Successfully published shifts");
            await _driver.WaitForPage<ManagerSchedulePage>();

            Assert.Contains(Log(), r => r.Path == "/schedule/overtime-publish-approval" && r.Query.Contains("Password=manager123"));
            var sent = _app.Requests().Last(r => r.Path == "/api/v1/schedule/mobile/publishShifts/v3").Body;
            // The publish call lists all three shifts of the week, in order.
            Assert.Equal(new[] { 6002, 6005, 6006 }, sent.GetProperty("ScheduleShiftIds").EnumerateArray().Select(i => i.GetInt32()));
            Assert.Equal(71, sent.GetProperty("LocationId").GetInt32());
            Assert.True(sent.GetProperty("IsEmail").GetBoolean());
        }

        [Fact]
        public async Task ShareToCustomerAndSubcontractorAndRejectASharedShift()
        {
            // To the customer: Erin Walsh's two shifts are chosen, Sam Patel's is left out.
            var schedule = await OpenSchedule(0);
            // The expected PublishedWeek is the start of the week GetStartDayOfTheWeek derives
            // from the schedule's selected date.
            var week = ((ManagerSchedulePageViewModel)schedule.BindingContext).SelectedDateTime.GetStartDayOfTheWeek();
            var customer = await OpenShare<ManagerScheduleShareToCustomerPage>(schedule, "ShareToCustomerButton");
            var customerRows = await ShareRows(customer);
            // The row texts are read as each cell renders them; the double space belongs to the
            // expected text.
            Assert.Equal(new[] { "Erin Walsh  (Shift Count : 2)", "Sam Patel  (Shift Count : 1)" }, customerRows.Select(r => r.Text));
            // Every row shares one list; tapping group 0, item 0 selects the first staff member
            // and leaves the second unselected.
            await _driver.OnMain(() => customerRows[0].List.NotifyRowTapped(0, 0, null));
            await Tool(customer, "Share");
            await _driver.WaitForAlert("Successfully shared shifts to customer");
            await _driver.WaitForPage<ManagerSchedulePage>();
            var toCustomer = Log().Last(r => r.Path == "/api/v1/scheduleShiftPublishSharing/sendShiftToCustomer").Body;
            Assert.Equal(new[] { 6002, 6005 }, toCustomer.GetProperty("ShiftIDs").EnumerateArray().Select(i => i.GetInt32()));
            Assert.Equal(71, toCustomer.GetProperty("CustomerID").GetInt32());
            Assert.Equal(week, toCustomer.GetProperty("PublishedWeek").GetDateTime());
            // Single requires exactly one shared staff entry, the one that was tapped.
            var staff = toCustomer.GetProperty("SharedStaff").EnumerateArray().Single();
            Assert.Equal(201, staff.GetProperty("EmployeeID").GetInt32());
            Assert.True(staff.GetProperty("IsShared").GetBoolean());

            // To the subcontractor: Shield Security's shifts at both sites, one set to auto-publish.
            var subcontractor = await OpenShare<ManagerScheduleShareToSubcontractorPage>(schedule, "ShareToSubcontractorButton");
            // Only one subcontractor row is expected, covering shifts at both sites.
            var subcontractorRows = await ShareRows(subcontractor);
            Assert.Equal(new[] { "Shield Security (SHS) (Shift Count : 2 in total with 1 auto-publish)" }, subcontractorRows.Select(r => r.Text));
            await _driver.OnMain(() => subcontractorRows[0].List.NotifyRowTapped(0, 0, null));
            await Tool(subcontractor, "Share");
            await _driver.WaitForAlert("Successfully shared shifts to subcontractor");
            await _driver.WaitForPage<ManagerSchedulePage>();
            var toSubcontractor = Log().Last(r => r.Path == "/api/v1/scheduleShiftPublishSharing/sendShiftToSubcontractor").Body;
            // The subcontractor request lists its shifts as CustomerShiftIDs.
            Assert.Equal(new[] { 6007, 6008 }, toSubcontractor.GetProperty("CustomerShiftIDs").EnumerateArray().Select(i => i.GetInt32()));
            Assert.Equal(202, toSubcontractor.GetProperty("PublishedById").GetInt32());
            var sharing = toSubcontractor.GetProperty("SiteSharingParams").EnumerateArray().Single();
            Assert.Equal(51, sharing.GetProperty("SubcontractorID").GetInt32());
            // Sites are compared in order, each as a pair of site id and auto-publish flag; only
            // the second has auto-publish on.
            Assert.Equal(new[] { (302, false), (301, true) }, sharing.GetProperty("SharedSites").EnumerateArray()
                .Select(site => (site.GetProperty("SiteID").GetInt32(), site.GetProperty("AutoPublishEnabled").GetBoolean())));

            // The car park shift is a copy shared from another company: Delete asks for a reason and rejects it.
            var vm = (ManagerSchedulePageViewModel)schedule.BindingContext;
            // Shift index 2 must be flagged as a shared copy before it is opened, so that Delete
            // offers the reject panel.
            await Until(() => vm.Shifts.Count == 3 && vm.Shifts[2].IsSharedShiftCopy);
            await _driver.OnMain(() => _driver.Find<ListView>(schedule, "ShiftList").NotifyRowTapped(0, 2, null));
            var edit = await _driver.WaitForPage<ManagerEditShiftPage>();
            var reject = _driver.Find<ManagerScheduleRejectSharedShiftContentView>(edit, "ManagerScheduleRejectSharedShiftView");
            await _driver.OnMain(() =>
            {
                // Delete opens the reject panel rather than deleting; its visibility is checked in
                // the same main-thread block, before the reason is typed and Reject pressed.
                _driver.Find<Button>(edit, "DeleteButton").SendClicked();
                Assert.True(_driver.Find<StackLayout>(edit, "ManagerScheduleRejectSharedShiftStackLayout").IsVisible);
                reject.FindByName<Editor>("RejectReasonEditor").Text = "No licensed staff free that night";
                reject.FindByName<Button>("RejectButton").SendClicked();
            });
            await _driver.WaitForAlert("Successfully deleted employee shift");
            await _driver.WaitForPage<ManagerSchedulePage>();
            var rejected = Log().Last(r => r.Path == "/api/v1/schedule/delete").Body;
            // The delete request carries the rejected shift's id 6003 together with the reason.
            Assert.Equal(6003, rejected.GetProperty("ScheduleShiftId").GetInt32());
            Assert.Equal("No licensed staff free that night", rejected.GetProperty("RejectReason").GetString());
        }

        [Fact]
        public async Task SharingNothingOrRejectingWithoutAReasonSendsNothing()
        {
            var schedule = await OpenSchedule(0);
            // Only requests after this length count in the final assert.
            var before = Log().Length;
            var customer = await OpenShare<ManagerScheduleShareToCustomerPage>(schedule, "ShareToCustomerButton");
            // Here ShareRows only waits for the list; no row is tapped, so Share has nothing
            // selected.
            await ShareRows(customer);
            await Tool(customer, "Share");
            await _driver.WaitForAlert("No shifts selected");
            // The refusal leaves the share page open; Cancel then returns to the schedule.
            Assert.IsType<ManagerScheduleShareToCustomerPage>(await _driver.CurrentPage());
            await Tool(customer, "Cancel");
            await _driver.WaitForPage<ManagerSchedulePage>();

            var vm = (ManagerSchedulePageViewModel)schedule.BindingContext;
            await Until(() => vm.Shifts.Count == 3 && vm.Shifts[2].IsSharedShiftCopy);
            await _driver.OnMain(() => _driver.Find<ListView>(schedule, "ShiftList").NotifyRowTapped(0, 2, null));
            var edit = await _driver.WaitForPage<ManagerEditShiftPage>();
            var reject = _driver.Find<ManagerScheduleRejectSharedShiftContentView>(edit, "ManagerScheduleRejectSharedShiftView");
            var required = await _driver.OnMain(() =>
            {
                _driver.Find<Button>(edit, "DeleteButton").SendClicked();
                // Reject is pressed with an empty reason, and the required label is read in the
                // same block, right after the click.
                reject.FindByName<Button>("RejectButton").SendClicked();
                return reject.FindByName<Label>("ReasonRequiredLabel").IsVisible;
            });
            Assert.True(required);
            Assert.IsType<ManagerEditShiftPage>(await _driver.CurrentPage());
            // Skip(before) limits the check to requests made after this test started.
            Assert.DoesNotContain(Log().Skip(before), r => r.Path == "/api/v1/scheduleShiftPublishSharing/sendShiftToCustomer" || r.Path == "/api/v1/schedule/delete");
        }

        [Fact]
        public async Task MistakesAreRefusedWithTheAppsMessageAndNothingIsSent()
        {
            // Everything after this length in the log belongs to this test.
            var before = _app.Requests().Length;
            // A wrong overtime password publishes nothing.
            var publish = await OpenPublish();
            var overtime = _driver.Find<OvertimeOverrideView>(publish, "OvertimeOverrideView");
            await _driver.OnMain(() =>
            {
                // A wrong password must be refused without publishing.
                overtime.FindByName<Entry>("PasswordEntry").Text = "not-my-password";
                overtime.FindByName<Button>("ApproveButton").SendClicked();
            });
            await _driver.WaitForAlert("Overtime was not approved");
            // After the refusal the overtime panel is still shown.
            Assert.True(await _driver.OnMain(() => _driver.Find<StackLayout>(publish, "OvertimeOverrideStackLayout").IsVisible));
            Assert.DoesNotContain(_app.Requests().Skip(before), r => r.Path == "/api/v1/schedule/mobile/publishShifts/v3");

            // A site with no positions the manager runs cannot take a new shift.
            var schedule = await OpenSchedule(1);
            await Tool(schedule, "Add");
            var add = await _driver.WaitForPage<ManagerAddShiftPage>();
            var vm = (ManagerAddShiftPageViewModel)add.BindingContext;
            await Until(() => !vm.IsBusy);
            // With no positions to offer, no site is selected once loading ends.
            Assert.Null(vm.SelectedSite);
            await Tool(add, "Save");
            // Save without a site is refused with this message.
            await _driver.WaitForAlert("Site not found");
            await _driver.OnMain(() => Tap(add, "StaffTap"));
            // Opening staff selection without a site is refused too.
            await _driver.WaitForAlert("No site selected");
            Assert.DoesNotContain(_app.Requests().Skip(before), r => r.Path == "/api/v1/schedule/add");
        }

        /// <summary>Opens the schedule's options and their Publish Shifts page, and taps Publish with email on.</summary>
        async Task<ManagerPublishShiftsPage> OpenPublish()
        {
            // Publishing starts from site row 0's schedule, through the Options toolbar item.
            var schedule = await OpenSchedule(0);
            await Tool(schedule, "Options");
            var options = _driver.Find<ManagerSchedulePublishOptionView>(schedule, "ManagerSchedulePublishOptionView");
            // A customer count of 2 shows the options view has loaded before its buttons are read.
            await Until(() => ((ManagerSchedulePublishOptionsPageViewModel)options.BindingContext).PublishToCustomerCount == 2);
            // The subcontractor button shows its count in brackets.
            Assert.Equal("Share to Subcontractor (1)", options.FindByName<Button>("ShareToSubcontractorButton").Text);
            await _driver.OnMain(() => options.FindByName<Button>("PublishShiftsButton").SendClicked());
            var publish = await _driver.WaitForPage<ManagerPublishShiftsPage>();
            var vm = (ManagerPublishShiftsPageViewModel)publish.BindingContext;
            // Waits for both employees and for loading to end before Publish is pressed.
            await Until(() => vm.Employees.Count == 2 && !vm.IsBusy);
            Assert.Equal(new[] { "Erin Walsh", "Sam Patel" }, vm.Employees.Select(e => e.DisplayText));
            await _driver.OnMain(() =>
            {
                // IsEmail is set on the view model, in the same block just before Publish, so the
                // publish body carries IsEmail true.
                vm.IsEmail = true;
                _driver.Find<Button>(publish, "PublishButton").SendClicked();
            });
            // Publishing asks for overtime approval first, so the panel must be showing when the
            // page is returned.
            Assert.True(await _driver.OnMain(() => _driver.Find<StackLayout>(publish, "OvertimeOverrideStackLayout").IsVisible));
            return publish;
        }

        /// <summary>Opens the schedule's options and taps one of its share buttons.</summary>
        async Task<T> OpenShare<T>(ManagerSchedulePage schedule, string button) where T : Page
        {
            // Both share pages are reached through the Options toolbar item, so Tool is awaited
            // before the button is found.
            await Tool(schedule, "Options");
            var options = _driver.Find<ManagerSchedulePublishOptionView>(schedule, "ManagerSchedulePublishOptionView");
            await _driver.OnMain(() => options.FindByName<Button>(button).SendClicked());
            return await _driver.WaitForPage<T>();
        }

        /// <summary>Waits for a share page's list and returns each row's text, as its cell shows it, with the list.</summary>
        async Task<(string Text, ListView List)[]> ShareRows(Page page)
        {
            var list = _driver.Find<ListView>(page, "GroupedShiftList");
            // Waits until the list has rows and the page's view model has stopped loading; the
            // view model must derive from BaseViewModel for the cast.
            await Until(() => list.ItemsSource is System.Collections.IList l && l.Count > 0 && !((ViewModels.BaseViewModel)page.BindingContext).IsBusy);
            // The row models do not hold the text shown, so each row is rendered. A fresh ViewCell
            // from the list's ItemTemplate gets the row as its BindingContext, and the first Label
            // of the cell's StackLayout gives the text. The casts assume that layout and throw
            // otherwise.
            return await _driver.OnMain(() => list.ItemsSource.Cast<object>().Select(row =>
            {
                var cell = (ViewCell)list.ItemTemplate.CreateContent();
                cell.BindingContext = row;
                // Each text is paired with the list itself, so callers can tap rows through it.
                return (((StackLayout)cell.View).Children.OfType<Label>().First().Text, list);
            }).ToArray());
        }

        /// <summary>Taps the view that holds a named tap recognizer.</summary>
        void Tap(Page page, string name)
        {
            // Finds a recognizer by name and raises its tap with the view it is attached to as the
            // sender; callers run this on the main thread.
            var tap = _driver.Find<TapGestureRecognizer>(page, name);
            tap.SendTapped((View)tap.Parent);
        }

        /// <summary>
        /// Runs a toolbar item by its text on the main thread. Single fails unless exactly one item
        /// has that text; a bound Command is executed with its parameter, and any other item is
        /// activated as a click.
        /// </summary>
        Task Tool(Page page, string text) => _driver.OnMain(() =>
        {
            var item = page.ToolbarItems.Single(t => t.Text == text);
            if (item.Command != null)
            {
                item.Command.Execute(item.CommandParameter);
            }
            else
            {
                ((IMenuItemController)item).Activate();
            }
        });

        /// <summary>
        /// Starts fresh and signs in. StartFresh leaves the first-install flag as an earlier test
        /// left it, and SignInToMenu waits for the permission page a new install shows.
        /// </summary>
        async Task<RootPageMaster> SignIn(string user, string password)
        {
            await _driver.OnMain(() => Helpers.UserDefaultsManager.IsFirstInstall = true);
            await _driver.StartFresh();
            return await _driver.SignInToMenu(user, password);
        }

        /// <summary>
        /// locationIndex picks a row of the location list; the wait needs more rows than the index,
        /// so index 1 needs at least two rows.
        /// </summary>
        async Task<ManagerSchedulePage> OpenSchedule(int locationIndex)
        {
            var menu = await SignIn("manager@example.test", "manager123");
            await _driver.OpenMenu(menu, MenuItemEnum.Schedule);
            var locations = await _driver.WaitForPage<LocationSelectPage>();
            // This page's Content is the location list itself.
            var list = (ListView)locations.Content;
            await Until(() => list.ItemsSource is System.Collections.IList l && l.Count > locationIndex);
            await _driver.OnMain(() => list.NotifyRowTapped(0, locationIndex, null));
            return await _driver.WaitForPage<ManagerSchedulePage>();
        }

        /// <summary>The server's log.</summary>
        (string Method, string Path, string Query, JsonElement Body)[] Log() => _app.Requests();

        /// <summary>
        /// Polls the condition on the main thread every 50 ms, 10 seconds by default. A condition
        /// already true on the first read returns at once; the deadline is checked only after a
        /// false read, and when passed it fails with "timed out".
        /// </summary>
        async Task Until(Func<bool> condition, int seconds = 10)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (!await _driver.OnMain(condition))
            {
                Assert.True(DateTime.Now < until, "timed out");
                await Task.Delay(50);
            }
        }
    }
}
