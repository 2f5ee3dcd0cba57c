/*
 * Tests Team Chat end to end: users pick people, create a dialog, send messages, reopen the dialog
 * and then see it from the other side. ChatEnabledFor registers the chat users through a Quickblox
 * client and writes per-employee config files that turn chat on; the Removal it returns deletes
 * those files when the using block ends. The app is driven through AppDriver, and the tests read
 * results from the pages' TableSections. Cells polls a section until its cells pass a check. Texts
 * reads a cell's labels in order, so index 0 is the sender name and index 1 is the message text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GalbeRio.CustomControls.ViewCell;
using GalbeRio.Stubs.Server;
using GalbeRio.Views.Common.Chat;
using GalbeRio.Views.Common.Menu;
using Quickblox.Sdk;
using Quickblox.Sdk.Modules.UsersModule.Models;
using Xamarin.Forms;
using Xunit;

namespace GalbeRio.Tests
{
    [Collection("app")]
    public class TeamChatTests
    {
        /// <summary>The password QbProvider signs every chat user in with.</summary>
        const string ChatPassword = "CHAT_PASSWORD_PLACEHOLDER";

        /// <summary>
        /// A new driver over the shared fixture for each test instance.
        /// </summary>
        readonly AppDriver _driver;

        public TeamChatTests(AppFixture app)
        {
            _driver = new AppDriver(app);
        }

        [Fact]
        public async Task EmployeeStartsAChatWithTheManagerWhoSeesTheMessagesAsIncoming()
        {
            // Chat is turned on only for employees 201 and 202, the two who talk in this test.
            using (ChatEnabledFor(201, 202))
            {
                var dialogs = await OpenTeamChat("employee@example.test", "employee123");
                await _driver.OnMain(() => _driver.Find<Button>(dialogs, "NewChatButton").SendClicked());
                var users = await _driver.WaitForPage<ChatUsersPage>();
                // Waits until the user list has loaded at least one cell.
                var userCells = await Cells(users, "UsersSection", c => c.Count >= 1);
                // Single also checks that exactly one listed user has this name.
                await _driver.OnMain(() => Tap(userCells.Single(c => Texts(c).Contains("Mark Manager"))));
                await _driver.OnMain(() => _driver.Find<Button>(users, "CreateButton").SendClicked());

                var chat = await _driver.WaitForPage<ChatDialogPage>();
                // A new dialog's title joins the full names of both members.
                Assert.Equal("Emma Employee, Mark Manager", chat.Title);
                await Send(chat, "Gate 3 is locked");
                await Send(chat, "Use gate 5 & sign in");
                // Waits for both messages to show before checking them.
                var sent = await Cells(chat, "MessagesSection", c => c.Count == 2);
                Assert.All(sent, c => Assert.IsType<OutgoingViewCell>(c));
                // Label index 1 of each cell is the message text, and the messages keep the order
                // they were sent.
                Assert.Equal(new[] { "Gate 3 is locked", "Use gate 5 & sign in" }, sent.Select(c => Texts(c)[1]));

                // Back on the list the new dialog is a row; opening it again lists what the chat
                // stored, still as outgoing.
                await _driver.OnMain(() => chat.Navigation.PopAsync());
                // Going back must land on the dialog list, which now holds the new dialog.
                await _driver.WaitForPage<ChatDialogsPage>();
                var rows = await Cells(dialogs, "DialogsSection", c => c.Count == 1);
                Assert.Contains("Emma Employee, Mark Manager", Texts(rows[0]));
                await _driver.OnMain(() => OpenRow(dialogs, rows[0]));
                var reopened = await _driver.WaitForPage<ChatDialogPage>();
                // The reopened dialog must load both stored messages, still as outgoing cells.
                var stored = await Cells(reopened, "MessagesSection", c => c.Count == 2);
                Assert.All(stored, c => Assert.IsType<OutgoingViewCell>(c));
                Assert.Equal(new[] { "Gate 3 is locked", "Use gate 5 & sign in" }, stored.Select(c => Texts(c)[1]));

                // The manager signs in on the phone and finds both as incoming, under Emma's name.
                var managerDialogs = await OpenTeamChat("manager@example.test", "manager123");
                var managerRows = await Cells(managerDialogs, "DialogsSection", c => c.Count == 1);
                await _driver.OnMain(() => OpenRow(managerDialogs, managerRows[0]));
                var received = await Cells(await _driver.WaitForPage<ChatDialogPage>(), "MessagesSection", c => c.Count == 2);
                // For the receiver the same messages are incoming cells, and label index 0 carries
                // the sender's name.
                Assert.All(received, c => Assert.IsType<IncomingViewCell>(c));
                Assert.Equal(new[] { "Gate 3 is locked", "Use gate 5 & sign in" }, received.Select(c => Texts(c)[1]));
                Assert.All(received, c => Assert.Equal("Emma Employee", Texts(c)[0]));
            }
        }

        [Fact]
        public async Task ChatWithNobodyChosenIsRefusedAndABlankMessageIsNotSent()
        {
            using (ChatEnabledFor(204, 205))
            {
                var dialogs = await OpenTeamChat("guard@example.test", "guard123");
                await _driver.OnMain(() => _driver.Find<Button>(dialogs, "NewChatButton").SendClicked());
                var users = await _driver.WaitForPage<ChatUsersPage>();
                var userCells = await Cells(users, "UsersSection", c => c.Count >= 1);
                // The signed-in user is not offered as a chat partner.
                Assert.DoesNotContain(userCells, c => Texts(c).Contains("Gale Guard"));

                // Pressing Create with nobody selected must raise the alert and keep the user on
                // the user list.
                await _driver.OnMain(() => _driver.Find<Button>(users, "CreateButton").SendClicked());
                await _driver.WaitForAlert("Please select at least one user.");
                Assert.IsType<ChatUsersPage>(await _driver.CurrentPage());

                await _driver.OnMain(() => Tap(userCells.Single(c => Texts(c).Contains("Sam Selfemployed"))));
                await _driver.OnMain(() => _driver.Find<Button>(users, "CreateButton").SendClicked());
                var chat = await _driver.WaitForPage<ChatDialogPage>();
                // A message of spaces only must not be sent.
                await Send(chat, "   ");
                // The entry keeps the blank text, since nothing was sent.
                Assert.Equal("   ", await _driver.OnMain(() => _driver.Find<Entry>(chat, "MessageEntry").Text));
                Assert.Empty(await _driver.OnMain(() => chat.FindByName<TableSection>("MessagesSection").ToList()));

                // Nothing reached the chat either: the dialog reopens empty.
                await _driver.OnMain(() => chat.Navigation.PopAsync());
                // The dialog itself was created, so the list has one row even though no message
                // exists.
                var rows = await Cells(dialogs, "DialogsSection", c => c.Count == 1);
                await _driver.OnMain(() => OpenRow(dialogs, rows[0]));
                var reopened = await _driver.WaitForPage<ChatDialogPage>();
                // Gives a late message time to arrive before the empty check, which would
                // otherwise pass too early.
                await Task.Delay(500);
                Assert.Empty(await _driver.OnMain(() => reopened.FindByName<TableSection>("MessagesSection").ToList()));
            }
        }

        #region Helpers
        /// <summary>Starts fresh, signs in and opens Team Chat from the menu.</summary>
        async Task<ChatDialogsPage> OpenTeamChat(string user, string password)
        {
            // The fresh start also signs out any earlier user, so a second call in the same test
            // switches users.
            await _driver.StartFresh();
            var menu = await _driver.SignInToMenu(user, password);
            await _driver.OpenMenu(menu, MenuItemEnum.TeamChat);
            return await _driver.WaitForPage<ChatDialogsPage>();
        }

        async Task Send(ChatDialogPage chat, string text)
        {
            // Sets the text and presses Send in one main-thread step.
            await _driver.OnMain(() =>
            {
                _driver.Find<Entry>(chat, "MessageEntry").Text = text;
                _driver.Find<Button>(chat, "SendButton").SendClicked();
            });
        }

        /// <summary>Waits until the page's section holds cells that pass the check.</summary>
        async Task<List<Cell>> Cells(Page page, string section, Func<List<Cell>, bool> check)
        {
            // Polls every 50 ms for up to 20 seconds and returns the first list that passes the
            // check.
            var until = DateTime.Now.AddSeconds(20);
            List<Cell> cells = null;
            while (DateTime.Now < until)
            {
                // ToList copies the section's cells on the main thread, so the check reads a
                // stable list.
                cells = await _driver.OnMain(() => page.FindByName<TableSection>(section).ToList());
                if (check(cells))
                {
                    return cells;
                }
                await Task.Delay(50);
            }
            // The count in the message comes from the last poll.
            throw new TimeoutException($"{section} has {cells?.Count} cells; alerts: {string.Join(" | ", _driver.Phone.Alerts.Shown.Select(a => a.ToString()))}");
        }

        /// <summary>The texts of a cell's labels, top to bottom.</summary>
        static List<string> Texts(Cell cell)
        {
            // Walks the view tree depth first from the cell's view and keeps label texts in the
            // order met; the cast throws for cells that are not ViewCells.
            return Descendants(((ViewCell)cell).View).OfType<Label>().Select(l => l.Text).ToList();
        }

        /// <summary>
        /// Yields the element itself first and then each logical child's subtree, depth first.
        /// </summary>
        static IEnumerable<Element> Descendants(Element element)
        {
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren.SelectMany(Descendants))
            {
                yield return child;
            }
        }

        /// <summary>Taps a row of the dialog list as the table view does.</summary>
        void OpenRow(ChatDialogsPage dialogs, Cell row)
        {
            ((ITableViewController)_driver.Find<TableView>(dialogs, "DialogsTableView")).Model.RowSelected(row);
        }

        /// <summary>
        /// Fires the cell view's tap recognizer as a tap would; Single throws unless the view has
        /// exactly one.
        /// </summary>
        static void Tap(Cell cell)
        {
            var view = ((ViewCell)cell).View;
            view.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(view);
        }

        /// <summary>
        /// Turns chat on in the company config of these employees for the test, and registers the
        /// company's chat users (tagged with the company id) as the backend does; chat keeps its
        /// users for the whole run, so one already there stays.
        /// </summary>
        static IDisposable ChatEnabledFor(params int[] employeeIds)
        {
            var chat = new QuickbloxClient(0, "", "", "", "");
            // A session is created before sign-up, which the user calls below need; Wait blocks
            // until each call ends.
            chat.AuthenticationClient.CreateSessionBaseAsync().Wait();
            foreach (var (login, name) in new[] { ("employee@example.test", "Emma Employee"), ("manager@example.test", "Mark Manager"), ("guard@example.test", "Gale Guard"), ("selfemployed@example.test", "Sam Selfemployed") })
            {
                // Every user signs up with the shared ChatPassword, so the app can sign each of
                // them in to chat.
                chat.UsersClient.SignUpUserAsync(new User { Login = login, FullName = name, Email = login, UserTags = "12" }, ChatPassword).Wait();
            }

            var folder = Path.Combine(StubServer.DefaultDataDir, "api/v1/schedule/mobile");
            // Drops the closing brace of the default config and adds chatEnabled, so a body like
            // {"a": 1} becomes {"a": 1, "chatEnabled": true }.
            var config = File.ReadAllText(Path.Combine(folder, "config.json")).TrimEnd().TrimEnd('}') + ", \"chatEnabled\": true }";
            // One config file per employee id, named config@employeeId=N.json, which the stub
            // server serves in place of the default config for that employee.
            var paths = employeeIds.Select(id => Path.Combine(folder, $"config@employeeId={id}.json")).ToList();
            paths.ForEach(path => File.WriteAllText(path, config));
            return new Removal(paths);
        }

        /// <summary>
        /// Holds the written file paths until the test's using block ends.
        /// </summary>
        sealed class Removal : IDisposable
        {
            readonly List<string> _paths;

            public Removal(List<string> paths)
            {
                _paths = paths;
            }

            /// <summary>
            /// Deletes every config file written, so later tests get the default config with chat
            /// off.
            /// </summary>
            public void Dispose() => _paths.ForEach(File.Delete);
        }
        #endregion
    }
}
