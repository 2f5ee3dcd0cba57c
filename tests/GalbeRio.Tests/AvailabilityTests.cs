using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using GalbeRio.Common;
using GalbeRio.CustomControls;
using GalbeRio.CustomControls.Calendar;
using GalbeRio.CustomControls.ViewCell;
using GalbeRio.Helpers;
using GalbeRio.Views.Common.Menu;
using GalbeRio.Views.Employee;
using GalbeRio.Views.Employee.Availability;
using GalbeRio.Views.Employee.Availability.LeaveRequest;
using Xamarin.Forms;
using Xunit;

namespace GalbeRio.Tests
{
    /// <summary>
    /// Every class in the "app" collection shares the one AppFixture, so all of them see the same
    /// server and request log.
    /// </summary>
    [Collection("app")]
    public class AvailabilityTests
    {
        /// <summary>
        /// The paths are compared exactly with the logged request paths, and Saved exactly with
        /// label text.
        /// </summary>
        const string SavePath = "/api/v1/schedule/mobile/saveAvailability";
        const string LeavePath = "/api/v2/schedule/employee/leave/update";
        const string Saved = "Successfully updated date availability";

        readonly AppFixture _app;
        readonly AppDriver _driver;

        public AvailabilityTests(AppFixture app)
        {
            _app = app;
            _driver = new AppDriver(app);
        }

        [Fact]
        public async Task AvailableDaysAreSubmittedFromTheCalendar()
        {
            // Requests logged before this test are skipped by passing this count to Sent.
            var start = _app.Requests().Length;
            var page = await OpenAvailability();
            // The page's availability fetch is awaited once before any day is tapped.
            await Until(() => Sent("/api/v1/schedule/mobile/availability", start).Count == 1);

            await TapDays(page, 10, 11);
            await Click(page, "Available");
            await Until(() => Shows(page, Saved));

            // Single also asserts that exactly one save was sent since start.
            var events = Sent(SavePath, start).Single().GetProperty("Events").EnumerateArray().ToList();
            // Date drops the time of day, so only the days are compared, in the order they were
            // tapped.
            Assert.Equal(new[] { Day(10), Day(11) }, events.Select(e => e.GetProperty("StartTime").GetDateTime().Date));
            Assert.All(events, e => Assert.True(e.GetProperty("AllDay").GetBoolean() && e.GetProperty("IsAvailable").GetBoolean()));
        }

