/*
 * Drives the running app through its patrol and runsheet screens, checking both what the view
 * models show and which requests reach the server. Each test starts the app fresh with a fixed
 * location, signs in and opens the patrol landing page. It also records in _since how many
 * requests the shared AppFixture already holds, so Recent, WaitForRequest and LastBody see only
 * that test's traffic. Taps, text entry and view-model reads go through _driver.OnMain, and every
 * wait is a WaitUntil poll. Prompts are answered by queueing the reply in Phone.Alerts.Answers
 * before the action that raises them, and NFC tags and QR frames are fed in through Tag and
 * ShowQr.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using GalbeRio.Common.Models.Runsheet;
using GalbeRio.CustomViews.QRScan;
using GalbeRio.ViewModels.PatrolSites;
using GalbeRio.ViewModels.QrScan;
using GalbeRio.ViewModels.Runsheets;
using GalbeRio.Views.Common.Menu;
using GalbeRio.Views.Common.NFCScan;
using GalbeRio.Views.Employee.PatrolSites;
using GalbeRio.Views.Employee.Runsheets;
using GalbeRio.Views.GenericView.TabbedViewBase;
using Plugin.NFC;
using Xamarin.Forms;
using Xunit;
using ZXing.Net.Mobile.Forms;
using PatrolSite = GalbeRio.Client.Models.PatrolSites.PatrolSite;

namespace GalbeRio.Tests
{
    /// <summary>
    /// xUnit runs the test classes of one collection one after another, so two tests never drive
    /// the shared app or add to its request log at the same time.
    /// </summary>
    [Collection("app")]
    public class PatrolTests
    {
        readonly AppFixture _app;
        readonly AppDriver _driver;
        /// <summary>
        /// Length of the fixture's request log at sign-in time; Recent skips that many entries, so
        /// requests from earlier tests never satisfy this test's waits or assertions.
        /// </summary>
        int _since;

        public PatrolTests(AppFixture app)
        {
            _app = app;
            // xUnit builds a new instance per test, so each test gets its own driver over the one
            // shared fixture.
            _driver = new AppDriver(app);
        }

        [Fact]
        public async Task PatrolSiteListOpensASiteAndItsContacts()
        {
            var landing = await OpenPatrols("employee@example.test", "employee123");
            var list = await ShowPatrolSitesTab(landing);

            // The names are read inside OnMain, and the order matters: row 0, tapped below, is the
            // first name in this array.
            var names = await _driver.OnMain(() => ((PatrolSiteListViewModel)list.BindingContext).PatrolSites.Select(s => s.Name).ToArray());
            Assert.Equal(new[] { "Northgate Depot", "Eastside Warehouse" }, names);

            await _driver.OnMain(() => list.FindByName<ListView>("PatrolSiteListView").NotifyRowTapped(0, null));
            var site = await _driver.WaitForPage<PatrolFeaturePage>();
            // The instruction loads after the page appears, so the text is read only once it is
            // non-null; reading it straight away could dereference null.
            await WaitUntil(() => ((PatrolFeatureViewModel)site.BindingContext).PatrolSiteInstruction != null);
            Assert.Equal("Check the rear gate and the fuel store.", await _driver.OnMain(() => ((PatrolFeatureViewModel)site.BindingContext).PatrolSiteInstruction.Text));

            await _driver.OnMain(() => _driver.Find<Button>(site, "ContactsButton").SendClicked());
            var contacts = await _driver.WaitForPage<PatrolSiteContactPage>();
            var viewModel = (PatrolSiteContactsViewModel)contacts.BindingContext;
            await WaitUntil(() => viewModel.GroupedPatrolSiteContacts.Any());
            var shown = await _driver.OnMain(() => viewModel.GroupedPatrolSiteContacts.SelectMany(g => g).Select(c => c.FullName).ToArray());
            Assert.Equal(new[] { "Alan Alarm", "Carla Callout" }, shown);

            // Last of the flattened groups is the second contact, whose number the tel: link below
            // must carry.
            var carla = viewModel.GroupedPatrolSiteContacts.SelectMany(g => g).Last();
            // The reply is queued before the command runs so the choice prompt it raises finds
            // "Call" waiting.
            _driver.Phone.Alerts.Answers.Enqueue("Call");
            await _driver.OnMain(() => viewModel.ContactTappedCommand.Execute(carla));
            // The call counts as placed when Launcher.Opened holds the tel: URI for the chosen
            // contact's number.
            await WaitUntil(() => Xamarin.Essentials.Launcher.Opened.Any(u => u.ToString() == "tel:0411000002"));

            // The URLs carry company 12, site 801 and employee 201, the same ids the later save
            // requests use.
            var paths = Recent().Select(r => r.Path).ToArray();
            Assert.Contains("/patrolsite/getpaged", paths);
            Assert.Contains("/patrolsite/getbyid/12/801/201", paths);
            Assert.Contains("/patrolsitecontact/getbyid/12/801/201/true", paths);
        }

        [Fact]
        public async Task IncidentCallOutStartsAPatrolWithTheCallOutDetails()
        {
            var landing = await OpenPatrols("employee@example.test", "employee123");
            var list = await ShowPatrolSitesTab(landing);
            await _driver.OnMain(() => list.FindByName<ListView>("PatrolSiteListView").NotifyRowTapped(0, null));
            var site = await _driver.WaitForPage<PatrolFeaturePage>();
            await WaitUntil(() => ((PatrolFeatureViewModel)site.BindingContext).PatrolSiteInstruction != null);

            await _driver.OnMain(() => _driver.Find<Button>(site, "IncidentCallOutButton").SendClicked());
            var callOut = await _driver.WaitForPage<IncidentCallOutPage>();
            // All three steps run in one OnMain call, so the entry and editor hold their text
            // before Proceed is clicked.
            await _driver.OnMain(() =>
            {
                _driver.Find<Entry>(callOut, "WorkOrderNumberEntry").Text = "WO-8120";
                _driver.Find<Editor>(callOut, "NoteEditor").Text = "Alarm zone 2";
                _driver.Find<Button>(callOut, "ProceedButton").SendClicked();
            });

            // Returns the body of the last recorded save request, which here is the only one.
            var start = await WaitForRequest("POST", "/patrolactivity/save");
            Assert.Equal("in", start.GetProperty("Activity").GetString());
            Assert.Equal(801, start.GetProperty("PatrolSiteId").GetInt32());
            Assert.True(start.GetProperty("IsWithinRange").GetBoolean());
            Assert.Equal("WO-8120", start.GetProperty("IncidentCallout").GetProperty("WorkOrderNumber").GetString());
            // The docket number was not typed on the call-out page, so the app has to supply it
            // from data it already holds.
            Assert.Equal(118, start.GetProperty("IncidentCallout").GetProperty("DocketNumber").GetInt32());
            // The request alone does not prove the screen changed, so the test also waits for the
            // view model to report the patrol as started.
            await WaitUntil(() => ((PatrolFeatureViewModel)site.BindingContext).IsPatrolStarted);
        }

        [Fact]
        public async Task EndingACallOutPatrolSendsTheCheckedDetails()
        {
            // The manager is on a call-out patrol at Eastside Warehouse: the list opens it.
            var landing = await OpenPatrols("manager@example.test", "manager123");
            await ShowPatrolSitesTab(landing);
            var site = await _driver.WaitForPage<PatrolFeaturePage>();
            var viewModel = (PatrolFeatureViewModel)site.BindingContext;
            // Both flags are awaited so the End button is pressed only after loading has finished
            // as well as after the patrol shows as started.
            await WaitUntil(() => viewModel.IsPatrolStarted && !viewModel.IsBusy);

            await _driver.OnMain(() => _driver.Find<Button>(site, "EndPatrolButton").SendClicked());
            var endPage = await _driver.WaitForPage<IncidentCallOutEndShiftPage>();
            // The work order field starts filled from the running call-out, and the test then
            // edits it.
            Assert.Equal("WO-7710", await _driver.OnMain(() => _driver.Find<Entry>(endPage, "WorkOrderNumberEntry").Text));
            await _driver.OnMain(() =>
            {
                _driver.Find<Entry>(endPage, "WorkOrderNumberEntry").Text = "WO-7710-B";
                _driver.Find<Button>(endPage, "ProceedButton").SendClicked();
            });

            var end = await WaitForRequest("POST", "/patrolactivity/save");
            Assert.Equal("out", end.GetProperty("Activity").GetString());
            Assert.Equal(802, end.GetProperty("PatrolSiteId").GetInt32());
            // The call-out id was never entered, so it shows the save reuses the open call-out
            // rather than making a new one.
            Assert.Equal(3301, end.GetProperty("IncidentCallout").GetProperty("IncidentCalloutId").GetInt32());
            Assert.Equal("WO-7710-B", end.GetProperty("IncidentCallout").GetProperty("WorkOrderNumber").GetString());
            Assert.Equal(new DateTime(2024, 5, 2, 21, 15, 0), end.GetProperty("IncidentCallout").GetProperty("IncidentAdvisedDateTime").GetDateTime());
            // Only after the save does the page return to the not-started state.
            await WaitUntil(() => viewModel.IsPatrolNotStarted);
        }

        [Fact]
        public async Task CheckpointsAreScannedByNfcAndByQr()
        {
            var site = await StartPatrolAtNorthgate();

            // The reply picks the scan method from the prompt that the Scan Checkpoint button
            // raises.
            _driver.Phone.Alerts.Answers.Enqueue("Scan NFC");
            await _driver.OnMain(() => _driver.Find<Button>(site, "ScanCheckpointButton").SendClicked());
            await _driver.WaitForPage<NFCScanPage>();
            // The tag carries a serial and one text record built by Tag.
            await _driver.OnMain(() => ((NfcReader)CrossNFC.Current).SimulateTag(Tag("04:A2:19:7C", "gh-patrol-1101")));
            var nfc = await WaitForRequest("POST", "/patrolactivity/save/nfc");
            Assert.Equal(1101, nfc.GetProperty("PatrolSiteLocationCheckpointId").GetInt32());
            Assert.Equal(1201, nfc.GetProperty("NfcDetailId").GetInt32());
            Assert.True(nfc.GetProperty("IsWithinRange").GetBoolean());
            // LastBody does not wait; it throws if no matching scan request was recorded yet.
            Assert.Equal("04:A2:19:7C", LastBody("POST", "/patrolsitelocationcheckpoint/nfc/scan").GetProperty("SerialNumber").GetString());
            // After a scan the app returns to the site page, which the next step needs before it
            // presses the button again.
            await _driver.WaitForPage<PatrolFeaturePage>();

            _driver.Phone.Alerts.Answers.Enqueue("Scan QR");
            await _driver.OnMain(() => _driver.Find<Button>(site, "ScanCheckpointButton").SendClicked());
            var qrPage = await _driver.WaitForPage<QRScanPage>();
            // The QR content is Base64 of a small JSON object naming checkpoint 1102.
            var code = Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"PatrolSiteLocationCheckpointId\":1102}"));
            await ShowQr(qrPage, code);
            var qrViewModel = (BaseQrScanViewModel)qrPage.BindingContext;
            // A valid code opens a comment pop-up, and the save is sent only when its command
            // runs.
            await WaitUntil(() => qrViewModel.IsCommentPopUpVisible);
            await _driver.OnMain(() =>
            {
                qrViewModel.Notes = "Fuel store locked";
                qrViewModel.SaveCheckpointCommand.Execute(null);
            });
            var qr = await WaitForRequest("POST", "/patrolactivity/save/qr");
            Assert.Equal(1102, qr.GetProperty("PatrolSiteLocationCheckpointId").GetInt32());
            Assert.Equal("Fuel store locked", qr.GetProperty("Comments").GetString());
            // The scan request carries the Base64 text exactly as scanned, not the JSON inside it.
            Assert.Equal(code, LastBody("POST", "/patrolsitelocationcheckpoint/qrcode/scan").GetProperty("ScannedValue").GetString());
        }

        [Fact]
        public async Task AnEmptyNfcTagOrAnUnknownQrCodeIsRefusedAndNothingIsLogged()
        {
            var site = await StartPatrolAtNorthgate();

            _driver.Phone.Alerts.Answers.Enqueue("Scan NFC");
            await _driver.OnMain(() => _driver.Find<Button>(site, "ScanCheckpointButton").SendClicked());
            await _driver.WaitForPage<NFCScanPage>();
            // A tag with a serial and no records; the alert that follows must name that serial.
            await _driver.OnMain(() => ((NfcReader)CrossNFC.Current).SimulateTag(new NfcTag { SerialNumber = "04:FF:00:01" }));
            await _driver.WaitForAlert("04:FF:00:01");
            await _driver.WaitForPage<PatrolFeaturePage>();

            _driver.Phone.Alerts.Answers.Enqueue("Scan QR");
            await _driver.OnMain(() => _driver.Find<Button>(site, "ScanCheckpointButton").SendClicked());
            var qrPage = await _driver.WaitForPage<QRScanPage>();
            // Counting alerts first lets the next waits detect each new alert, since older ones
            // stay in Shown.
            var before = _driver.Phone.Alerts.Shown.Count;
            // Checkpoint id 0 is treated as no location. The plain URL that follows is not Base64
            // JSON at all, and each of the two is expected to add exactly one alert.
            await ShowQr(qrPage, Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"PatrolSiteLocationCheckpointId\":0}")));
            await WaitUntil(() => _driver.Phone.Alerts.Shown.Count > before);
            await ShowQr(qrPage, "https://example.test/menu");
            await WaitUntil(() => _driver.Phone.Alerts.Shown.Count > before + 1);
            Assert.All(_driver.Phone.Alerts.Shown.Skip(before), a => Assert.Contains(GalbeRio.Common.Constants.ALERTVIEW_PATROL_SITE_QRCODE_RESULT_SITELOCATION_NULL_MESSAGE, a.Message));

            // Method and path are joined so a GET to the same path would not match these POST
            // checks.
            var paths = Recent().Select(r => r.Method + " " + r.Path).ToArray();
            Assert.DoesNotContain("POST /patrolsitelocationcheckpoint/nfc/scan", paths);
            Assert.DoesNotContain("POST /patrolactivity/save/nfc", paths);
            Assert.DoesNotContain("POST /patrolsitelocationcheckpoint/qrcode/scan", paths);
            Assert.DoesNotContain("POST /patrolactivity/save/qr", paths);
        }

        [Fact]
        public async Task RunsheetListStartsTheChosenRunsheet()
        {
            var landing = await OpenPatrols("employee@example.test", "employee123");
            // For this employee the Runsheets tab holds the list page.
            var runsheets = (RunsheetsLandingPage)await WaitForTab(landing, "Runsheets");
            var viewModel = (RunsheetsLandingPageViewModel)runsheets.BindingContext;
            // Runsheets stays null until loaded, hence the null-conditional before Count.
            await WaitUntil(() => viewModel.Runsheets?.Count == 2);
            Assert.Equal(new[] { "Night Run A", "Morning Run B" }, viewModel.Runsheets.Select(r => r.RunsheetTemplateName).ToArray());

            _driver.Phone.Alerts.Answers.Enqueue("accept");
            // Row 1 is the second runsheet, named in the prompt awaited next.
            await _driver.OnMain(() => runsheets.FindByName<ListView>("RunsheetListView").NotifyRowTapped(1, null));
            await _driver.WaitForAlert("Would you like to start Runsheet Morning Run B");

            var start = await WaitForRequest("POST", "/company/12/employee/201/RunsheetSession/StartRunsheet");
            // The id 62 is not shown on the page, so the app takes the template id from the tapped
            // runsheet.
            Assert.Equal(62, start.GetProperty("RunsheetTemplateId").GetInt32());
        }

        [Fact]
        public async Task RunsheetStartReportsAFailedClockInCheckAndFreesThePage()
        {
            var landing = await OpenPatrols("employee@example.test", "employee123");
            var runsheets = (RunsheetsLandingPage)await WaitForTab(landing, "Runsheets");
            var viewModel = (RunsheetsLandingPageViewModel)runsheets.BindingContext;
            await WaitUntil(() => viewModel.Runsheets?.Count == 2);

            // While the using block is open, the clock-in check for employee 201 answers with
            // status 500, so starting the runsheet fails at that check.
            using (AppDriver.DataFile("GET/api/v1/compliance/isclockedin@employeeId=201.json", "{ \"$status\": 500 }"))
            {
                _driver.Phone.Alerts.Answers.Enqueue("accept");
                await _driver.OnMain(() => runsheets.FindByName<ListView>("RunsheetListView").NotifyRowTapped(1, null));
                await _driver.WaitForAlert(Common.Constants.ALERTVIEW_FAILED_MESSAGE);
                // IsBusy must clear after the failure, otherwise the page would stay locked.
                await WaitUntil(() => !viewModel.IsBusy);
            }
            // Checked after the block: the failed check stopped the run before any start request.
            Assert.DoesNotContain(Recent(), r => r.Path == "/company/12/employee/201/RunsheetSession/StartRunsheet");
        }

        [Fact]
        public async Task RunsheetInProgressShowsItsVisitsAndEnds()
        {
            var landing = await OpenPatrols("manager@example.test", "manager123");
            // The manager has a session in progress, so the same tab holds the detail page instead
            // of the list.
            var detail = (RunsheetsDetailPage)await WaitForTab(landing, "Runsheets");
            var viewModel = (RunsheetDetailViewModel)detail.BindingContext;
            // Visits are read only once session 4402 is loaded and the view is idle.
            await WaitUntil(() => viewModel.RunsheetSession?.Id == 4402 && !viewModel.IsBusy);
            // One of the two visits is finished; the first row is the completed one.
            Assert.Equal("1 of 2", viewModel.VisitCountStatus);
            Assert.Equal(new[] { "Northgate Depot", "Eastside Warehouse" }, viewModel.RunsheetSession.RunsheetSessionVisits.Select(v => v.PatrolSiteName).ToArray());

            // A completed visit does not open; the one not started opens its patrol site.
            await _driver.OnMain(() => detail.FindByName<ListView>("VisitListView").NotifyRowTapped(0, null));
            // Row 1 opens Eastside Warehouse, site 802, which the assertion below checks.
            await _driver.OnMain(() => detail.FindByName<ListView>("VisitListView").NotifyRowTapped(1, null));
            var site = await _driver.WaitForPage<PatrolFeaturePage>();
            Assert.Equal(802, ((PatrolFeatureViewModel)site.BindingContext).PatrolSite.Id);
            // Popping back is needed because EndRunsheetButton lives on the detail tab of the
            // landing page.
            await _driver.OnMain(() => site.Navigation.PopAsync());
            await _driver.WaitForPage<PatrolsLandingPage>();

            _driver.Phone.Alerts.Answers.Enqueue("accept");
            await _driver.OnMain(() => detail.FindByName<Button>("EndRunsheetButton").SendClicked());
            // The path carries the manager's employee id 202, which must also appear as
            // UpdatedByEmployeeId.
            var end = await WaitForRequest("POST", "/company/12/employee/202/RunsheetSession/4402/UpdateSessionStatus");
            Assert.Equal("Completed", end.GetProperty("Status").GetString());
            Assert.Equal(202, end.GetProperty("UpdatedByEmployeeId").GetInt32());
            // Ending the session swaps the tab's content back to the list page; the type filter
            // makes WaitForTab wait for that swap, not just for the tab name.
            await WaitForTab(landing, "Runsheets", typeof(RunsheetsLandingPage));
        }

        #region Helpers

        async Task<PatrolsLandingPage> OpenPatrols(string user, string password)
        {
            // A fixed location with accuracy 5 is set before StartFresh so it is already there
            // when the app starts; StartPatrolAtNorthgate relies on it producing no poor-accuracy
            // alert.
            Xamarin.Essentials.Geolocation.Current = new Xamarin.Essentials.Location(-33.8601, 151.2001) { Accuracy = 5 };
            await _driver.StartFresh();
            // Taken after StartFresh and before sign-in, so sign-in requests count as this test's
            // own.
            _since = _app.Requests().Length;
            var menu = await _driver.SignInToMenu(user, password);
            await _driver.OpenMenu(menu, MenuItemEnum.PatrolSites);
            return await _driver.WaitForPage<PatrolsLandingPage>();
        }

        /// <summary>
        /// With a type given, a tab only matches when its content is an instance of that type. The
        /// same predicate is used to wait and then to fetch, so the fetch cannot miss.
        /// </summary>
        async Task<View> WaitForTab(PatrolsLandingPage landing, string name, Type type = null)
        {
            var viewModel = (TabbedViewBaseViewModel)landing.BindingContext;
            await WaitUntil(() => viewModel.TabbedViews.Any(t => t.Name == name && (type == null || type.IsInstanceOfType(t.ContentView))));
            return await _driver.OnMain(() => viewModel.TabbedViews.First(t => t.Name == name && (type == null || type.IsInstanceOfType(t.ContentView))).ContentView);
        }

        async Task<PatrolSiteListPage> ShowPatrolSitesTab(PatrolsLandingPage landing)
        {
            // Finding the tab is not enough: ChangeViewCommand selects it, and the list counts as
            // ready only when both sites have loaded.
            var list = (PatrolSiteListPage)await WaitForTab(landing, "Patrol Sites");
            var viewModel = (TabbedViewBaseViewModel)landing.BindingContext;
            await _driver.OnMain(() => viewModel.ChangeViewCommand.Execute(viewModel.TabbedViews.First(t => t.ContentView == list)));
            await WaitUntil(() => ((PatrolSiteListViewModel)list.BindingContext).PatrolSites.Count == 2);
            return list;
        }

        async Task<PatrolFeaturePage> StartPatrolAtNorthgate()
        {
            var landing = await OpenPatrols("employee@example.test", "employee123");
            var list = await ShowPatrolSitesTab(landing);
            await _driver.OnMain(() => list.FindByName<ListView>("PatrolSiteListView").NotifyRowTapped(0, null));
            var site = await _driver.WaitForPage<PatrolFeaturePage>();
            var viewModel = (PatrolFeatureViewModel)site.BindingContext;
            await WaitUntil(() => viewModel.PatrolSiteInstruction != null && !viewModel.IsBusy);
            // Alerts are counted first so the check below looks only at alerts raised by the start
            // press.
            var shown = _driver.Phone.Alerts.Shown.Count;
            await _driver.OnMain(() => _driver.Find<Button>(site, "StartPatrolButton").SendClicked());
            // The wait includes the end of the success animation, so callers press the next button
            // on an idle page.
            await WaitUntil(() => viewModel.IsPatrolStarted && !viewModel.IsSuccessAnimating);
            // The phone's good fix is there at the first press.
            Assert.DoesNotContain(_driver.Phone.Alerts.Shown.Skip(shown), a => a.Title == GalbeRio.Common.Constants.GPS_HIGH_ERROR_ACCURACY_TITLE);
            return site;
        }

        static NfcTag Tag(string serialNumber, string text)
        {
            // An NDEF Text record payload: the status byte 2 gives the language code length,
            // followed by "en" and then the UTF-8 text.
            var payload = new byte[] { 2, (byte)'e', (byte)'n' }.Concat(Encoding.UTF8.GetBytes(text)).ToArray();
            return new NfcTag { SerialNumber = serialNumber, Records = new[] { new NFCNdefRecord { TypeFormat = NFCNdefTypeFormat.WellKnown, Payload = payload } } };
        }

        Task ShowQr(QRScanPage page, string text)
        {
            // Renders the text as a 300 by 300 QR image with a margin of 2.
            var matrix = new ZXing.BarcodeWriterPixelData
            {
                Format = ZXing.BarcodeFormat.QR_CODE,
                Options = new ZXing.Common.EncodingOptions { Width = 300, Height = 300, Margin = 2 }
            }.Write(text);
            // Three bytes per pixel; if the writer returns the requested 300 by 300, that is
            // 90,000 pixels and 270,000 bytes.
            var rgb = new byte[matrix.Width * matrix.Height * 3];
            for (var i = 0; i < matrix.Width * matrix.Height; i++)
            {
                // Source pixels are four bytes each with red at offset 2, green at 1 and blue at
                // 0. The alpha byte at offset 3 is dropped, giving R, G, B order.
                rgb[i * 3] = matrix.Pixels[i * 4 + 2];
                rgb[i * 3 + 1] = matrix.Pixels[i * 4 + 1];
                rgb[i * 3 + 2] = matrix.Pixels[i * 4];
            }
            // The frame goes to the first scanner view in the page's root Grid; the cast throws if
            // the page content is not a Grid.
            return _driver.OnMain(() => ((Grid)page.Content).Children.OfType<ZXingScannerView>().First().ShowToCamera(rgb, matrix.Width, matrix.Height));
        }

        (string Method, string Path, string Query, JsonElement Body)[] Recent() => _app.Requests().Skip(_since).ToArray();

        async Task<JsonElement> WaitForRequest(string method, string path)
        {
            // Waits for any matching request, then returns the body of the last one, so repeated
            // requests yield the newest body.
            await WaitUntil(() => Recent().Any(r => r.Method == method && r.Path == path));
            return LastBody(method, path);
        }

        /// <summary>
        /// Matches on both method and path; throws if none has been recorded since _since.
        /// </summary>
        JsonElement LastBody(string method, string path) => Recent().Last(r => r.Method == method && r.Path == path).Body;

        async Task WaitUntil(Func<bool> condition, int seconds = 20)
        {
            // Deadline polling: with the default of 20 seconds and a 50 ms pause, the condition is
            // evaluated roughly 400 times at most.
            var until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until)
            {
                // The condition is evaluated through OnMain, like every other read of page or
                // view-model state in these tests.
                if (await _driver.OnMain(condition))
                {
                    return;
                }
                await Task.Delay(50);
            }
            // On timeout the message names the current page type and every alert shown, which is
            // often enough to see where the flow stopped.
            throw new TimeoutException($"condition not met; page {(await _driver.CurrentPage())?.GetType().Name}; alerts: {string.Join(" | ", _driver.Phone.Alerts.Shown.Select(a => a.ToString()))}");
        }

        #endregion
    }
}
