/*
 * UI tests for the roster screens: My Roster, offered shifts, team schedule and a customer's guard
 * roster. Each test signs in fresh and notes the request log's length first. The Sent and Queries
 * helpers then read only the bodies or query strings of later requests to a given path. Stub
 * answers are changed either for the whole test (`using var` with ServerAnswers) or for one
 * week-picker step (a using block around DataFile). Until polls on the main thread and throws with
 * the alerts shown so far when its time runs out.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Linq;
using System.Threading.Tasks;
using GalbeRio.Common;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;
using GalbeRio.ViewModels.Roster;
using GalbeRio.Views.Common.Menu;
using GalbeRio.Views.Common.OfferedShifts;
using Xamarin.Forms;
using GalbeRio.Views.Employee.MyRoster;
using GalbeRio.Views.Employee.TeamSchedule;
using Xunit;

namespace GalbeRio.Tests
{
    [Collection("app")]
    public class RosterTests
    {
        readonly AppFixture _app;
        readonly AppDriver _driver;

        public RosterTests(AppFixture app)
        {
            _app = app;
            _driver = new AppDriver(app);
        }

        [Fact]
        public async Task MyRosterListsTheWeekAndConfirmsShifts()
        {
            var start = _app.Requests().Length;
            var menu = await SignIn("employee@example.test", "employee123");
            await _driver.OpenMenu(menu, MenuItemEnum.MyRoster);
            var page = await _driver.WaitForPage<MyRosterPage>();
            var viewModel = (MyRosterViewModel)page.BindingContext;
            // The default stub week has three shifts, in the order the asserts check.
            await Until(() => viewModel.Shifts.Count == 3);

            Assert.Equal(new[] { "Front Desk Guard", "Night Patrol", "Loading Dock" }, viewModel.Shifts.Select(s => s.Position.Name));
            // The pending shifts are copied to a list first, because confirming changes the status
            // the Where filters on. Each confirm is awaited until the shift reads Confirmed before
            // the next one is sent.
            foreach (var shift in viewModel.Shifts.Where(s => s.ConfirmationStatus == ShiftConfirmationStatus.Pending).ToList())
            {
                await _driver.OnMain(() => viewModel.ConfirmShiftCommand.Execute(shift));
                await Until(() => viewModel.Shifts.Single(s => s.Id == shift.Id).ConfirmationStatus == ShiftConfirmationStatus.Confirmed);
            }

            var sent = Sent("/api/v1/schedule/employee/confirmAllSchedulev3", start);
            // One confirm request per pending shift, each naming a single shift id with Value
            // true.
            Assert.Equal(new[] { 9001, 9002 }, sent.Select(b => b.GetProperty("PublishedShiftIds")[0].GetInt32()));
            Assert.All(sent, b => Assert.True(b.GetProperty("Value").GetBoolean()));

            // The worked Loading Dock shift takes a note typed into the prompt.
            _driver.Phone.Alerts.Answers.Enqueue("Gate 3 was locked, used gate 4");
            // Shift 5005 is the Loading Dock shift; its note is sent against timesheet entry 7405.
            await _driver.OnMain(() => viewModel.AddNotesCommand.Execute(viewModel.Shifts.Single(s => s.Id == 5005)));
            await Until(() => Sent("/api/TimeClock/AddTimeSheetNote", start).Count == 1);
            var note = Sent("/api/TimeClock/AddTimeSheetNote", start)[0];
            Assert.Equal(7405, note.GetProperty("TimeSheetEntryId").GetInt32());
            Assert.Equal("Gate 3 was locked, used gate 4", note.GetProperty("Note").GetString());
            // The prompt is titled Add Notes, with the shift's position name as its message.
            Assert.Contains(_driver.Phone.Alerts.Shown, a => a.Title == "Add Notes" && a.Message == "Loading Dock");
        }

        [Fact]
        public async Task ALongNoteShowsWhenTheCompanyAsksForNoConfirmation()
        {
            // For this test the company config turns off shift confirmation and turns on showing
            // notes.
            using var config = await AppDriver.ServerAnswers("/api/v1/schedule/mobile/config", "{\"mobileTimeclockEnabled\": true, \"notesEnabled\": true, \"displayNoteInShift\": true, \"requireShiftConfirmation\": false}");
            // A week with one shift that carries a long note, so the roster's only cell shows it.
            using var week = await AppDriver.ServerAnswers("/api/v1/schedule/mobile/myschedulev5", "[{\"Id\": 5001, \"StartTime\": \"2030-03-04T07:00:00\", \"EndTime\": \"2030-03-04T15:00:00\", \"CanViewNotes\": true, \"LongNote\": \"Alarm code is with the concierge\", \"Location\": {\"Id\": 31, \"Name\": \"Harbour Tower\"}, \"Position\": {\"Id\": 41, \"Name\": \"Front Desk Guard\"}}]");
            var menu = await SignIn("employee@example.test", "employee123");
            await _driver.OpenMenu(menu, MenuItemEnum.MyRoster);
            var page = await _driver.WaitForPage<MyRosterPage>();
            var viewModel = (MyRosterViewModel)page.BindingContext;
            await Until(() => viewModel.Shifts.Count == 1 && !viewModel.IsBusy);

            // The label text is the long note with the "(Long note) " prefix, found in the first
            // templated cell of the roster list.
            var note = await _driver.OnMain(() => AppDriver.Descendants<Label>((ViewCell)AppDriver.Descendant<ListView>(page).TemplatedItems[0]).Single(l => l.Text == "(Long note) Alarm code is with the concierge"));
            Assert.True(note.IsVisible);
        }

        [Fact]
        public async Task ConfirmAllWithARejectedShiftAsksFirstAndSendsNothingOnCancel()
        {
            var start = _app.Requests().Length;
            var menu = await SignIn("employee@example.test", "employee123");
            await _driver.OpenMenu(menu, MenuItemEnum.MyRoster);
            var page = await _driver.WaitForPage<MyRosterPage>();
            var viewModel = (MyRosterViewModel)page.BindingContext;
            await Until(() => viewModel.Shifts.Count == 3 && !viewModel.IsBusy);
            // Found once and activated twice: first with no queued answer, then with "accept"
            // queued.
            var confirmAll = page.ToolbarItems.Single(t => t.Text == "Confirm All");

            // With no answer queued, the confirmation alert is not accepted and no confirm request
            // goes out.
            await _driver.OnMain(() => ((IMenuItemController)confirmAll).Activate());
            await _driver.WaitForAlert(Constants.ALERTVIEW_SHIFT_ACCEPT_CONFIRMATION_ALL_MESSAGE);
            await Task.Delay(300);
            Assert.Empty(Sent("/api/v1/schedule/employee/confirmAllSchedulev3", start));

            _driver.Phone.Alerts.Answers.Enqueue("accept");
            await _driver.OnMain(() => ((IMenuItemController)confirmAll).Activate());
            await Until(() => Sent("/api/v1/schedule/employee/confirmAllSchedulev3", start).Count == 1);
            var ids = Sent("/api/v1/schedule/employee/confirmAllSchedulev3", start)[0].GetProperty("PublishedShiftIds").EnumerateArray().Select(i => i.GetInt32());
            // The accepted confirm-all sends one request naming all three shifts, including 9005.
            Assert.Equal(new[] { 9001, 9002, 9005 }, ids);
        }

        [Fact]
        public async Task OfferedShiftsShowTheBadgeAndAnswerEachOffer()
        {
            var start = _app.Requests().Length;
            var menu = await SignIn("employee@example.test", "employee123");
            var viewModel = (RootPageViewModel)menu.BindingContext;
            var offeredEntry = await _driver.OnMain(() => viewModel.RootPageMenuItems.OfType<RootPageMenuItem>().Single(m => m.MenuItemEnum == MenuItemEnum.OfferedShifts));
            // The menu entry's badge shows the two offers before the page is opened.
            await Until(() => offeredEntry.BadgeCount == 2);

            await _driver.OpenMenu(menu, MenuItemEnum.OfferedShifts);
            var page = await _driver.WaitForPage<OfferedShiftsPage>();
            var pageViewModel = (OfferedShiftsPageViewModel)page.BindingContext;
            await Until(() => pageViewModel.OfferedShiftsGroupings.Count == 2 && !pageViewModel.IsBusy);
            var cells = await Cells(page);
            Assert.Equal(new[] { "Harbour Tower", "Eastside Mall" }, cells.Select(c => ((OfferedShiftsGrouping)c.BindingContext).LocationName));
            // The second offer hires the first respondent, so its button claims the shift.
            Assert.Equal(new[] { "Request Shift", "Claim Shift" }, cells.Select(c => c.FindByName<Button>("AcceptButton").Text));

            // Each answer reloads the week, so the rows are looked up again after it.
            await _driver.OnMain(() => cells[0].FindByName<Button>("AcceptButton").SendClicked());
            // The count of 2 covers the page's first load plus the reload that follows the answer.
            await Until(() => !pageViewModel.IsBusy && Sent("/api/v2/schedule/employee/offeredshifts", start).Count == 2);
            cells = await Cells(page);
            await _driver.OnMain(() => cells[1].FindByName<Button>("RejectButton").SendClicked());
            await Until(() => !pageViewModel.IsBusy && Sent("/api/v2/schedule/employee/offeredshifts", start).Count == 3);

            // One accept request per offer, in tap order: 8001 accepted, then 8002 rejected with
            // Value false.
            var answers = Sent("/scheduleshiftoffer/accept", start);
            Assert.Equal(new[] { 8001, 8002 }, answers.Select(b => b.GetProperty("ScheduleShiftStaffOfferIds")[0].GetInt32()));
            Assert.Equal(new[] { true, false }, answers.Select(b => b.GetProperty("Value").GetBoolean()));

            // Next week, through the week picker: its offers are asked for and listed.
            var week = pageViewModel.SelectedStartDate.AddDays(7);
            using (AppDriver.DataFile("POST/api/v2/schedule/employee/offeredshifts.json", "{\"HasOfferedShift\": true, \"OfferedShifts\": [{\"Id\": 6003, \"LocationName\": \"Riverside Mall\", \"StartTime\": \"2030-03-12T07:00:00\", \"EndTime\": \"2030-03-12T15:00:00\", \"ScheduleShiftOfferDetail\": {\"StaffOffer\": {\"ScheduleShiftStaffOfferID\": 8003}}}]}"))
            {
                await _driver.TapWeek(page, "Next");
                // During this block the offered-shifts answer has one Riverside Mall offer, listed
                // once the fourth request returns.
                await Until(() => !pageViewModel.IsBusy && Sent("/api/v2/schedule/employee/offeredshifts", start).Count == 4);
            }
            Assert.Equal(week, Sent("/api/v2/schedule/employee/offeredshifts", start)[3].GetProperty("StartTime").GetDateTime());
            Assert.Equal(new[] { "Riverside Mall" }, (await Cells(page)).Select(c => ((OfferedShiftsGrouping)c.BindingContext).LocationName));
        }

        [Fact]
        public async Task TeamScheduleShowsEachChosenDayBySiteAndPosition()
        {
            var start = _app.Requests().Length;
            var menu = await SignIn("employee@example.test", "employee123");
            await _driver.OpenMenu(menu, MenuItemEnum.TeamSchedule);
            var page = await _driver.WaitForPage<TeamSchedulePage>();
            var viewModel = (TeamScheduleViewModel)page.BindingContext;
            await Until(() => viewModel.GroupedShifts.Count == 2 && !viewModel.IsBusy);

            Assert.Equal(new[] { "Harbour Tower - Front Desk Guard", "Eastside Mall - Night Patrol" }, viewModel.GroupedShifts.Select(g => g.HeaderName));
            Assert.Equal(2, viewModel.GroupedShifts[0].Count);
            // Days 1 and 4 of the week. Each selected day becomes active and is sent as a
            // date-only SelectedDate.
            foreach (var day in new[] { 1, 4 })
            {
                var weekDay = viewModel.WeekDays[day];
                await _driver.OnMain(() => viewModel.SelectDayCommand.Execute(weekDay));
                await Until(() => !viewModel.IsBusy);
                Assert.True(viewModel.WeekDays[day].IsActive);
                // Format yyyy-MM-dd: for example, a day of 5 Mar 2030 is sent as
                // SelectedDate=2030-03-05.
                Assert.Contains($"SelectedDate={weekDay.CompleteDate:yyyy-MM-dd}", Queries("/api/v1/schedule/mobile/v2/teamschedule", start).Last());
            }

            // Next week, through the week picker, opens on its first day.
            var week = viewModel.SelectedStartDate.AddDays(7);
            // During this block the team schedule returns one Loading Dock shift, so a single
            // group marks the new week as loaded.
            using (AppDriver.DataFile("GET/api/v1/schedule/mobile/v2/teamschedule.json", "{\"items\": [{\"Id\": 5101, \"PositionID\": 43, \"PositionName\": \"Loading Dock\", \"LocationID\": 31, \"LocationName\": \"Harbour Tower\", \"StartTime\": \"2030-03-11T09:00:00\"}], \"totalItemCount\": 1}"))
            {
                await _driver.TapWeek(page, "Next");
                await Until(() => !viewModel.IsBusy && viewModel.GroupedShifts.Count == 1);
            }
            // After a week change the full start time is sent, and the first day of the week
            // becomes the active one.
            Assert.Contains($"SelectedDate={week:yyyy-MM-ddTHH:mm:ss}", Queries("/api/v1/schedule/mobile/v2/teamschedule", start).Last());
            Assert.Equal("Harbour Tower - Loading Dock", viewModel.GroupedShifts[0].HeaderName);
            Assert.True(viewModel.WeekDays[0].IsActive && viewModel.WeekDays[0].CompleteDate == week);
        }

        [Fact]
        public async Task CustomerAccountSeesItsGuardRoster()
        {
            var start = _app.Requests().Length;
            var menu = await SignIn("customer@example.test", "customer123");
            // A customer account's menu lists the guard roster and no personal roster.
            var entries = await _driver.OnMain(() => ((RootPageViewModel)menu.BindingContext).RootPageMenuItems.OfType<RootPageMenuItem>().Select(m => m.MenuItemEnum).ToList());
            Assert.Contains(MenuItemEnum.GuardRoster, entries);
            Assert.DoesNotContain(MenuItemEnum.MyRoster, entries);

            await _driver.OpenMenu(menu, MenuItemEnum.GuardRoster);
            var page = await _driver.WaitForPage<TeamSchedulePage>();
            var viewModel = (TeamScheduleViewModel)page.BindingContext;
            await Until(() => viewModel.GroupedShifts.Count == 1 && !viewModel.IsBusy);
            // Names are trimmed before comparing; both guards fall under the one group.
            Assert.Equal(new[] { "Emma Employee", "Sam Porter" }, viewModel.GroupedShifts[0].Select(s => s.EmployeeName.Trim()));
            Assert.NotEmpty(Queries("/api/v1/schedule/mobile/customeraccount/guardroster", start));
            // The guard roster is loaded from the customer endpoint, and the team schedule
            // endpoint is not called.
            Assert.Empty(Queries("/api/v1/schedule/mobile/v2/teamschedule", start));
        }

        Task<List<OfferedShiftViewCell>> Cells(Page page)
        {
            // Cast throws if any templated cell of the list is not an OfferedShiftViewCell.
            return _driver.OnMain(() => _driver.Find<ListView>(page, "OfferedShiftsListView").TemplatedItems.Cast<OfferedShiftViewCell>().ToList());
        }

        /// <summary>
        /// Starts the app and signs in. The permission page shows on a first install only, and
        /// the driver's fresh start keeps that flag, so it is set back here.
        /// </summary>
        async Task<RootPageMaster> SignIn(string user, string password)
        {
            await _driver.OnMain(() => UserDefaultsManager.IsFirstInstall = true);
            await _driver.StartFresh();
            return await _driver.SignInToMenu(user, password);
        }

        /// <summary>The query strings of the requests to this path since the log had this many lines.</summary>
        List<string> Queries(string path, int since)
        {
            return _app.Requests().Skip(since).Where(r => r.Path == path).Select(r => r.Query).ToList();
        }

        /// <summary>The bodies sent to this path since the request log had this many lines.</summary>
        List<JsonElement> Sent(string path, int since)
        {
            return _app.Requests().Skip(since).Where(r => r.Path == path).Select(r => r.Body).ToList();
        }

        async Task Until(Func<bool> condition, int seconds = 10)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (!await _driver.OnMain(condition))
            {
                // The deadline is checked only after a failed poll. On timeout, the message lists
                // every alert shown so far, which helps when a prompt blocked the flow.
                if (DateTime.Now > until)
                {
                    throw new TimeoutException("condition not met; alerts: " + string.Join(" | ", _driver.Phone.Alerts.Shown.Select(a => a.ToString())));
                }
                await Task.Delay(50);
            }
        }
    }
}
