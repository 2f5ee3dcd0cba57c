/*
 * UI tests that drive the running app as a manager, through an AppDriver wrapped around a shared
 * fixture, against stub server data. Each test signs in fresh, opens the approval list for the
 * first location, and acts on pages with the helpers at the bottom of the class. Those helpers
 * find controls by walking the element tree, table rows included, and poll for conditions on the
 * main thread until a deadline. Most tests record the fixture's request count first, so that Sent
 * sees only that test's requests and can check the JSON bodies the app sent to the save, update
 * and pay endpoints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using GalbeRio.CustomControls.ViewCell;
using GalbeRio.Views;
using GalbeRio.Views.Common.Menu;
using GalbeRio.Views.Manager;
using GalbeRio.Views.Manager.Timesheets;
using Xamarin.Forms;
using Xunit;

namespace GalbeRio.Tests
{
    /// <summary>
    /// xUnit runs tests in the same named collection one at a time rather than in parallel, which
    /// matters here because they share one app and rewrite stub data files.
    /// </summary>
    [Collection("app")]
    public class ManagerTimesheetTests
    {
        /// <summary>
        /// Sent matches these paths exactly against each recorded request's Path; approvals and
        /// edits go to the update path, and new entries go to the save path.
        /// </summary>
        const string UpdatePath = "/api/v1/timesheet/mobile/updatetimesheetdetailsv2";
        const string SavePath = "/api/v1/timesheet/mobile/savetimesheet";

        /// <summary>
        /// The fixture holds the app and its log of sent requests; the driver is built on it per
        /// test instance.
        /// </summary>
        readonly AppFixture _app;
        readonly AppDriver _driver;

        public ManagerTimesheetTests(AppFixture app)
        {
            _app = app;
            _driver = new AppDriver(app);
        }

        [Fact]
        public async Task ManagerAddsEditsNotesAndApprovesTheDaysTimesheets()
        {
            // The request count is taken before any action, so Sent(…, start) skips requests made
            // by earlier tests.
            var start = _app.Requests().Length;
            var timesheets = await OpenTimesheets();
            // Row text is "start - end | name", taken from the first label of each cell in the
            // section with that title.
            Assert.Equal(new[] { "07:00 - 15:00 | Emma Employee", "14:00 - 22:00 | Sam Porter" }, await RowTexts(timesheets, "Unapproved"));
            Assert.Equal(new[] { "06:00 - 14:00 | Lee Watts" }, await RowTexts(timesheets, "Approved"));

            // Add an entry for Sam at the Front Desk.
            await _driver.OnMain(() => Descendants(timesheets).OfType<Button>().Single(b => b.Text == "Add Entry").SendClicked());
            var add = await _driver.WaitForPage<AddTimesheetPage>();
            await _driver.OnMain(() =>
            {
                // Index 0 of each picker is a placeholder, and the staff names end in a space, so
                // index 2 picks "Sam Porter " and the site index 2 picks "Front Desk".
                Assert.Equal(new[] { "-- Select Staff --", "Emma Employee ", "Sam Porter " }, Input<Picker>(add, "Staff:").Items);
                Input<Picker>(add, "Staff:").SelectedIndex = 2;
                Assert.Equal(new[] { "-- Select Site --", "Car Park Patrol", "Front Desk" }, Input<Picker>(add, "Site:").Items);
                Input<Picker>(add, "Site:").SelectedIndex = 2;
                Input<TimePicker>(add, "Start Time:").Time = new TimeSpan(10, 0, 0);
                Input<TimePicker>(add, "End Time:").Time = new TimeSpan(16, 0, 0);
                // The third meal-break option is what the saved body below reports as 30
                // BreakMinutes.
                Input<Picker>(add, "Meal Break:").SelectedIndex = 2;
                Descendants(add).OfType<Editor>().Single().Text = "Covered the lunch relief";
            });
            // Save is a toolbar item, not a button, so it goes through Tool.
            await Tool(add, "Save");
            await _driver.WaitForPage<TimesheetsPage>();
            // The success message is shown on the list page once the save has returned there.
            await Until(() => Descendants(timesheets).OfType<Label>().Any(l => l.Text == "Successfully saved timesheet entry."));

            // Emma's entry: the published shift's times, stretched by half an hour, with a note.
            await Open(timesheets, 0);
            var sheet = await _driver.WaitForPage<EmployeeTimeSheetPage>();
            // Waiting for the note label makes sure the entry's details have loaded before the
            // shift text is read.
            await Until(() => Descendants(sheet).OfType<Label>().Any(l => l.Text == "- Stayed to brief the afternoon guard"));
            Assert.Contains(await Texts(sheet), t => t == "Shift: 07:00 - 15:00");
            await _driver.OnMain(() => Descendants(sheet).OfType<Button>().Single(b => b.Text == "Edit >").SendClicked());
            var edit = await _driver.WaitForPage<EditTimesheetPage>();
            // The end-time label carries the entry's date, and Input matches the whole label text,
            // so the date must be part of it.
            await _driver.OnMain(() => Input<TimePicker>(edit, "End Time: 2030-03-11").Time = new TimeSpan(15, 30, 0));
            await _driver.OnMain(() =>
            {
                // Add Note is a label with a tap gesture, so its first recognizer is fired
                // directly.
                var addNote = Descendants(edit).OfType<Label>().Single(l => l.Text == "Add Note");
                ((TapGestureRecognizer)addNote.GestureRecognizers[0]).SendTapped(addNote);
            });
            var note = await _driver.WaitForPage<AddTimesheetNotesPage>();
            await _driver.OnMain(() =>
            {
                note.notesTextView.Text = "Held back for the late delivery";
                note.addNotesButton.SendClicked();
            });
            await _driver.WaitForPage<EditTimesheetPage>();
            await Until(() => Descendants(edit).OfType<Label>().Any(l => l.Text == "Held back for the late delivery"));
            // Leaving the edit page is enough for the change to show on the sheet; the new 15:30
            // end is later sent with the approval.
            await _driver.OnMain(() => edit.Navigation.PopAsync());
            await _driver.WaitForPage<EmployeeTimeSheetPage>();
            await Until(() => Descendants(sheet).OfType<Label>().Any(l => l.Text == "Shift: 07:00 - 15:30"));
            await Approve(sheet);

            // Sam's entry: the times he submitted are approved as they are.
            await Open(timesheets, 1);
            sheet = await _driver.WaitForPage<EmployeeTimeSheetPage>();
            await Until(() => Descendants(sheet).OfType<Label>().Any(l => l.Text == "- Boom gate fault logged at 9pm"));
            Assert.Contains(await Texts(sheet), t => t == "Shift: 14:05 - 22:10");
            await Approve(sheet);

            // Single also asserts that exactly one save request was made. Times are compared by
            // TimeOfDay only, since the date part is set by the app.
            var added = Sent(SavePath, start).Single();
            Assert.Equal(203, added.GetProperty("EmployeeId").GetInt32());
            Assert.Equal(301, added.GetProperty("PositionId").GetInt32());
            Assert.Equal(71, added.GetProperty("LocationId").GetInt32());
            Assert.Equal(30, added.GetProperty("BreakMinutes").GetInt32());
            Assert.Equal(new TimeSpan(10, 0, 0), added.GetProperty("StartTime").GetDateTime().TimeOfDay);
            Assert.Equal(new TimeSpan(16, 0, 0), added.GetProperty("EndTime").GetDateTime().TimeOfDay);
            Assert.Equal("Covered the lunch relief", added.GetProperty("TimeSheetNote").GetProperty("Note").GetString());

            // Approvals come back in the order they were made: 8101 is Emma's edited entry (its
            // end is 15:30) and 8102 is Sam's.
            var approved = Sent(UpdatePath, start);
            Assert.Equal(new[] { 8101, 8102 }, approved.Select(a => a.GetProperty("Id").GetInt32()));
            Assert.All(approved, a => Assert.True(a.GetProperty("Approved").GetBoolean()));
            Assert.Equal(new DateTime(2030, 3, 11, 15, 30, 0), approved[0].GetProperty("EndTime").GetDateTime());
            // The manager's note is added after the notes already on the entry, so Last picks it.
            var managerNote = approved[0].GetProperty("TimeSheetNotes").EnumerateArray().Last();
            Assert.Equal("Held back for the late delivery", managerNote.GetProperty("Note").GetString());
            Assert.Equal(202, managerNote.GetProperty("CreatedBy").GetInt32());
            Assert.Equal(new DateTime(2030, 3, 11, 14, 5, 0), approved[1].GetProperty("StartTime").GetDateTime());
            Assert.Equal(new DateTime(2030, 3, 11, 22, 10, 0), approved[1].GetProperty("EndTime").GetDateTime());
            // A first approval also sends the entry to pay processing.
            Assert.Equal(new[] { 8101, 8102 }, Sent("/timesheet/process-pay-service", start).Select(p => p.GetProperty("TimeSheetEntryIds")[0].GetInt32()));
        }

        /// <summary>
        /// Validation reports one missing field per save attempt: first staff, then, once staff is
        /// chosen, site.
        /// </summary>
        [Fact]
        public async Task NewTimesheetWithoutStaffOrSiteIsRefusedAndNothingIsSent()
        {
            var start = _app.Requests().Length;
            var timesheets = await OpenTimesheets();
            await _driver.OnMain(() => Descendants(timesheets).OfType<Button>().Single(b => b.Text == "Add Entry").SendClicked());
            var add = await _driver.WaitForPage<AddTimesheetPage>();

            await Tool(add, "Save");
            await Until(() => Descendants(add).OfType<Label>().Any(l => l.Text == "Staff is required"));
            await _driver.OnMain(() => Input<Picker>(add, "Staff:").SelectedIndex = 1);
            await Tool(add, "Save");
            await Until(() => Descendants(add).OfType<Label>().Any(l => l.Text == "Site is required"));

            // The page stays open and no save request goes out.
            Assert.IsType<AddTimesheetPage>(await _driver.CurrentPage());
            Assert.Empty(Sent(SavePath, start));
        }

        [Fact]
        public async Task ANonDigitTypedOverTheMealBreakLeavesZeroMinutes()
        {
            var timesheets = await OpenTimesheets();
            await Open(timesheets, 0);
            var sheet = await _driver.WaitForPage<EmployeeTimeSheetPage>();
            await Until(() => Descendants(sheet).OfType<Label>().Any(l => l.Text == "- Stayed to brief the afternoon guard"));
            await _driver.OnMain(() => Descendants(sheet).OfType<Button>().Single(b => b.Text == "Edit >").SendClicked());
            var edit = await _driver.WaitForPage<EditTimesheetPage>();

            // The minutes are selected and a full stop typed over them.
            var mealBreak = await _driver.OnMain(() => Descendants(edit).OfType<StackLayout>()
                .Where(s => s.Children.Count == 3 && s.Children[0] is Label l && l.Text == "Meal Break:")
                .Select(s => s.Children[1]).OfType<Entry>().Single());
            // The meal-break row has three children, so Input, which matches only two-child rows,
            // can't find it; the query above takes the Entry in the second slot instead.
            await _driver.OnMain(() => mealBreak.Text = ".");

            // The app rewrites the text to "0" as soon as it changes, and the cached entry that
            // the edit page writes to holds 0 minutes.
            Assert.Equal("0", await _driver.OnMain(() => mealBreak.Text));
            Assert.Equal(0, Helpers.CachedData.Instance.GetCachedTimesheetEntry().BreakMinutes);
            await _driver.OnMain(() => edit.Navigation.PopAsync());
            await _driver.WaitForPage<EmployeeTimeSheetPage>();
        }

        [Fact]
        public async Task TypeChosenOnTheEditPageIsSentWithItsOwnId()
        {
            var start = _app.Requests().Length;
            var timesheets = await OpenTimesheets();
            await Open(timesheets, 0);
            var sheet = await _driver.WaitForPage<EmployeeTimeSheetPage>();
            await _driver.OnMain(() => Descendants(sheet).OfType<Button>().Single(b => b.Text == "Edit >").SendClicked());
            var edit = await _driver.WaitForPage<EditTimesheetPage>();
            // The stored entry types are Work 1, Leave 3, Sick 4 and No Show 6: the third is Sick.
            await _driver.OnMain(() => Assert.Equal("Sick", Input<Picker>(edit, "Type:").Items[2]));
            await _driver.OnMain(() => Input<Picker>(edit, "Type:").SelectedIndex = 2);
            await _driver.OnMain(() => edit.Navigation.PopAsync());
            await _driver.WaitForPage<EmployeeTimeSheetPage>();
            await Approve(sheet);

            // The value sent is the type's own id, 4 for Sick, not the picker index 2.
            Assert.Equal(4, Sent(UpdatePath, start).Single().GetProperty("TimesheetEntryType").GetInt32());
        }

        [Fact]
        public async Task AnOpenPublishedShiftWithoutStaffStillListsTheDaysTimesheets()
        {
            // This test edits the stub server's shifts file in place, and the finally block writes
            // back the contents it read.
            var shiftsFile = System.IO.Path.Combine(Stubs.Server.StubServer.DefaultDataDir, "POST/api/v2/schedule/mobile/shifts.json");
            var shipped = System.IO.File.ReadAllText(shiftsFile);
            // Inserting before the last ']' appends an object to the file's top-level array; the
            // leading comma assumes the array already has an element. The new shift has a null
            // EmployeeID.
            System.IO.File.WriteAllText(shiftsFile, shipped.Insert(shipped.LastIndexOf(']'),
                ", {\"Id\": 6102, \"PublishedShiftId\": 6102, \"LocationID\": 71, \"PositionID\": 301, \"PositionName\": \"Front Desk\", \"EmployeeID\": null, \"StartTime\": \"2030-03-11T15:00:00\", \"EndTime\": \"2030-03-11T23:00:00\", \"BreakMinutes\": 30}"));
            try
            {
                var timesheets = await OpenTimesheets();
                // The lists are the same as without the open shift: it adds no row and does not
                // stop the list from loading.
                Assert.Equal(new[] { "07:00 - 15:00 | Emma Employee", "14:00 - 22:00 | Sam Porter" }, await RowTexts(timesheets, "Unapproved"));
                Assert.Equal(new[] { "06:00 - 14:00 | Lee Watts" }, await RowTexts(timesheets, "Approved"));
            }
            finally
            {
                System.IO.File.WriteAllText(shiftsFile, shipped);
            }
        }

        [Fact]
        public async Task AnApprovalTheServerFailsShowsAnErrorAndIsNotSentToPay()
        {
            var timesheets = await OpenTimesheets();
            // Here the baseline is taken after sign-in and loading, so only the approval's
            // requests are counted.
            var start = _app.Requests().Length;
            var alerts = _driver.Phone.Alerts.Shown.Count;
            // The override file makes the update endpoint answer 500 until the using block
            // disposes it.
            using (AppDriver.DataFile("PUT" + UpdatePath + ".json", "{\"$status\": 500, \"$body\": {\"Message\": \"An error has occurred.\"}}"))
            {
                await Open(timesheets, 1);
                var sheet = await _driver.WaitForPage<EmployeeTimeSheetPage>();
                await Until(() => Descendants(sheet).OfType<Label>().Any(l => l.Text == "- Boom gate fault logged at 9pm"));
                await Approve(sheet);
                // Skip(alerts) looks only at alerts raised after the baseline count.
                await Until(() => _driver.Phone.Alerts.Shown.Skip(alerts).Any(a => a.Message == Common.Constants.ALERTVIEW_FAILED_MESSAGE));
            }
            // One update request was sent, with no retry, and the failed approval never reaches
            // pay processing.
            Assert.Single(Sent(UpdatePath, start));
            Assert.Empty(Sent("/timesheet/process-pay-service", start));
        }

        async Task Approve(EmployeeTimeSheetPage sheet)
        {
            // Approving returns the app to the timesheet list.
            await _driver.OnMain(() => Descendants(sheet).OfType<Button>().Single(b => b.Text == "Approve").SendClicked());
            await _driver.WaitForPage<TimesheetsPage>();
        }

        async Task<TimesheetsPage> OpenTimesheets()
        {
            await _driver.OnMain(() => Helpers.UserDefaultsManager.IsFirstInstall = true);
            await _driver.StartFresh();
            var menu = await _driver.SignInToMenu("manager@example.test", "manager123");
            await _driver.OpenMenu(menu, MenuItemEnum.ApproveTimeSheet);
            var locations = await _driver.WaitForPage<LocationSelectPage>();
            // The location page's content is the ListView itself; the cast throws if the layout
            // differs.
            var list = (ListView)locations.Content;
            // The first row is tapped only once items have loaded, or row 0 would not exist.
            await Until(() => list.ItemsSource is System.Collections.IList l && l.Count > 0);
            await _driver.OnMain(() => list.NotifyRowTapped(0, 0, null));
            var page = await _driver.WaitForPage<TimesheetsPage>();
            // The list counts as ready when it has two sections and the first has two rows.
            await Until(() => Table(page).Root.Count == 2 && Table(page).Root[0].Count == 2);
            return page;
        }

        async Task Open(TimesheetsPage page, int row)
        {
            // Open waits for the same shape as OpenTimesheets, so the row index refers to the
            // first section of a loaded table.
            await Until(() => Table(page).Root.Count == 2 && Table(page).Root[0].Count == 2);
            // The cell's selection handler is called directly instead of simulating a tap.
            await _driver.OnMain(() => ((TimesheetViewCell)Table(page).Root[0][row]).OnSelected(null, EventArgs.Empty));
        }

        /// <summary>
        /// Bodies are returned in the order they were sent, which the ordered asserts above rely
        /// on.
        /// </summary>
        List<JsonElement> Sent(string path, int since) => _app.Requests().Skip(since).Where(r => r.Path == path).Select(r => r.Body).ToList();

        static TableView Table(Page page) => Descendants(page).OfType<TableView>().Single();

        /// <summary>
        /// Runs on the main thread because it reads the live table.
        /// </summary>
        Task<string[]> RowTexts(TimesheetsPage page, string section) => _driver.OnMain(() =>
            Table(page).Root.Single(s => s.Title == section).Select(c => Descendants(((ViewCell)c).View).OfType<Label>().First().Text).ToArray());

        Task<string[]> Texts(Page page) => _driver.OnMain(() => Descendants(page).OfType<Label>().Select(l => l.Text).ToArray());

        /// <summary>The input beside the label of a form row.</summary>
        static T Input<T>(Page page, string label) where T : View
        {
            // Single throws when no row or more than one row has this label, so each form label
            // must be unique on the page.
            return Descendants(page).OfType<StackLayout>()
                .Where(s => s.Children.Count == 2 && s.Children[0] is Label l && l.Text == label)
                .Select(s => s.Children[1]).OfType<T>().Single();
        }

        /// <summary>
        /// Activate fires the toolbar item as if it were tapped.
        /// </summary>
        Task Tool(Page page, string text) => _driver.OnMain(() => ((IMenuItemController)page.ToolbarItems.Single(t => t.Text == text)).Activate());

        /// <summary>Every element under this one, the rows of tables included.</summary>
        static IEnumerable<Element> Descendants(Element element)
        {
            // A TableView's cells are not among its logical children, so its rows are reached
            // through Root, and cells without a view are skipped.
            var children = element is TableView table
                ? table.Root.SelectMany(s => s).OfType<ViewCell>().Select(c => (Element)c.View).Where(v => v != null)
                : ((IElementController)element).LogicalChildren;
            // The children are copied first, so the lazy walk never enumerates a live collection
            // that could change between yields. The walk is depth-first, each element coming
            // before its own descendants.
            foreach (var child in children.ToList())
            {
                yield return child;
                foreach (var descendant in Descendants(child))
                {
                    yield return descendant;
                }
            }
        }

        async Task Until(Func<bool> condition, int seconds = 10)
        {
            // The condition is checked on the main thread every 50 ms, so the default 10 seconds
            // allows about 200 checks before the timeout.
            var until = DateTime.Now.AddSeconds(seconds);
            while (!await _driver.OnMain(condition))
            {
                if (DateTime.Now > until)
                {
                    // The timeout message lists every alert shown so far, which often gives the
                    // reason the app did not reach the expected state.
                    throw new TimeoutException("condition not met; alerts: " + string.Join(" | ", _driver.Phone.Alerts.Shown.Select(a => a.ToString())));
                }
                await Task.Delay(50);
            }
        }
    }
}
