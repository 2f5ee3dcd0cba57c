/*
 * Drives the app end to end through AppDriver against the stub server behind AppFixture, covering
 * start-up, sign-in, sign-out and what the signed-in user sees first. Each test starts the app
 * fresh and acts on pages through OnMain, then checks the page shown, the alerts raised, the
 * values kept in UserDefaultsManager and the requests the fixture recorded. Some tests replace a
 * stub response with DataFile inside a using block, so the replacement ends when the block is
 * left. A request count taken before an action lets a test look only at what that action sent. The
 * "app" collection makes xUnit run these tests one at a time and not in parallel with other
 * classes in that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GalbeRio.Common;
using GalbeRio.Helpers;
using GalbeRio.Stubs.Server;
using GalbeRio.Views.Common.ComplianceRenewal;
using GalbeRio.Views.Common.ForceUpdate;
using GalbeRio.Views.Common.ForgotPassword.View;
using GalbeRio.Views.Common.Login.View;
using GalbeRio.Views.Common.Menu;
using GalbeRio.Views.Common.MyProfile.View;
using GalbeRio.Views.Common.MyProfile.ViewModel;
using GalbeRio.Views.Common.OnboardProcess;
using Xamarin.Forms;
using Xunit;

using static GalbeRio.Tests.AppDriver;

namespace GalbeRio.Tests
{
    [Collection("app")]
    public class StartAndSignInTests
    {
        /// <summary>
        /// Kept so tests can read the recorded request log and compare it before and after an
        /// action.
        /// </summary>
        readonly AppFixture _app;
        /// <summary>
        /// A new driver over the shared fixture, built per test instance because xUnit creates a
        /// fresh class instance for every test.
        /// </summary>
        readonly AppDriver _driver;

        /// <summary>
        /// xUnit supplies the fixture of the "app" collection here.
        /// </summary>
        public StartAndSignInTests(AppFixture app)
        {
            _app = app;
            _driver = new AppDriver(app);
        }

        [Fact]
        public async Task StartShowsLoginPage()
        {
            // Each test starts from a fresh app, so no signed-in state carries over from an
            // earlier test.
            await _driver.StartFresh();

            Assert.IsType<LoginPage>(await _driver.CurrentPage());
        }

        [Fact]
        public async Task SignInWithGoodUserReachesTheMainMenu()
        {
            await _driver.StartFresh();
            // SignInToMenu returns the menu page once it is reached, and a non-null menu is the
            // whole pass condition.
            var menu = await _driver.SignInToMenu("employee@example.test", "employee123");

            Assert.NotNull(menu);
        }

        [Fact]
        public async Task WrongPasswordShowsTheServersErrorAndStaysOnLoginPage()
        {
            await _driver.StartFresh();
            // Counts the requests logged so far, so only those sent after this point are checked
            // below.
            var before = _app.Requests().Length;
            await _driver.SignIn("employee@example.test", "not-the-password");

            // The alert text must match the server's message, so the app shows the server's error
            // and not one of its own.
            var alert = await _driver.WaitForAlert("The user name or password is incorrect.");
            Assert.Equal(Constants.ALERTVIEW_FAILED_TITLE, alert.Title);
            Assert.IsType<LoginPage>(await _driver.CurrentPage());
            var sent = _app.Requests().Skip(before).ToArray();
            // The token request was made, but the account details were never fetched, which shows
            // sign-in stopped after the token call failed.
            Assert.Contains(sent, r => r.Path == "/token");
            Assert.DoesNotContain(sent, r => r.Path == "/api/v1/employee/accountInfoByPersonIdv2");
        }

        [Fact]
        public async Task EmptyUserNameIsRefusedWithoutARequest()
        {
            await _driver.StartFresh();
            var before = _app.Requests().Length;
            // A user name of spaces only must count as empty.
            await _driver.SignIn("  ", "employee123");

            await _driver.WaitForAlert(Constants.ALERTVIEW_LOGIN_REQUIRED_FIELDS_MESSAGE);
            // Gives any stray request time to reach the log before the absence check, which would
            // otherwise pass too early.
            await Task.Delay(300);
            // Neither the token call nor the identity call may be sent for an empty field.
            Assert.DoesNotContain(_app.Requests().Skip(before), r => r.Path == "/token" || r.Path == "/account/identity");
            Assert.IsType<LoginPage>(await _driver.CurrentPage());
        }

        [Fact]
        public async Task DomainSignInReachesTheMainMenu()
        {
            await _driver.StartFresh();
            var login = await _driver.WaitForPage<LoginPage>();
            // Taps the domain label, which leads to the domain sign-in page.
            await _driver.OnMain(() => Tap(_driver.Find<Label>(login, "DomainLoginLabel")));
            var domainPage = await _driver.WaitForPage<LoginDomainPage>();
            // Sets these properties before the button is pressed, so the web authentication the
            // app starts comes back with this token, role and person id.
            Xamarin.Essentials.WebAuthenticator.CallbackProperties = new Dictionary<string, string>
            {
                { "access_token", "sso-token-102" },
                { "role", "Manager" },
                { "email", "manager@example.test" },
                { "username", "manager@example.test" },
                { "personid", "102" },
                { "accessToken", "sso-token-102" },
                { "refreshToken", "sso-refresh-102" },
                { "accessTokenExpirationDateTimeFormatted", "31/12/2099 00:00:00" },
            };
            // The finally block clears the callback properties even if a wait times out, so later
            // tests do not receive this sign-in result.
            try
            {
                await _driver.OnMain(() =>
                {
                    _driver.Find<Entry>(domainPage, "DomainEntry").Text = "examplesecurity";
                    _driver.Find<Button>(domainPage, "LoginButton").SendClicked();
                });
                // Domain sign-in passes through the permission priming page before the main page
                // shows.
                await PassPermissionPriming();
                await _driver.WaitForPage<RootPageDetail>();
            }
            finally
            {
                Xamarin.Essentials.WebAuthenticator.CallbackProperties = null;
            }

            // The last web authentication request must use the address built from the domain typed
            // into DomainEntry.
            Assert.Equal("http://127.0.0.1:5080/sso/examplesecurity/login", Xamarin.Essentials.WebAuthenticator.Requests.Last().Url.ToString());
            // The person id arrives as the string "102" and must be kept as the number 102.
            Assert.Equal(102, await _driver.OnMain(() => UserDefaultsManager.CurrentUserPersonId));
            Assert.Equal("sso-token-102", await _driver.OnMain(() => UserDefaultsManager.AccessToken));
        }

        [Fact]
        public async Task ForgotPasswordSendsTheResetRequest()
        {
            await _driver.StartFresh();
            var login = await _driver.WaitForPage<LoginPage>();
            await _driver.OnMain(() => Tap(_driver.Find<Label>(login, "ForgotPasswordLabel")));
            var page = await _driver.WaitForPage<ForgotPasswordPage>();
            await _driver.OnMain(() =>
            {
                _driver.Find<Entry>(page, "EmailEntry").Text = "employee@example.test";
                _driver.Find<Button>(page, "SendButton").SendClicked();
            });

            // The reset confirmation alert must appear before the app returns to the login page.
            var alert = await _driver.WaitForAlert(Constants.ALERTVIEW_EMAIL_RESET_MESSAGE);
            Assert.Equal(Constants.ALERTVIEW_EMAIL_RESET_TITLE, alert.Title);
            await _driver.WaitForPage<LoginPage>();
            // Takes the latest reset request, since the log also holds requests from earlier
            // tests.
            var request = _app.Requests().Last(r => r.Path == "/account/forgot-password-mobile");
            Assert.Equal("POST", request.Method);
            // The request body is JSON, and its Email property must carry the address that was
            // typed.
            Assert.Equal("employee@example.test", request.Body.GetProperty("Email").GetString());
        }

        [Fact]
        public async Task InvalidForgotPasswordEmailIsRefusedWithoutARequest()
        {
            await _driver.StartFresh();
            var login = await _driver.WaitForPage<LoginPage>();
            await _driver.OnMain(() => Tap(_driver.Find<Label>(login, "ForgotPasswordLabel")));
            var page = await _driver.WaitForPage<ForgotPasswordPage>();
            // Counted after the page opens, so requests made while opening it are not held against
            // the check.
            var before = _app.Requests().Length;
            await _driver.OnMain(() =>
            {
                _driver.Find<Entry>(page, "EmailEntry").Text = "not-an-email";
                _driver.Find<Button>(page, "SendButton").SendClicked();
            });

            await _driver.WaitForAlert(Constants.ALERTVIEW_INVALID_EMAIL);
            Assert.DoesNotContain(_app.Requests().Skip(before), r => r.Path == "/account/forgot-password-mobile" || r.Path == "/account/identity");
            // The user stays on the forgot password page after the refusal.
            Assert.IsType<ForgotPasswordPage>(await _driver.CurrentPage());
        }

        [Fact]
        public async Task NewerServerVersionOpensForceUpdatePage()
        {
            await _driver.StartFresh();
            // Serves a version higher than the app's for the Android version check, so sign-in
            // stops at the force update page.
            using (DataFile("GET/api/mobile/getmobileappversion@platform=Android.json", "\"9.1.0\""))
            {
                await _driver.SignIn("employee@example.test", "employee123");
                var page = await _driver.WaitForPage<ForceUpdatePage>();

                // The message label must name the version the server returned.
                Assert.Contains("Version 9.1.0 is now available", await _driver.OnMain(() => _driver.Find<Label>(page, "MessageLabel").Text));
            }
        }

        [Fact]
        public async Task SwitchCompanySignsInToTheOtherAccount()
        {
            // Reads the account list served for person 103 and serves it for person 101 below, so
            // the signed-in employee is offered that other account to switch to.
            var accounts = File.ReadAllText(Path.Combine(StubServer.DefaultDataDir, "mvc/v2/account/useraccount@personId=103.json"));
            using (DataFile("GET/mvc/v2/account/useraccount@personId=101.json", accounts))
            {
                await _driver.StartFresh();
                var menu = await _driver.SignInToMenu("employee@example.test", "employee123");
                // Queues the answer the alert stub gives to the next choice shown, which picks
                // this account from the switch company list.
                _driver.Phone.Alerts.Answers.Enqueue("Example Patrols (Employee)");
                await _driver.OpenMenu(menu, MenuItemEnum.SwitchCompany);

                // Both must hold together: the company id changed to 15 and the main page is
                // showing again after the switch.
                await WaitFor(() => UserDefaultsManager.CurrentUserCompanyId == 15 && _driver.Phone.CurrentPage is RootPageDetail);
            }

            // The switch goes through the bypass token endpoint.
            Assert.Contains(_app.Requests(), r => r.Path == "/mvc/account/getbypasstoken");
            // Person, employee and token must all be those of the other account afterwards.
            Assert.Equal(103, await _driver.OnMain(() => UserDefaultsManager.CurrentUserPersonId));
            Assert.Equal(203, await _driver.OnMain(() => UserDefaultsManager.CurrentUserEmployeeId));
            Assert.Equal("switch-token-303", await _driver.OnMain(() => UserDefaultsManager.AccessToken));
        }

        [Fact]
        public async Task SignOutReturnsToLoginPage()
        {
            await _driver.StartFresh();
            var menu = await _driver.SignInToMenu("employee@example.test", "employee123");
            await _driver.OpenMenu(menu, MenuItemEnum.MyProfile);
            var profile = await _driver.WaitForPage<MyProfilePage>();

            // Runs the profile's logout command directly on its view model, on the main thread.
            await _driver.OnMain(() => ((MyProfileViewModel)profile.BindingContext).LogOutCommand.Execute(null));

            await _driver.WaitForPage<LoginPage>();
            // Logout must delete the device session on the server.
            Assert.Contains(_app.Requests(), r => r.Method == "DELETE" && r.Path.StartsWith("/api/v1/devicesession"));
            // The stored access token must be null or empty afterwards.
            Assert.True(string.IsNullOrEmpty(await _driver.OnMain(() => UserDefaultsManager.AccessToken)));
        }

        [Fact]
        public async Task SignOutOfflineShowsTheMessageAndStaysOnTheProfile()
        {
            await _driver.StartFresh();
            var menu = await _driver.SignInToMenu("employee@example.test", "employee123");
            await _driver.OpenMenu(menu, MenuItemEnum.MyProfile);
            var profile = await _driver.WaitForPage<MyProfilePage>();
            var viewModel = (MyProfileViewModel)profile.BindingContext;
            // Waits for the profile to finish loading, so IsBusy is false before logout is tried.
            await WaitFor(() => !viewModel.IsBusy);

            // Makes the Essentials connectivity stub report no network, so logout finds no
            // connection.
            Xamarin.Essentials.Connectivity.NetworkAccess = Xamarin.Essentials.NetworkAccess.None;
            try
            {
                await _driver.OnMain(() => viewModel.LogOutCommand.Execute(null));
                await _driver.WaitForAlert(Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE);
            }
            finally
            {
                // Restored in finally so later tests always see a connection, even if this one
                // fails.
                Xamarin.Essentials.Connectivity.NetworkAccess = Xamarin.Essentials.NetworkAccess.Internet;
            }

            // Waits for the command to finish before checking the page, so the check does not run
            // while logout is still in progress.
            await WaitFor(() => !viewModel.IsBusy);
            Assert.IsType<MyProfilePage>(await _driver.CurrentPage());
        }

        [Fact]
        public async Task MenuListsTheItemsOfTheUsersRole()
        {
            // Each role signs in after its own fresh start, so its menu is built for that user
            // alone.
            await _driver.StartFresh();
            var employeeMenu = await _driver.SignInToMenu("employee@example.test", "employee123");
            var employeeItems = await MenuItems(employeeMenu);
            await _driver.StartFresh();
            var managerMenu = await _driver.SignInToMenu("manager@example.test", "manager123");
            var managerItems = await MenuItems(managerMenu);
            await _driver.StartFresh();
            var siteManagerItems = await MenuItems(await _driver.SignInToMenu("sitemanager@example.test", "sitemanager123"));

            // An employee's menu has no grid item, and its first five plain items come in this
            // order.
            Assert.DoesNotContain(employeeItems, i => i is RootPageGridMenuItem);
            Assert.Equal(
                new[] { MenuItemEnum.MyRoster, MenuItemEnum.OfferedShifts, MenuItemEnum.TeamSchedule, MenuItemEnum.SubmitAvailability, MenuItemEnum.StaffTimeSheet },
                employeeItems.OfType<RootPageMenuItem>().Take(5).Select(i => i.MenuItemEnum));
            Assert.Contains(employeeItems, i => i.MenuItemEnum == MenuItemEnum.MyProfile);
            // A manager's menu starts with a grid item holding these five entries in order, and
            // the plain items such as My Roster still follow.
            var grid = Assert.IsType<RootPageGridMenuItem>(managerItems.First());
            Assert.Equal(
                new[] { MenuItemEnum.Schedule, MenuItemEnum.ApproveTimeSheet, MenuItemEnum.LiveOps, MenuItemEnum.IncidentRegister, MenuItemEnum.DigitalOccurenceLog },
                grid.Items.Select(i => i.MenuItemEnum));
            Assert.Contains(managerItems, i => i.MenuItemEnum == MenuItemEnum.MyRoster);
            // The other management roles get the grid too.
            Assert.Equal(grid.Items.Select(i => i.MenuItemEnum), Assert.IsType<RootPageGridMenuItem>(siteManagerItems.First()).Items.Select(i => i.MenuItemEnum));
        }

        /// <summary>
        /// Serves the unseen offered shift count, the renewal list and the document counts, then
        /// waits for each badge to show its served value.
        /// </summary>
        [Fact]
        public async Task MenuShowsBadgeCountsFromTheServer()
        {
            // The start-up prompts load the renewal list and the document lists too, and each
            // writes its own count back: their data agrees with the counts served here.
            var renewals = File.ReadAllText(Path.Combine(StubServer.DefaultDataDir, "api/v1/selfservice/compliancelist.json"))
                .Replace("\"requiredComplianceCount\": 0", "\"requiredComplianceCount\": 2");
            // The unseen offered shifts endpoint returns the bare number 3, which becomes the
            // offered shifts badge.
            using (DataFile("POST/api/v1/schedule/employee/unseen/offeredshifts.json", "3"))
            using (DataFile("GET/api/v1/selfservice/compliancelist.json", renewals))
            using (DataFile("GET/api/v1/mobile/getinitialrequest.json", "{\"RequiredComplianceCount\":2,\"PolicyDocumentCount\":{\"CompanyDocumentCount\":2,\"SiteDocumentCount\":1,\"CustomerDocumentCount\":0,\"ConfirmedShiftRequiredCount\":0}}"))
            using (DataFile("GET/api/v1/policydocument/policydocumentunacknowledgecount.json", "{\"CompanyDocumentCount\":2,\"SiteDocumentCount\":1,\"CustomerDocumentCount\":0,\"ConfirmedShiftRequiredCount\":0}"))
            {
                await _driver.StartFresh();
                var menu = await _driver.SignInToMenu("employee@example.test", "employee123");

                // The document badge adds the document counts: 2 company plus 1 site plus 0
                // customer gives 3; the second lambda reports the actual badges if the wait times
                // out.
                await WaitFor(() => Badge(menu, MenuItemEnum.OfferedShifts) == 3 && Badge(menu, MenuItemEnum.MyProfile) == 2 && Badge(menu, MenuItemEnum.DocumentLibrary) == 3,
                    () => $"offered {Badge(menu, MenuItemEnum.OfferedShifts)}, profile {Badge(menu, MenuItemEnum.MyProfile)}, documents {Badge(menu, MenuItemEnum.DocumentLibrary)}");
            }
        }

        [Fact]
        public async Task InitialRequestsArePromptedOneAfterAnother()
        {
            // Serves 2 compliance renewals and 1 plus 2 documents, so both start-up prompts have
            // something to show.
            using (DataFile("GET/api/v1/mobile/getinitialrequest.json", "{\"RequiredComplianceCount\":2,\"PolicyDocumentCount\":{\"CompanyDocumentCount\":1,\"SiteDocumentCount\":2,\"CustomerDocumentCount\":0,\"ConfirmedShiftRequiredCount\":0}}"))
            {
                await _driver.StartFresh();
                await _driver.SignInToMenu("employee@example.test", "employee123");

                // The compliance prompt uses the format message filled with the count 2, a
                // greeting title and the renewal access button.
                var compliance = await _driver.WaitForAlert(string.Format(Constants.COMPLIANCE_RENEWAL_REQUEST_MESSAGE, 2));
                Assert.Equal("Hi Emma Employee", compliance.Title);
                Assert.Equal(Constants.COMPLIANCE_RENEWAL_ACCESS, compliance.Accept);
                // Closing the first prompt offers the next one.
                await _driver.WaitForAlert("You have 3 document/s to review/sign");
            }

            // Accepting the compliance prompt opens the renewal list.
            using (DataFile("GET/api/v1/mobile/getinitialrequest.json", "{\"RequiredComplianceCount\":1,\"PolicyDocumentCount\":{}}"))
            {
                await _driver.StartFresh();
                // The queued answer accepts the first alert shown, which is the compliance prompt,
                // so the app opens the renewal list.
                _driver.Phone.Alerts.Answers.Enqueue("accept");
                await _driver.SignInToMenu("employee@example.test", "employee123");

                await _driver.WaitForPage<ComplianceRenewalListPage>();
            }
        }

        #region Helpers
        /// <summary>
        /// Waits for the permission priming page and presses its Continue button.
        /// </summary>
        async Task PassPermissionPriming()
        {
            var priming = await _driver.WaitForPage<PermissionPrimingPage>();
            await _driver.OnMain(() => _driver.Find<Button>(priming, "ContinueButton").SendClicked());
        }

        /// <summary>
        /// Copies the view model's menu items into a list on the main thread, so the test reads a
        /// stable snapshot.
        /// </summary>
        Task<List<Views.Common.Menu.MenuItem>> MenuItems(RootPageMaster menu)
        {
            return _driver.OnMain(() => ((RootPageViewModel)menu.BindingContext).RootPageMenuItems.ToList());
        }

        /// <summary>
        /// Reads the badge count of one plain menu item; First throws if the menu has no such item,
        /// so callers use it only for items they expect.
        /// </summary>
        static int Badge(RootPageMaster menu, MenuItemEnum item)
        {
            var entries = ((RootPageViewModel)menu.BindingContext).RootPageMenuItems;
            return entries.OfType<RootPageMenuItem>().First(m => m.MenuItemEnum == item).BadgeCount;
        }

        /// <summary>
        /// Polls the condition on the main thread every 50 ms for up to 20 seconds and returns as
        /// soon as it is true.
        /// </summary>
        async Task WaitFor(Func<bool> condition, Func<string> state = null)
        {
            var until = DateTime.Now.AddSeconds(20);
            while (DateTime.Now < until)
            {
                if (await _driver.OnMain(condition))
                {
                    return;
                }
                await Task.Delay(50);
            }
            // On timeout it fails with the optional state text, the page shown and every alert
            // seen, to show where the flow stopped.
            Assert.Fail($"not reached: {(state == null ? "" : await _driver.OnMain(state))}; showing {(await _driver.CurrentPage())?.GetType().Name}; alerts: {string.Join(" | ", _driver.Phone.Alerts.Shown.Select(a => a.ToString()))}");
        }
        #endregion
    }
}