        [Fact]
        public async Task LeaveIsRequestedWithTypeReasonAndManager()
        {
            var start = _app.Requests().Length;
            var page = await OpenAvailability();
            await TapDays(page, 12, 13);
            await Click(page, "Leave");
            var leavePage = await _driver.WaitForPage<LeaveDetailRequestPage>();
            var viewModel = (LeaveDetailRequestViewModel)leavePage.BindingContext;
            // The expected balance text and an idle view model show that the page's loads have
            // finished before anything is chosen.
            await Until(() => viewModel.LeaveBalanceText == "Leave Balance: 12.5 Days" && !viewModel.IsBusy);

            await Choose(leavePage, viewModel.SelectLeaveTypeCommand, "Sick Leave");
            await Choose(leavePage, viewModel.SelectManagerCommand, "Morgan Manager");
            await _driver.OnMain(() => Descendants(leavePage).OfType<Editor>().Single().Text = "Flu, doctor's note to follow");
            await _driver.OnMain(() => Descendants(leavePage).OfType<Button>().Single(b => b.Text == "Submit").SendClicked());
            // WaitForAlert only looks at alerts shown since StartFresh, so an alert from an
            // earlier test can't satisfy it.
            await _driver.WaitForAlert(Constants.ALERTVIEW_LEAVE_REQUEST_SUCCESS);

            Assert.Equal("Sick Leave", viewModel.LeaveTypeName);
            var body = Sent(LeavePath, start).Single();
            Assert.Equal(202, body.GetProperty("Approver").GetInt32());
            var leaves = body.GetProperty("AddedLeaves").EnumerateArray().ToList();
            // The new leave goes out as AddedLeaves, with one entry per tapped day.
            Assert.Equal(new[] { Day(12), Day(13) }, leaves.Select(l => l.GetProperty("Date").GetDateTime().Date));
            Assert.All(leaves, l => Assert.Equal(4, l.GetProperty("LeaveType").GetInt32()));
            Assert.All(leaves, l => Assert.Equal("Flu, doctor's note to follow", l.GetProperty("TimeOffRequest").GetProperty("Reason").GetString()));

            // The pending leave of 16 March 2030 is changed with its own type, reason and manager.
            await ShowMarch2030(page);
            await TapDays(page, 16);
            await Click(page, "Leave");
            leavePage = await _driver.WaitForPage<LeaveDetailRequestPage>();
            viewModel = (LeaveDetailRequestViewModel)leavePage.BindingContext;
            await Until(() => viewModel.LeaveBalanceText != string.Empty && !viewModel.IsBusy);
            // The type comes from the stored leave on that day, not from a choice made on the
            // page.
            Assert.Equal("Annual Leave", viewModel.LeaveTypeName);
            await _driver.OnMain(() => Descendants(leavePage).OfType<Button>().Single(b => b.Text == "Submit").SendClicked());
            // The count of two is the first request plus this one, both sent since start.
            await Until(() => Sent(LeavePath, start).Count == 2);
            // The second request carries the existing leave in UpdatedLeaves, and Single checks it
            // holds just that one.
            var pending = Sent(LeavePath, start)[1].GetProperty("UpdatedLeaves").EnumerateArray().Single();
            Assert.Equal(1201, pending.GetProperty("ID").GetInt32());
            Assert.Equal(3, pending.GetProperty("LeaveType").GetInt32());
            Assert.Equal("Moving house", pending.GetProperty("TimeOffRequest").GetProperty("Reason").GetString());
        }

        [Fact]
        public async Task DaysAreMarkedUnavailableOrPartlyUnavailable()
        {
            var start = _app.Requests().Length;
            var page = await OpenAvailability();

            await TapDays(page, 14);
            await Click(page, "Unavailable");
            var unavailable = await _driver.WaitForPage<UnavailableRequestPage>();
            await _driver.OnMain(() => Descendants(unavailable).OfType<Editor>().Single().Text = "Exam day");
            await Click(unavailable, "Save");
            await _driver.WaitForPage<AvailabilityPage>();
            await Until(() => Sent(SavePath, start).Count == 1);

            // From 13:00 on the 15th and 16th; the page's end time is left as it is and is
            // asserted as 17:00 below.
            await PartlyUnavailable(page, 13, 15, 16);
            await Until(() => Sent(SavePath, start).Count == 2);

            // March 2030 holds a stored 08:00–12:00 range on the 9th; the 10th has none.
            await ShowMarch2030(page);
            // From 10:00 on the 9th and 10th. The 9th keeps its stored Id 1102 and 12:00 end, with
            // its start moved from 08:00 to 10:00. The 10th goes out with Id 0 and also ends at
            // 12:00.
            await PartlyUnavailable(page, 10, 9, 10);
            await Until(() => Sent(SavePath, start).Count == 3);

            // Day(14) is midnight, so the whole-day event must start at 00:00 exactly.
            var whole = Sent(SavePath, start)[0].GetProperty("Events")[0];
            Assert.Equal(Day(14), whole.GetProperty("StartTime").GetDateTime());
            Assert.False(whole.GetProperty("IsAvailable").GetBoolean());
            Assert.Equal("Exam day", whole.GetProperty("TimeOffRequest").GetProperty("Reason").GetString());
            var parts = Sent(SavePath, start)[1].GetProperty("Events").EnumerateArray().ToList();
            Assert.Equal(new[] { Day(15).AddHours(13), Day(16).AddHours(13) }, parts.Select(p => p.GetProperty("StartTime").GetDateTime()));
            Assert.Equal(new[] { Day(15).AddHours(17), Day(16).AddHours(17) }, parts.Select(p => p.GetProperty("EndTime").GetDateTime()));
            Assert.All(parts, p => Assert.False(p.GetProperty("AllDay").GetBoolean()));
            var mixed = Sent(SavePath, start)[2].GetProperty("Events").EnumerateArray().ToList();
            Assert.Equal(new[] { 1102, 0 }, mixed.Select(p => p.GetProperty("Id").GetInt32()));
            Assert.Equal(new[] { new DateTime(2030, 3, 9, 10, 0, 0), new DateTime(2030, 3, 10, 10, 0, 0) }, mixed.Select(p => p.GetProperty("StartTime").GetDateTime()));
            Assert.Equal(new[] { new DateTime(2030, 3, 9, 12, 0, 0), new DateTime(2030, 3, 10, 12, 0, 0) }, mixed.Select(p => p.GetProperty("EndTime").GetDateTime()));
            // The saved message is checked last, after all three saves have been logged.
            await Until(() => Shows(page, Saved));
        }

