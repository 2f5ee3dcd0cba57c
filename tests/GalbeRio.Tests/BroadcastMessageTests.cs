/*
 * Drives the running app through its team-message screens and checks both what the screens show
 * and the requests logged by the shared fixture. Each test signs in from a fresh start through
 * OpenTeamMessages. It then taps rows, toolbar items and buttons on the main thread through
 * AppDriver and waits for the next page. The request log is shared by every test in the "app"
 * collection, so checks take the last matching request or compare against a count taken before the
 * action. Until polls a view-model value until it passes a check, and Query reduces the log to
 * query strings for one method and path.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.BroadcastMessage;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;
using GalbeRio.ViewModels.BroadcastMessage;
using GalbeRio.Views.Common.BroadcastMessages;
using GalbeRio.Views.Common.Menu;
using Xamarin.Forms;
using Xunit;

namespace GalbeRio.Tests
{
    /// <summary>
    /// The "app" collection makes these tests share one AppFixture, so the app, its stub server and
    /// the request log carry over from test to test, and xUnit does not run them in parallel.
    /// </summary>
    [Collection("app")]
    public class BroadcastMessageTests
    {
        readonly AppFixture _app;
        readonly AppDriver _driver;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own driver over the one
        /// shared fixture.
        /// </summary>
        public BroadcastMessageTests(AppFixture app)
        {
            _app = app;
            _driver = new AppDriver(app);
        }

        [Fact]
        public async Task EmployeeReadsConfirmsAndDeletesInboxMessages()
        {
            var list = await OpenTeamMessages("employee@example.test", "employee123");
            var listView = _driver.Find<ListView>(list, "MessagesListView");
            // Waits until both inbox messages are loaded; reading Messages at once could see an
            // empty or partial list.
            var messages = await Until(() => ((BroadCastMessageListViewModel)list.BindingContext).Messages, m => m.Count == 2);
            Assert.Equal(new[] { "Site induction on Monday", "New uniform pick-up" }, messages.Select(m => m.Title));

            // The second message is seen already: opening it sends nothing and offers no confirm.
            await _driver.OnMain(() => listView.NotifyRowTapped(1, null));
            var seenPage = await _driver.WaitForPage<BroadcastMessageContentPage>();
            // The whole log is checked here, so opening the already seen message must have logged
            // no seenMessage request at all.
            Assert.Empty(Query("PUT", "/api/v1/broadcast/seenMessage"));
            Assert.False(await _driver.OnMain(() => _driver.Find<Button>(seenPage, "ConfirmButton").IsVisible));
            await _driver.OnMain(() => seenPage.Navigation.PopAsync());
            await _driver.WaitForPage<BroadcastMessagesListPage>();

            // The first is marked seen on opening, confirmed, then deleted.
            await _driver.OnMain(() => listView.NotifyRowTapped(0, null));
            var page = await _driver.WaitForPage<BroadcastMessageContentPage>();
            Assert.Equal("Site induction on Monday", page.Title);
            // Opening the unseen message logs exactly one seenMessage request; waiting for that
            // count keeps the next check from reading the log before the request lands.
            await Until(() => Query("PUT", "/api/v1/broadcast/seenMessage"), q => q.Length == 1);
            Assert.Equal("?InboxID=501", Query("PUT", "/api/v1/broadcast/seenMessage").Single());
            // The flag is read on the object the list itself holds, so the change is made in place
            // rather than on a copy.
            Assert.True(((BroadcastMessageInbox)messages[0]).Seen);

            var confirm = _driver.Find<Button>(page, "ConfirmButton");
            // Runs the button's command directly instead of raising a click.
            await _driver.OnMain(() => confirm.Command.Execute(null));
            // The confirm button hides once the confirmation went through; the last confirmMessage
            // request carries the same inbox id, 501.
            await Until(() => confirm.IsVisible, visible => !visible);
            Assert.Equal("?InboxID=501", Query("PUT", "/api/v1/broadcast/confirmMessage").Last());

            // The answer is queued before the tap so the delete confirmation finds it waiting;
            // "accept" agrees to the delete.
            _driver.Phone.Alerts.Answers.Enqueue("accept");
            await _driver.OnMain(() => Tap(page, "Delete"));
            await _driver.WaitForPage<BroadcastMessagesListPage>();
            await _driver.WaitForAlert("Are you sure you want to delete this message?");
            Assert.Equal("?ID=501&messageType=Inbox", Query("PUT", "/api/v1/broadcast/deletemessage").Last());
            // One inbox load when the list opened and a reload after the delete make two; earlier
            // tests in the run can add more, hence at least two.
            Assert.True(Query("GET", "/api/v1/broadcast/mobile/getInboxOutboxMessage").Length >= 2);
        }

        [Fact]
        public async Task ManagerWritesToChosenStaffAndSeesWhoReadTheSentMessage()
        {
            var list = await OpenTeamMessages("manager@example.test", "manager123");
            // The "Add" toolbar item opens the page for writing a new message.
            await _driver.OnMain(() => Tap(list, "Add"));
            var write = await _driver.WaitForPage<WriteBroadcastMessagePage>();
            await _driver.OnMain(() =>
            {
                _driver.Find<Entry>(write, "TitleEntry").Text = "Car park closed";
                _driver.Find<Editor>(write, "BodyEditor").Text = "Use the rear entrance on Friday.";
                // Title and body are set in the same main-thread action as the Next click, so the
                // staff page receives both.
                _driver.Find<Button>(write, "NextButton").SendClicked();
            });
            var staff = await _driver.WaitForPage<SelectStaffBroadcastMessagePage>();
            var viewModel = (WriteBroadcastMessageViewModel)staff.BindingContext;
            // Waits for the staff list to load before reading names.
            var employees = await Until(() => viewModel.Employees, e => e.Count > 0);
            // The customer account in the list is not offered.
            Assert.Equal(new[] { "Emma", "Sam" }, employees.Select(e => e.FirstName));

            var staffList = _driver.Find<ListView>(staff, "StaffListView");
            await _driver.OnMain(() =>
            {
                // Each row tap toggles that employee's selection; tapping both rows gives the "2
                // of 2 selected" text.
                staffList.NotifyRowTapped(0, null);
                staffList.NotifyRowTapped(1, null);
            });
            Assert.Equal("2 of 2 selected", viewModel.SelectedEmployeesText);
            await _driver.OnMain(() => _driver.Find<Button>(staff, "SendButton").SendClicked());
            await _driver.WaitForPage<BroadcastMessagesListPage>();

            // The last send in the log is this test's: EmployeeID 202 is the sending manager, and
            // StaffList holds 201 and 203, the two tapped rows in list order.
            var sent = _app.Requests().Last(r => r.Method == "POST" && r.Path == "/api/v1/broadcast/broadcastMessage").Body;
            Assert.Equal(202, sent.GetProperty("EmployeeID").GetInt32());
            Assert.Equal("Car park closed", sent.GetProperty("Title").GetString());
            Assert.Equal("Use the rear entrance on Friday.", sent.GetProperty("Body").GetString());
            Assert.Equal(new[] { 201, 203 }, sent.GetProperty("StaffList").EnumerateArray().Select(e => e.GetInt32()));
            Assert.True(sent.GetProperty("Notification").GetBoolean());

            // The outbox lists the sent messages; the details show who has seen one.
            var listViewModel = (BroadCastMessageListViewModel)list.BindingContext;
            await _driver.OnMain(() => _driver.Find<Button>(list, "OutboxButton").SendClicked());
            // The outbox switch replaces Messages; requiring every item to be an outbox message
            // keeps the still-shown inbox list, also two long, from passing the check.
            var outbox = await Until(() => listViewModel.Messages, m => m.Count == 2 && m.All(x => x is BroadcastMessageOutBox));
            await _driver.OnMain(() => _driver.Find<ListView>(list, "MessagesListView").NotifyRowTapped(0, null));
            var content = await _driver.WaitForPage<BroadcastMessageContentPage>();
            await _driver.OnMain(() => Tap(content, "Details"));
            var detail = await _driver.WaitForPage<BroadcastMessageDetailPage>();
            // Waits for the two staff rows of the sent message, first seen and second not.
            var details = await Until(() => ((BroadcastMessageDetailPageViewModel)detail.BindingContext).StaffDetails, d => d.Count == 2);
            Assert.Equal(new[] { true, false }, details.Select(d => d.Seen));
            // The detail request names the tapped outbox message by its id, 401.
            Assert.Equal("?OutboxId=401", Query("GET", "/api/v1/broadcast/staffDetailsList").Last());
        }

        [Fact]
        public async Task WritingWithoutTitleOrStaffShowsTheMessageAndSendsNothing()
        {
            var list = await OpenTeamMessages("manager@example.test", "manager123");
            await _driver.OnMain(() => Tap(list, "Add"));
            var write = await _driver.WaitForPage<WriteBroadcastMessagePage>();
            await _driver.OnMain(() => _driver.Find<Button>(write, "NextButton").SendClicked());
            // Next with an empty title shows the alert and does not leave the write page.
            await _driver.WaitForAlert("Please enter a title.");

            await _driver.OnMain(() =>
            {
                _driver.Find<Entry>(write, "TitleEntry").Text = "Heads up";
                _driver.Find<Editor>(write, "BodyEditor").Text = "Meeting at noon.";
                _driver.Find<Button>(write, "NextButton").SendClicked();
            });
            var staff = await _driver.WaitForPage<SelectStaffBroadcastMessagePage>();
            // The count is taken here because the shared log already holds sends from earlier
            // tests.
            var sentBefore = Query("POST", "/api/v1/broadcast/broadcastMessage").Length;
            await _driver.OnMain(() => _driver.Find<Button>(staff, "SendButton").SendClicked());
            await _driver.WaitForAlert("Please select at least one staff member.");
            Assert.Equal(sentBefore, Query("POST", "/api/v1/broadcast/broadcastMessage").Length);
            // After the alert the staff page is still the current page, so nothing was sent and no
            // navigation happened.
            Assert.IsType<SelectStaffBroadcastMessagePage>(await _driver.CurrentPage());
        }

        async Task<BroadcastMessagesListPage> OpenTeamMessages(string user, string password)
        {
            // StartFresh keeps IsFirstInstall, which an earlier sign-in of the run cleared; without
            // it the permission page that SignInToMenu passes is not shown.
            await _driver.OnMain(() => UserDefaultsManager.IsFirstInstall = true);
            await _driver.StartFresh();
            var menu = await _driver.SignInToMenu(user, password);
            await _driver.OpenMenu(menu, MenuItemEnum.TeamMessage);
            return await _driver.WaitForPage<BroadcastMessagesListPage>();
        }

        /// <summary>
        /// Finds the toolbar item by its text; Single fails the test when none or several match.
        /// Activate fires the item the way a tap does.
        /// </summary>
        static void Tap(Page page, string toolbarText)
        {
            ((IMenuItemController)page.ToolbarItems.Single(t => t.Text == toolbarText)).Activate();
        }

        /// <summary>The query strings of the logged requests to this path, oldest first.</summary>
        string[] Query(string method, string path)
        {
            // Each entry is the raw query string with its leading question mark, for example
            // "?InboxID=501".
            return _app.Requests().Where(r => r.Method == method && r.Path == path).Select(r => r.Query).ToArray();
        }

        /// <summary>Reads a value on the main thread until it passes the check.</summary>
        async Task<T> Until<T>(Func<T> read, Func<T, bool> check, int seconds = 20)
        {
            // The deadline is fixed once; with the default of 20 seconds and a 50 ms pause this is
            // roughly 400 reads.
            var until = DateTime.Now.AddSeconds(seconds);
            while (true)
            {
                // The read runs on the main thread because it touches views and their view models.
                var value = await _driver.OnMain(read);
                // On timeout the check runs once more, so Assert.True fails with "still" and the
                // last value read; otherwise the value that passed is returned.
                if (check(value) || DateTime.Now > until)
                {
                    Assert.True(check(value), $"still {value}");
                    return value;
                }
                await Task.Delay(50);
            }
        }
    }
}
