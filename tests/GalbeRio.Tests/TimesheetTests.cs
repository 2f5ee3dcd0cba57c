/*
 * Tests the employee's weekly timesheets: adding one for a shift, editing another, moving to the
 * next week, and refusing an approved one. OpenMyTimesheets signs in, opens the timesheet tab and
 * waits until the view model holds the week's three day groups, which the tests reach through
 * Shift. Results come from the recorded upsert request bodies that Sent picks from the fixture's
 * log after a starting count. Until polls a condition on the main thread and throws once its time
 * is up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using GalbeRio.Common;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;
using GalbeRio.Views.Common.Menu;
using GalbeRio.Views.Common.SubmitEmployeeTimeSheet;
using GalbeRio.Views.Common.SubmitEmployeeTimeSheet.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace GalbeRio.Tests
{
    [Collection("app")]
    public class TimesheetTests
    {
        /// <summary>
        /// Both adding and editing post to this one endpoint.
        /// </summary>
        const string UpsertPath = "/api/v1/timesheet/mobile/employee/upsert";

        readonly AppFixture _app;
        readonly AppDriver _driver;

        public TimesheetTests(AppFixture app)
        {
            _app = app;
            _driver = new AppDriver(app);
        }

        [Fact]
        public async Task EmployeeAddsAndEditsTheWeeksTimesheets()
        {
            // Only requests after this count are checked, so uploads from earlier tests are left
            // out.
            var start = _app.Requests().Length;
            var viewModel = await OpenMyTimesheets();
            // The stub week has three days, each shown by its first shift's location.
            Assert.Equal(new[] { "Harbour Tower", "Eastside Mall", "Harbour Tower" }, viewModel.EmployeeTimesheetAndShiftGroups.Select(g => g[0].Shifts[0].LocationName));

            // The first shift has no timesheet yet: it is added with its own start time and a note.
            await _driver.OnMain(() => viewModel.OnTappedShiftCommand.Execute(Shift(viewModel, 0)));
            var add = await _driver.WaitForPage<AddTimesheetPage>();
            await _driver.OnMain(() =>
            {
                _driver.Find<TimePicker>(add, "startTimePicker").Time = new TimeSpan(7, 30, 0);
                // The add page has exactly one Editor, which holds the note.
                Descendants(add).OfType<Editor>().Single().Text = "Started early for handover";
            });
            // Save waits for the toolbar button first, since the page adds it only once ready.
            await Save(add);
            await _driver.WaitForAlert(Constants.ALERTVIEW_TIMESHEET_SUCCESS_CREATE);

            // The second one has a timesheet: it is edited.
            await Until(() => !viewModel.IsBusy && viewModel.EmployeeTimesheetAndShiftGroups.Count == 3);
            await _driver.OnMain(() => viewModel.OnTappedShiftCommand.Execute(Shift(viewModel, 1)));
            var edit = await _driver.WaitForPage<EditTimesheetPage>();
            // The end time is set to 6:30, earlier than the shift's start.
            await _driver.OnMain(() => _driver.Find<TimePicker>(edit, "endTimePicker").Time = new TimeSpan(6, 30, 0));
            await Save(edit);
            await _driver.WaitForAlert(Constants.ALERTVIEW_TIMESHEET_SUCCESS_EDIT);

            // Exactly two upserts, one add and one edit, in the order they were made.
            var sent = Sent(UpsertPath, start);
            Assert.Equal(2, sent.Count);
            // The added timesheet must not carry a numeric Id, since it has none yet.
            Assert.False(sent[0].TryGetProperty("Id", out var id) && id.ValueKind == JsonValueKind.Number);
            Assert.Equal(9001, sent[0].GetProperty("PublishedShiftId").GetInt32());
            Assert.Equal(new DateTime(2030, 3, 4, 7, 30, 0), sent[0].GetProperty("StartTime").GetDateTime());
            Assert.Equal("Started early for handover", sent[0].GetProperty("TimeSheetNote").GetProperty("Note").GetString());
            // The edit sends the existing timesheet's Id.
            Assert.Equal(7702, sent[1].GetProperty("Id").GetInt32());
            // The night shift ends past midnight, on the next day.
            Assert.Equal(new DateTime(2030, 3, 7, 6, 30, 0), sent[1].GetProperty("EndTime").GetDateTime());

            // Next week, through the week picker once the edit page has closed and the week reloaded.
            await Until(() => !(_driver.Phone.CurrentPage is EditTimesheetPage) && !viewModel.IsBusy);
            // Taken before the tap, while SelectedStartDate still holds the current week.
            var week = viewModel.SelectedStartDate.AddDays(7);
            // Serves a one-day week while the picker reloads, so the count of 1 shows the new week
            // was loaded.
            using (AppDriver.DataFile("GET/api/v1/timesheet/mobile/getmytimesheetsv2.json", "[{\"DayOfTheWeek\": \"2030-03-11T00:00:00\", \"Shifts\": [{\"Id\": 5006, \"PublishedShiftId\": 9006, \"LocationName\": \"Riverside Mall\", \"StartTime\": \"2030-03-11T09:00:00\"}], \"EmployeeTimesheetEntries\": []}]"))
            {
                await _driver.TapWeek(await _driver.CurrentPage(), "Next");
                await Until(() => !viewModel.IsBusy && viewModel.EmployeeTimesheetAndShiftGroups.Count == 1);
            }
            // The query runs from the week's start to six days later at 23:59:59, so a week
            // starting on day D ends on D plus 6.
            Assert.Contains($"startweek={week:yyyy-MM-ddTHH:mm:ss}&endweek={week.AddDays(6):yyyy-MM-dd}T23:59:59", _app.Requests().Last(r => r.Path == "/api/v1/timesheet/mobile/getmytimesheetsv2").Query);
            Assert.Equal("Riverside Mall", Shift(viewModel, 0).LocationName);
        }

        [Fact]
        public async Task ApprovedTimesheetCannotBeOpened()
        {
            var start = _app.Requests().Length;
            var viewModel = await OpenMyTimesheets();

            // The third day's shift has an approved timesheet.
            await _driver.OnMain(() => viewModel.OnTappedShiftCommand.Execute(Shift(viewModel, 2)));
            await _driver.WaitForAlert(Constants.ALERTVIEW_TIMESHEET_APPROVED_MESSAGE);

            Assert.IsNotType<EditTimesheetPage>(await _driver.CurrentPage());
            // Refusing must not upload anything.
            Assert.Empty(Sent(UpsertPath, start));
        }

        /// <summary>
        /// Picks the first shift of the first entry in the given day group.
        /// </summary>
        static EmployeeShiftModel Shift(SubmitTimesheetViewModel viewModel, int day) => viewModel.EmployeeTimesheetAndShiftGroups[day][0].Shifts[0];

        async Task<SubmitTimesheetViewModel> OpenMyTimesheets()
        {
            // Set before the fresh start, on the main thread.
            await _driver.OnMain(() => UserDefaultsManager.IsFirstInstall = true);
            await _driver.StartFresh();
            var menu = await _driver.SignInToMenu("employee@example.test", "employee123");
            await _driver.OpenMenu(menu, MenuItemEnum.StaffTimeSheet);
            SubmitTimesheetPage tab = null;
            // The timesheet page is found among the current page's descendants; the lambda keeps
            // it in tab once it exists.
            await Until(() => (tab = Descendants(_driver.Phone.CurrentPage).OfType<SubmitTimesheetPage>().FirstOrDefault()) != null);
            var viewModel = (SubmitTimesheetViewModel)tab.BindingContext;
            await Until(() => !viewModel.IsBusy && viewModel.EmployeeTimesheetAndShiftGroups.Count == 3);
            return viewModel;
        }

        /// <summary>Taps the Save button the page puts on its toolbar once it is ready.</summary>
        async Task Save(Page page)
        {
            await Until(() => page.ToolbarItems.Any(t => t.Text == "Save"));
            // Activating the toolbar item runs its command as a tap would.
            await _driver.OnMain(() => ((IMenuItemController)page.ToolbarItems.Single(t => t.Text == "Save")).Activate());
        }

        /// <summary>
        /// Yields descendants only, not the element itself, walking each child's subtree depth
        /// first.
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

        /// <summary>
        /// Returns the JSON bodies of the requests to this path sent after the given count.
        /// </summary>
        List<JsonElement> Sent(string path, int since)
        {
            return _app.Requests().Skip(since).Where(r => r.Path == path).Select(r => r.Body).ToList();
        }

        /// <summary>
        /// Checks the condition before the clock, so a condition already true returns at once;
        /// after the default 10 seconds it throws with the alerts seen.
        /// </summary>
        async Task Until(Func<bool> condition, int seconds = 10)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (!await _driver.OnMain(condition))
            {
                if (DateTime.Now > until)
                {
                    throw new TimeoutException("condition not met; alerts: " + string.Join(" | ", _driver.Phone.Alerts.Shown.Select(a => a.ToString())));
                }
                await Task.Delay(50);
            }
        }
    }
}