        [Fact]
        public async Task SecondOfTwoStoredRangesIsEdited()
        {
            // Only requests logged after this point are compared, so the shared log's earlier
            // entries don't count.
            var start = _app.Requests().Length;
            // The 9th and the 10th of March 2030 each hold a stored range, so the page shows two rows.
            using (AppDriver.DataFile("POST/api/v1/schedule/mobile/availability.json", "{\"Availabilities\": [" +
                "{\"Id\": 1102, \"StartTime\": \"2030-03-09T08:00:00\", \"EndTime\": \"2030-03-09T12:00:00\", \"Title\": \"Not Available\", \"AllDay\": false, \"IsAvailable\": false, \"IsDeleted\": false}, " +
                "{\"Id\": 1103, \"StartTime\": \"2030-03-10T13:00:00\", \"EndTime\": \"2030-03-10T17:00:00\", \"Title\": \"Not Available\", \"AllDay\": false, \"IsAvailable\": false, \"IsDeleted\": false}], " +
                "\"ApprovedLeaves\": [], \"PendingLeaves\": []}"))
            {
                // The data file replaces the availability answer only inside this using block. It
                // is deleted after the save has been logged and before the asserts run.
                var page = await OpenAvailability();
                await ShowMarch2030(page);
                await TapDays(page, 9, 10);
                await Click(page, "Partly Unavailable");
                var partly = await _driver.WaitForPage<PartiallyUnavailablePage>();
                // Row 1 is the second cell, the 10th. Only its start is moved, to 14:00, and its
                // stored 17:00 end is kept.
                await SetTime(partly, 0, new TimeSpan(14, 0, 0), row: 1);
                await Click(partly, "Save");
                await _driver.WaitForPage<AvailabilityPage>();
                await Until(() => Sent(SavePath, start).Count == 1);
            }

            // The event is picked by its stored Id rather than by position.
            var tenth = Sent(SavePath, start).Single().GetProperty("Events").EnumerateArray().Single(e => e.GetProperty("Id").GetInt32() == 1103);
            Assert.Equal(new DateTime(2030, 3, 10, 14, 0, 0), tenth.GetProperty("StartTime").GetDateTime());
            Assert.Equal(new DateTime(2030, 3, 10, 17, 0, 0), tenth.GetProperty("EndTime").GetDateTime());
        }

