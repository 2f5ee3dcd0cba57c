/*
 * UI tests for live operations, welfare checks, sign-on sheets, onboarding and support chat, each
 * run against the app and its stub server. Each test signs in through SignIn, which sets the
 * first-install flag again before starting fresh. The test then drives pages through the driver
 * and its own Tap and Tool helpers. Until polls a condition on the main thread every 50 ms and
 * fails the test after its timeout. Stub answers taken with `using var` last until the test method
 * ends, while a using block limits them to that block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.LiveOperations;
using GalbeRio.Common;
using GalbeRio.CustomViews;
using GalbeRio.Stubs.Phone;
using GalbeRio.ViewModels;
using GalbeRio.Views.Common.SignOnSheet;
using GalbeRio.ViewModels.LiveOperations;
using GalbeRio.Views;
using GalbeRio.Views.Common.EmployeeOnboard;
using GalbeRio.Views.Common.FreshChat;
using GalbeRio.Views.Common.Menu;
using GalbeRio.Views.Common.MyProfile.View;
using GalbeRio.Views.Common.MyProfile.ViewModel;
using GalbeRio.Views.Common.WelfareCheck;
using Xamarin.Forms;
using Xunit;

namespace GalbeRio.Tests
{
    [Collection("app")]
    public class OperationsTests
    {
        readonly AppFixture _app;
        readonly AppDriver _driver;

        public OperationsTests(AppFixture app)
        {
            _app = app;
            _driver = new AppDriver(app);
        }

        [Fact]
        public async Task LiveOperationsListsStaffOfAllSitesThenOfThePickedSite()
        {
            var menu = await SignIn("manager@example.test", "manager123");
            await _driver.OpenMenu(menu, MenuItemEnum.LiveOps);
            var page = await _driver.WaitForPage<LiveOperationsPage>();
            var vm = (LiveOperationsViewModel)page.BindingContext;
            // Polls until the three staff rows are loaded and no request is in progress.
            await Until(() => vm.LiveOperations.Count == 3 && !vm.IsBusy);
            var rows = await _driver.OnMain(() => ((List<MobileGPSTrackingInfo>)_driver.Find<ListView>(page, "listLiveOps").ItemsSource).ToList());
            Assert.Equal(new[] { "Morgan Lee ", "Erin Walsh ", "Sam Patel (SHS)" }, rows.Select(r => r.FullName));
            // Status texts include the embedded line breaks exactly as the rows show them.
            Assert.Equal(new[] { "CLOCKED \n OUT", "CLOCKED IN \n ON SITE", "CHECKING \n WELFARE" }, rows.Select(r => r.StatusText));
            Assert.Equal("All Sites", vm.SelectedPositionName);

            await _driver.OnMain(() => Tap(page, "SiteTap"));
            var sites = await _driver.WaitForPage<SelectionListViewPage>();
            // Picks a row in the site list; the expected result is the site named Front Desk.
            await _driver.OnMain(() => sites.MyListView.NotifyRowTapped(0, 1, null));
            await _driver.WaitForPage<LiveOperationsPage>();
            await Until(() => vm.SelectedPositionName == "Front Desk" && !vm.IsBusy);

            // Reads the PositionIds of every live-tracking request in order. The one before last
            // is the all-sites load asking for 301 and 311, and the last is the reload for Front
            // Desk with only 301.
            var asked = _app.Requests().Where(r => r.Path == "/api/guardhouse/getMobileGPSTrackingsv5").Select(r => r.Body.GetProperty("PositionIds").EnumerateArray().Select(i => i.GetInt32()).ToArray()).ToList();
            Assert.Equal(new[] { 301, 311 }, asked[asked.Count - 2]);
            Assert.Equal(new[] { 301 }, asked.Last());
        }

        [Fact]
        public async Task WelfareCheckPushShowsTheCheckAndImOkSendsTheAnswer()
        {
            // A sign-out and a second sign-in on the same app leave one menu answering pushes.
            var menu = await SignIn("employee@example.test", "employee123");
            await _driver.OpenMenu(menu, MenuItemEnum.MyProfile);
            var profile = await _driver.WaitForPage<MyProfilePage>();
            await _driver.OnMain(() => ((MyProfileViewModel)profile.BindingContext).LogOutCommand.Execute(null));
            await _driver.SignIn("employee@example.test", "employee123");
            await _driver.WaitForPage<RootPageDetail>();
            // The menu leaves the screen and comes back, as when its drawer view is detached and
            // attached again; it still answers each push once.
            await _driver.OnMain(() => { RootPageMaster.Instance.SendDisappearing(); RootPageMaster.Instance.SendAppearing(); });

            // The welfare-check push arrives while the menu is shown.
            var asked = _app.Requests().Count(r => r.Path == "/api/v1/mobile/welfarecheck/checkRequestv2");
            // Sends the DashboardLoad message with false on the main thread; the menu answers it
            // by asking the server for a welfare check.
            await _driver.OnMain(() => MessagingCenter.Send<object, bool>(this, Constants.MessagingCenterKey.DashboardLoad.ToString(), false));
            var page = await _driver.WaitForPage<WelfareCheckPage>();
            // Leaves time for a duplicate check request to arrive before the count is compared.
            await Task.Delay(300);
            Assert.Equal(asked + 1, _app.Requests().Count(r => r.Path == "/api/v1/mobile/welfarecheck/checkRequestv2"));
            var content = (StackLayout)page.Content;
            Assert.Equal("Welfare Check", page.Title);
            Assert.Equal("Harbour Tower, Front Desk: please confirm you are OK.", content.Children.OfType<Label>().Single().Text);

            // The button is found by its AutomationId among the page's direct children.
            await _driver.OnMain(() => content.Children.OfType<Button>().Single(b => b.AutomationId == "ImOkButton").SendClicked());
            await _driver.WaitForPage<RootPageDetail>();
            // After answering, no modal page remains on the app's main page.
            Assert.Empty(await _driver.OnMain(() => _driver.Phone.App.MainPage.Navigation.ModalStack));
            // The dropped menu opens no page of its own either.
            Assert.Empty(await _driver.OnMain(() => menu.Navigation.ModalStack));
            var answer = _app.Requests().Last(r => r.Path == "/api/v1/mobile/welfarecheck/submit").Body;
            Assert.Equal(902, answer.GetProperty("WelfareCheckNotificationId").GetInt32());
            Assert.Equal(7302, answer.GetProperty("TimesheetEntryId").GetInt32());
            Assert.Equal(201, answer.GetProperty("EmployeeId").GetInt32());
            Assert.Equal(Constants.WELFARE_CHECK_IM_OK, answer.GetProperty("ReplyContent").GetString());
        }

        [Fact]
        public async Task SignOnSheetListsTheSitesWeekAndSavesItsPdf()
        {
            // For the rest of this test the clock-in check reports employee 201 clocked in at
            // position 301, location 71. The sheet's requests below depend on these values.
            using var clockIn = await AppDriver.ServerAnswers(IsClockedIn, "{\"Result\": {\"EmployeeID\": 201, \"PositionID\": 301, \"LocationID\": 71, \"PositionName\": \"Front Desk\", \"IsClockedIn\": true}}");
            var menu = await SignIn("employee@example.test", "employee123");
            await _driver.OpenMenu(menu, MenuItemEnum.VenueSignOnSheets);
            var page = await _driver.WaitForPage<SignOnSheetPage>();
            var vm = (SignOnSheetViewModel)page.BindingContext;
            await Until(() => vm.SignOnSheetEntries.Count == 2 && !vm.IsBusy);
            Assert.Equal("Front Desk", vm.SiteName);
            var rows = (List<TimeClockEntryReportExport>)_driver.Find<ListView>(page, "EntryList").ItemsSource;
            Assert.Equal(new[] { "Morgan Lee ", "Erin Walsh " }, rows.Select(r => r.FullNameWithSubcontractorAbbreviation));
            // The week's report is asked for by the clocked-in position.
            Assert.Contains(Log(), r => r.Path == "/api/v1/timesheet/report/timeclockreport" && r.Query.Contains("positionID=301"));

            // Last week's sheet, through the week picker.
            var week = vm.SelectedStartDate.AddDays(-7);
            // During this block the report returns one row, so the wait below can see the previous
            // week has loaded.
            using (AppDriver.DataFile("GET/api/v1/timesheet/report/timeclockreport.json", "[{\"PositionId\": 301, \"StaffName\": \"Kim Nash\", \"TimeIn\": \"2026-12-07T06:00:00\"}]"))
            {
                await _driver.TapWeek(page, "Previous");
                await Until(() => vm.SignOnSheetEntries.Count == 1 && !vm.IsBusy);
            }
            // The end date is six days after the start, at 23:59:59. For example, a start of
            // 2026-12-07T00:00:00 gives endDate=2026-12-13T23:59:59.
            Assert.Contains($"startDate={week:yyyy-MM-ddTHH:mm:ss}&endDate={week.AddDays(6):yyyy-MM-dd}T23:59:59", Log().Last(r => r.Path == "/api/v1/timesheet/report/timeclockreport").Query);
            Assert.Equal("Kim Nash ", ((List<TimeClockEntryReportExport>)_driver.Find<ListView>(page, "EntryList").ItemsSource).Single().FullNameWithSubcontractorAbbreviation);

            await Tool(page, "PDF");
            var pdf = await _driver.WaitForPage<SignOnSheetGeneratePDFPage>();
            await _driver.OnMain(() => _driver.Find<Button>(pdf, "GeneratePdfButton").SendClicked());
            // The saved file is named by the report's start and end dates, each as yyyyMMdd.
            await Until(() => PhonePdfSaveAndOpen.Opened.Any(f => f.EndsWith($"SignOnSheet_{vm.ReportSelectedStartDate:yyyyMMdd}_{vm.ReportSelectedEndDate:yyyyMMdd}.pdf")));
            Assert.StartsWith("%PDF", File.ReadAllText(PhonePdfSaveAndOpen.Opened.Last()));
            // The download request carries the clock-in's location 71 and position 301.
            var asked = _app.Requests().Last(r => r.Path == "/mvc/download/TimeClockReport").Body;
            Assert.Equal(71, asked.GetProperty("LocationID").GetInt32());
            Assert.Equal(301, asked.GetProperty("PositionIDs")[0].GetInt32());
        }

        [Fact]
        public async Task SignOnSheetPdfNeedsAClockIn()
        {
            // For this test the clock-in check reports employee 202 as not clocked in.
            using var clockIn = await AppDriver.ServerAnswers(IsClockedIn, "{\"Result\": {\"EmployeeID\": 202, \"IsClockedIn\": false}}");
            var before = _app.Requests().Length;
            var menu = await SignIn("manager@example.test", "manager123");
            await _driver.OpenMenu(menu, MenuItemEnum.VenueSignOnSheets);
            var page = await _driver.WaitForPage<SignOnSheetPage>();
            var vm = (SignOnSheetViewModel)page.BindingContext;
            // Waits for the clock-in answer itself, not just an idle view model, before checking
            // that no entries were loaded.
            await Until(() => vm.EmployeeClockIn != null && !vm.IsBusy);
            Assert.Empty(vm.SignOnSheetEntries);

            await Tool(page, "PDF");
            // The PDF tool refuses with this alert, and the page stays the sign-on sheet.
            await _driver.WaitForAlert("You have to be Clocked in to enable this feature.");
            Assert.IsType<SignOnSheetPage>(await _driver.CurrentPage());
            // Neither the report nor the download endpoint is called while not clocked in.
            Assert.DoesNotContain(_app.Requests().Skip(before), r => r.Path == "/mvc/download/TimeClockReport" || r.Path == "/api/v1/timesheet/report/timeclockreport");
        }

        [Fact]
        public async Task OnboardingRequestOpensTheWorkflowAndTheMenuKeepsAnEntryForIt()
        {
            // Zero required compliance items and zero policy documents, so the onboarding request
            // is the only prompt at sign-in.
            using var initial = await AppDriver.ServerAnswers("/api/v1/mobile/getinitialrequest", "{\"RequiredComplianceCount\": 0, \"PolicyDocumentCount\": {\"TotalCount\": 0}}");
            using var onboard = await AppDriver.ServerAnswers("/onboard/check", "{\"data\": {\"IsOnBoardingRequired\": true}, \"errors\": []}");
            await _driver.OnMain(() => Helpers.UserDefaultsManager.IsFirstInstall = true);
            await _driver.StartFresh();
            // Queued before sign-in so the onboarding prompt that follows it is accepted.
            _driver.Phone.Alerts.Answers.Enqueue("accept");
            var menu = await _driver.SignInToMenu("employee@example.test", "employee123");

            await _driver.WaitForAlert("You have new Onboarding request.");
            var page = await _driver.WaitForPage<OnBoardingPage>();
            var url = await _driver.OnMain(() => ((UrlWebViewSource)_driver.Find<WebView>(page, "OnBoardView").Source).Url);
            // Only the URL's fixed part is checked; the fileViewingKey value after it is not
            // compared.
            Assert.StartsWith(GalbeRio.Stubs.Server.StubServer.DefaultUrl + "/mvc/workflow?employeeId=201&companyId=12&fileViewingKey=", url);
            // Cancel closes the onboarding page and returns to the menu's detail page.
            await Tool(page, Constants.ACTIONSHEETVIEW_CANCEL);
            await _driver.WaitForPage<RootPageDetail>();

            var entries = await _driver.OnMain(() => ((RootPageViewModel)menu.BindingContext).RootPageMenuItems.OfType<RootPageMenuItem>().Select(m => m.MenuItemEnum).ToList());
            // The menu keeps an OnBoarding entry placed directly before My Profile.
            Assert.Equal(entries.IndexOf(MenuItemEnum.MyProfile) - 1, entries.IndexOf(MenuItemEnum.OnBoarding));
            await _driver.OpenMenu(menu, MenuItemEnum.OnBoarding);
            var fromMenu = await _driver.WaitForPage<OnBoardingPage>();
            await Until(() => ((OnBoardingViewModel)fromMenu.BindingContext).HasOnBoardingRequest);
            Assert.Contains(_app.Requests(), r => r.Path == "/onboard/check");
        }

        [Fact]
        public async Task SupportChatSendsAMessageAndShowsTheAgentsReply()
        {
            var menu = await SignIn("employee@example.test", "employee123");
            await _driver.OpenMenu(menu, MenuItemEnum.FreshChat);
            var page = await _driver.WaitForPage<FreshChatPage>();
            var vm = (FreshChatViewModel)page.BindingContext;
            // Waits for the chat manager to get its channel from the stub, which the send below
            // uses.
            await Until(() => FreshChatManager.GetInstance().ChannelID != null && !vm.IsBusy);
            Assert.Equal("ch-support", FreshChatManager.GetInstance().ChannelID);
            await _driver.OnMain(() =>
            {
                _driver.Find<Editor>(page, "ChatTextInput").Text = "My roster app shows the wrong site for Monday";
                _driver.Find<Button>(page, "SendButton").SendClicked();
            });
            // Two messages are expected: the sent one, with ID msg-1, first and the agent's reply
            // second.
            await Until(() => vm.Messages.Count == 2 && vm.Messages[0].ID == "msg-1");
            Assert.Equal("Thanks, we have moved your Monday shift to Harbour Tower.", vm.Messages[1].MessagePart[0].Text.Detail);
            Assert.Equal("agent", vm.Messages[1].ActorType);
            // The input is cleared after sending.
            Assert.Equal("", _driver.Find<Editor>(page, "ChatTextInput").Text);

            var sent = _app.Requests().Last(r => r.Path == "/freshchat/conversations").Body;
            Assert.Equal("ch-support", sent.GetProperty("channel_id").GetString());
            Assert.Equal("My roster app shows the wrong site for Monday", sent.GetProperty("messages")[0].GetProperty("message_parts")[0].GetProperty("text").GetProperty("content").GetString());
        }

        /// <summary>
        /// Path of the clock-in check whose answer the sign-on sheet tests replace.
        /// </summary>
        const string IsClockedIn = "/api/v1/compliance/isclockedin";

        /// <summary>The server's log.</summary>
        (string Method, string Path, string Query, JsonElement Body)[] Log() => _app.Requests();

        /// <summary>
        /// A toolbar item with a Command has that command run with its parameter. Otherwise
        /// Activate raises the item as a tap would.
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

        /// <summary>Taps the view that holds a named tap recognizer.</summary>
        void Tap(Page page, string name)
        {
            // The tap is sent with the recognizer's parent view as the tapped view.
            var tap = _driver.Find<TapGestureRecognizer>(page, name);
            tap.SendTapped((View)tap.Parent);
        }

        async Task Until(Func<bool> condition, int seconds = 10)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            // The condition is evaluated on the main thread because it reads view and view-model
            // state.
            while (!await _driver.OnMain(condition))
            {
                // The deadline is checked only after a failed poll, so a condition already true
                // returns at once. Past the deadline, the assertion ends the test as timed out.
                Assert.True(DateTime.Now < until, "timed out");
                await Task.Delay(50);
            }
        }
    }
}