        /// <summary>Pages the calendar to March 2030, the month of the stored availability and leave.</summary>
        async Task ShowMarch2030(AvailabilityPage page)
        {
            // This is the number of month steps from now to March 2030. For June 2025 it is (2030
            // - 2025) * 12 + 3 - 6 = 57 Next clicks. A negative value clicks Previous instead, and
            // zero clicks nothing.
            var months = (2030 - DateTime.Now.Year) * 12 + 3 - DateTime.Now.Month;
            for (var i = 0; i < Math.Abs(months); i++)
            {
                await Click(page, months > 0 ? "Next" : "Previous");
            }
            // A day view holding stored event 1102 shows that March 2030's data has been drawn.
            await Until(() => Descendants(page).OfType<CalendarDateView>().Any(d => d.CalendarEventModel?.Id == 1102));
        }

        /// <summary>Marks the days of the shown month partly unavailable from the given hour.</summary>
        async Task PartlyUnavailable(AvailabilityPage page, int fromHour, params int[] days)
        {
            await TapDays(page, days);
            await Click(page, "Partly Unavailable");
            var partly = await _driver.WaitForPage<PartiallyUnavailablePage>();
            // Only picker 0, the start, is set, so each day keeps the page's default end time.
            await SetTime(partly, 0, new TimeSpan(fromHour, 0, 0));
            await Click(partly, "Save");
            await _driver.WaitForPage<AvailabilityPage>();
        }

        [Fact]
        public async Task MistakesGetTheAppsMessageAndSendNothing()
        {
            var start = _app.Requests().Length;
            var page = await OpenAvailability();

            // No day chosen.
            await Click(page, "Leave");
            // This message appears as a label on the page rather than as an alert, and the app
            // stays on AvailabilityPage.
            await Until(() => Shows(page, "Please select at least one date."));
            Assert.IsType<AvailabilityPage>(await _driver.CurrentPage());

            // A leave request without type, manager or reason.
            await TapDays(page, 16);
            await Click(page, "Leave");
            var leavePage = await _driver.WaitForPage<LeaveDetailRequestPage>();
            await Until(() => !((LeaveDetailRequestViewModel)leavePage.BindingContext).IsBusy);
            // Submit is sent with no type, manager or reason chosen.
            await _driver.OnMain(() => Descendants(leavePage).OfType<Button>().Single(b => b.Text == "Submit").SendClicked());
            await _driver.WaitForAlert(Constants.LEAVE_REQUEST_EMPTY);
            // Cancel is a toolbar item, so it is run through IMenuItemController.Activate, as the
            // platform does for a tap.
            await _driver.OnMain(() => ((IMenuItemController)leavePage.ToolbarItems.Single(t => t.Text == "Cancel")).Activate());
            await _driver.WaitForPage<AvailabilityPage>();

            // A partly unavailable day that ends before it starts.
            await TapDays(page, 17);
            await Click(page, "Partly Unavailable");
            var partly = await _driver.WaitForPage<PartiallyUnavailablePage>();
            // Picker 1 is the end time; 06:00 puts it before the start the page already shows.
            await SetTime(partly, 1, new TimeSpan(6, 0, 0));
            await Click(partly, "Save");
            await Until(() => Shows(partly, "End Time should be later than Start Time."));

            // None of the three mistakes may reach the server.
            Assert.Empty(Sent(SavePath, start));
            Assert.Empty(Sent(LeavePath, start));
        }

        /// <summary>
        /// This is midnight on a day of the current month. The days used here are no higher than
        /// 17, so they exist in every month.
        /// </summary>
        static DateTime Day(int day) => new DateTime(DateTime.Now.Year, DateTime.Now.Month, day);

        /// <summary>
        /// Each test opens the page from a fresh start as the same employee, so no state is carried
        /// over from the test before it.
        /// </summary>
        async Task<AvailabilityPage> OpenAvailability()
        {
            await _driver.OnMain(() => UserDefaultsManager.IsFirstInstall = true);
            await _driver.StartFresh();
            var menu = await _driver.SignInToMenu("employee@example.test", "employee123");
            await _driver.OpenMenu(menu, MenuItemEnum.SubmitAvailability);
            return await _driver.WaitForPage<AvailabilityPage>();
        }

        /// <summary>Taps the days of the shown month, as a finger on the calendar does.</summary>
        Task TapDays(Page page, params int[] days)
        {
            return _driver.OnMain(() =>
            {
                foreach (var day in days)
                {
                    // Padding cells flagged isEmptyDateView are skipped, so each day number
                    // matches one overlay, and Single throws if it doesn't.
                    var overlay = Descendants(page).OfType<AndroidTapGestureRecognizerCalendarView>()
                        .Single(o => !o.CalendarDateView.isEmptyDateView && o.CalendarDateView.CalendarDate.Day == day);
                    ((TapGestureRecognizer)overlay.GestureRecognizers[0]).SendTapped(overlay);
                }
            });
        }

        Task Click(Page page, string text)
        {
            // Single throws when no button, or more than one, carries this text.
            return _driver.OnMain(() => Descendants(page).OfType<CustomButton>().Single(b => b.Text == text).SendClicked());
        }

        /// <summary>Opens a leave list by its row's command and taps the entry with this name.</summary>
        async Task Choose(Page leavePage, System.Windows.Input.ICommand command, string name)
        {
            await _driver.OnMain(() => command.Execute(null));
            var list = await _driver.WaitForPage<LeaveRequestDetailListPage>();
            await _driver.OnMain(() =>
            {
                var listView = (ListView)list.Content;
                // The option is found by its name, and its index is what the list view's row tap
                // needs.
                var index = ((IEnumerable<LeaveRequestDetailOption>)listView.ItemsSource).ToList().FindIndex(o => o.Name == name);
                listView.NotifyRowTapped(index, null);
            });
            await _driver.WaitForPage<LeaveDetailRequestPage>();
        }

        /// <summary>Picks a time on a row (the first unless told) of the partly unavailable page: picker 0 starts, 1 ends.</summary>
        Task SetTime(Page page, int picker, TimeSpan time, int row = 0)
        {
            return _driver.OnMain(() =>
            {
                // The first table section holds one cell per row, and row picks which one is
                // changed.
                var cell = Descendants(page).OfType<TableView>().Single().Root[0].OfType<PartiallyUnavailableViewCell>().ElementAt(row);
                var labels = Descendants(cell.View).OfType<Label>().ToList();
                ((TapGestureRecognizer)labels[picker].GestureRecognizers[0]).SendTapped(labels[picker]);
                Descendants(cell.View).OfType<TimePicker>().ElementAt(picker).Time = time;
            });
        }

        /// <summary>
        /// This is an exact match on the text of any label on the page.
        /// </summary>
        bool Shows(Page page, string text) => Descendants(page).OfType<Label>().Any(l => l.Text == text);

        /// <summary>
        /// Unlike AppDriver.Descendants, this yields every element of any type and doesn't step
        /// into a ViewCell's view.
        /// </summary>
        static IEnumerable<Element> Descendants(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                yield return child;
                foreach (var descendant in Descendants(child))
                {
                    yield return descendant;
                }
            }
        }

        List<JsonElement> Sent(string path, int since)
        {
            // The whole log is read again on each call, so repeated calls inside Until see new
            // requests as they arrive.
            return _app.Requests().Skip(since).Where(r => r.Path == path).Select(r => r.Body).ToList();
        }

        async Task Until(Func<bool> condition, int seconds = 10)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            // The condition runs on the main thread because it reads UI elements and view models.
            while (!await _driver.OnMain(condition))
            {
                if (DateTime.Now > until)
                {
                    // The alerts shown so far go into the message, since an unexpected alert is a
                    // likely reason for the wait to fail.
                    throw new TimeoutException("condition not met; alerts: " + string.Join(" | ", _driver.Phone.Alerts.Shown.Select(a => a.ToString())));
                }
                await Task.Delay(50);
            }
        }
    }
}
