/*
 * End-to-end xUnit tests that drive the app's mobile time clock through AppDriver, against stubbed
 * server answers and a stubbed phone. Each test first places the fake GPS, starts the app afresh
 * and signs in, and only then opens the clock page, either from the menu's clock command or from a
 * forced clock-out. Act counts the requests and alerts before it runs a main-thread action, so
 * each assertion sees only what that action caused. ServerAnswers values are held in using scopes,
 * so a changed server answer lasts only as long as its block. Dispose sets the first-install flag
 * back after every test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using GalbeRio.Views.Common.Menu;
using GalbeRio.Views.Common.MobileTimeClock;
using GalbeRio.Views.Common.MobileTimeClockv2.View;
using GalbeRio.Views.Common.MobileTimeClockv2.ViewModel;
using Plugin.Geolocator;
using SignaturePad.Forms;
using Xamarin.Forms;
using Xunit;

using static GalbeRio.Tests.AppDriver;

namespace GalbeRio.Tests
{
    /// <summary>
    /// The mobile time clock from the menu's clock button. The employee's clock context holds two
    /// shifts to clock in (Harbour Depot, signature required; Northgate Mall); the manager's holds
    /// a finished shift still clocked in at Eastside Warehouse, to be forced out with a site
    /// manager's sign-off; the guard's holds last night's shift, still clocked in at Harbour Depot,
    /// to clock out of.
    /// </summary>
    [Collection("app")]
    public class TimeClockTests : IDisposable
    {
        /// <summary>
        /// Harbour Depot's position. Tests move the phone from it by small offsets: 0.0004° of
        /// latitude is about 44 m, while 0.09° is about 10 km.
        /// </summary>
        const double HarbourDepotLat = -33.8600, HarbourDepotLon = 151.2100;

        /// <summary>
        /// Shared fixture from the "app" collection. Its Requests() log only grows, so callers take
        /// its Length before an action and Skip that many afterwards.
        /// </summary>
        readonly AppFixture _app;
        /// <summary>
        /// A new driver is made for each test instance, over the same shared app.
        /// </summary>
        readonly AppDriver _driver;

        /// <summary>
        /// xUnit injects the collection's fixture here. Tests in one collection run one at a time,
        /// so they never overlap on the single phone.
        /// </summary>
        public TimeClockTests(AppFixture app)
        {
            _app = app;
            _driver = new AppDriver(app);
        }

        /// <summary>
        /// The first-install flag outlives StartFresh; it is set back so that the next sign-in of
        /// the run shows the permission page as AppDriver expects.
        /// </summary>
        public void Dispose()
        {
            // Dispose is synchronous, so the main-thread call is blocked on with
            // GetAwaiter().GetResult().
            _driver.OnMain(() => GalbeRio.Helpers.UserDefaultsManager.IsFirstInstall = true).GetAwaiter().GetResult();
        }

        [Fact]
        public async Task ScheduledShiftClockInSendsPositionQuestionsNotesAndSignature()
        {
            // Puts the phone about 44 m north of Harbour Depot, the latitude that the ClockIn body
            // must echo later.
            var page = await OpenClock("employee@example.test", "employee123", HarbourDepotLat + 0.0004, HarbourDepotLon);
            var viewModel = (MobileTimeClockViewModel)page.BindingContext;
            // The menu's view model is read on the main thread from the master page of the
            // MasterDetailPage root.
            var menu = await _driver.OnMain(() => (RootPageViewModel)((MasterDetailPage)_driver.Phone.App.MainPage).Master.BindingContext);
            // Waits for the menu to settle on CLOCK IN first. The later switch to CLOCK OUT can
            // then only come from this clock-in.
            await WaitUntil(() => menu.ClockInOutButtonText == "CLOCK IN", () => menu.ClockInOutButtonText);
            var shifts = await PickShift(page, 0);
            Assert.Equal(new[] { "Harbour Depot", "Northgate Mall" }, shifts);
            Assert.Equal("Harbour Depot", viewModel.EmployeeScheduleShift.EmployeeSchedule.LocationName);
            Assert.True(viewModel.IsQuestionViewShow);
            Assert.Equal(new[] { "Are you fit for duty?", "Do you have your licence with you?" }, viewModel.Questions.Select(q => q.Title));

            // The server has the clock-in from now on.
            using var clockedIn = await ServerAnswers("/api/v1/compliance/isclockedin", "{\"Result\": {\"EmployeeID\": 201, \"PositionID\": 31, \"IsClockedIn\": true}}");
            // The note, the signature and the queued time answer all go in before the click,
            // because the click handling reads them and shows the prompt that takes the answer.
            var (requests, alerts) = await Act(() =>
            {
                _driver.Find<Editor>(page, "NotesEditor").Text = "Gate keys collected";
                Sign(page, "signaturePad");
                _driver.Phone.Alerts.Answers.Enqueue("08:00"); // early: clock in at the shift's start
                _driver.Find<Button>(page, "ClockInButton").SendClicked();
            }, "Successfully Clocked In!");

            // A successful clock-in returns the app to the main detail page.
            await _driver.WaitForPage<RootPageDetail>();
            // The menu names its clock button anew with no further tap.
            await WaitUntil(() => menu.ClockInOutButtonText == "CLOCK OUT", () => menu.ClockInOutButtonText);
            Assert.Contains(alerts, a => a.ToString().Contains("clocking in early"));
            // Single also proves that exactly one ClockIn POST was made during the action.
            var body = requests.Single(r => r.Method == "POST" && r.Path == "/api/mobile/TimeClock/v4/ClockIn").Body;
            Assert.Equal(31, body.GetProperty("PositionId").GetInt32());
            Assert.Equal(7101, body.GetProperty("PublishedShiftId").GetInt32());
            Assert.Equal("Gate keys collected", body.GetProperty("TimeSheetNote").GetProperty("Note").GetString());
            // The latitude is compared to six decimal places against the position set in
            // OpenClock.
            Assert.Equal(HarbourDepotLat + 0.0004, body.GetProperty("Entry").GetProperty("InLatitude").GetDouble(), 6);
            // The time is the 08:00 answer given at the prompt, placed on the date of the shift in
            // the stub data.
            Assert.Equal("2099-01-15T08:00:00", body.GetProperty("Entry").GetProperty("TimeIn").GetString());
            // Only the signature's JSON kind is checked, not its content.
            Assert.Equal(JsonValueKind.String, body.GetProperty("SignatureByteArray").ValueKind);
            Assert.Equal(2, body.GetProperty("Questions").GetArrayLength());
        }

        [Fact]
        public async Task ScheduledShiftClockOutSendsPositionNotesAndSignature()
        {
            // The guard is still clocked in on last night's Harbour Depot shift, which ended at
            // 06:00, with a runsheet underway and no patrol activity.
            using var patrols = await ServerAnswers("/company/12/company-configs/EnablePatrolFeature", "{ \"data\": { \"type\": \"EnablePatrolFeature\", \"value\": \"true\" }, \"errors\": [] }");
            // Patrols are switched on and the guard (employee 204) has runsheet 4403 in progress.
            // That makes the clock-out ask about the runsheet, and the "accept" answer then posts
            // UpdateSessionStatus for 4403.
            using var runsheet = await ServerAnswers("/company/12/employee/204/RunsheetSession", "{ \"data\": [{ \"id\": 4403, \"status\": \"InProgress\", \"runsheetTemplateName\": \"Night Run A\" }], \"errors\": [] }");
            // About 33 m south of Harbour Depot, close enough that the entry is sent with
            // IsOffSite false.
            var page = await OpenClock("guard@example.test", "guard123", HarbourDepotLat - 0.0003, HarbourDepotLon);
            var viewModel = (MobileTimeClockViewModel)page.BindingContext;
            var menu = await _driver.OnMain(() => (RootPageViewModel)((MasterDetailPage)_driver.Phone.App.MainPage).Master.BindingContext);
            await WaitUntil(() => menu.ClockInOutButtonText == "CLOCK OUT", () => menu.ClockInOutButtonText);
            Assert.Equal("Harbour Depot", viewModel.EmployeeScheduleShift.EmployeeSchedule.LocationName);
            // The guard is still clocked in, so only the clock-out button is shown.
            Assert.True(viewModel.IsClockOutButtonShown);
            Assert.False(viewModel.IsClockInButtonShown);

            var (requests, alerts) = await Act(() =>
            {
                _driver.Find<Editor>(page, "NotesEditor").Text = "Handed over to day shift";
                Sign(page, "signaturePad");
                // The answers are queued in the order the prompts come: the late-finish time
                // first, then the runsheet question.
                _driver.Phone.Alerts.Answers.Enqueue("06:00"); // late: clock out at the shift's end
                _driver.Phone.Alerts.Answers.Enqueue("accept"); // and end the runsheet
                _driver.Find<Button>(page, "ClockOutButton").SendClicked();
            }, "Successfully Clocked Out!");

            await _driver.WaitForPage<RootPageDetail>();
            Assert.Contains(alerts, a => a.ToString().Contains("finishing up your schedule late"));
            Assert.Contains(alerts, a => a.ToString().Contains("on going Runsheet Night Run A"));
            Assert.Contains(requests, r => r.Path == "/company/12/employee/204/RunsheetSession/4403/UpdateSessionStatus");
            var body = requests.Single(r => r.Method == "POST" && r.Path == "/api/v3/mobile/TimeClock/ClockOut").Body;
            var entry = body.GetProperty("Entries").EnumerateArray().Single();
            // 9601 is the guard's open time-clock entry in the stub data. The clock-out sends it
            // back as the single item in Entries.
            Assert.Equal(9601, entry.GetProperty("Id").GetInt32());
            Assert.Equal("2025-06-04T06:00:00", entry.GetProperty("TimeOut").GetString());
            // The id of the one who clocked out is the guard's own employee id, the same 204 as in
            // the runsheet path.
            Assert.Equal(204, entry.GetProperty("OutEnteredById").GetInt32());
            Assert.Equal(HarbourDepotLat - 0.0003, entry.GetProperty("OutLatitude").GetDouble(), 6);
            Assert.False(entry.GetProperty("IsOffSite").GetBoolean());
            Assert.False(entry.GetProperty("IsManagerApprovedClockOut").GetBoolean());
            Assert.Equal("Handed over to day shift", body.GetProperty("TimeSheetNote").GetProperty("Note").GetString());
            Assert.Equal(JsonValueKind.String, body.GetProperty("SignatureByteArray").ValueKind);
        }

        [Fact]
        public async Task UnscheduledShiftClockInFromTheClockPage()
        {
            // Not Harbour Depot's position: roughly 100 m north and 190 m east of it.
            var clock = await OpenClock("employee@example.test", "employee123", -33.8591, 151.2121);
            await _driver.OnMain(() => _driver.Find<Button>(clock, "UnscheduledShiftButton").SendClicked());
            var page = await _driver.WaitForPage<MobileTimeClockUnscheduleShiftPage>();
            var viewModel = (MobileTimeClockUnscheduleViewModel)page.BindingContext;
            // Customers load asynchronously, so the test waits for them before it touches the
            // pickers.
            await WaitUntil(() => viewModel.Customers.Count > 0);
            // The GPS fix is pushed again once the new page is open, so the clock-in has a
            // position.
            ReadGps();

            string[] sites = null;
            // The sites are captured inside the action, after the customer is picked, because the
            // site list depends on the chosen customer. They are asserted only after the clock-in
            // finishes.
            var (requests, _) = await Act(() =>
            {
                var customers = _driver.Find<Picker>(page, "CustomerPicker");
                Assert.Equal(new[] { "Harbour Depot", "Northgate Mall" }, customers.ItemsSource.Cast<GalbeRio.Common.Models.AssignedLocationModel>().Select(c => c.Name));
                customers.SelectedIndex = 0;
                var sitePicker = _driver.Find<Picker>(page, "SitePicker");
                // These are the positions of customer 0, Harbour Depot. Picking index 0 below is
                // what gives PositionId 34 in the body.
                sites = sitePicker.ItemsSource.Cast<GalbeRio.Common.Models.PositionModel>().Select(s => s.Name).ToArray();
                sitePicker.SelectedIndex = 0;
                _driver.Find<Editor>(page, "NotesEditor").Text = "Covering dock patrol";
                _driver.Find<Button>(page, "ClockInButton").SendClicked();
            }, "Successfully Clocked In!");

            await _driver.WaitForPage<RootPageDetail>();
            Assert.Equal(new[] { "Dock Patrol", "Gatehouse Officer" }, sites);
            var body = requests.Single(r => r.Method == "POST" && r.Path == "/api/mobile/TimeClock/v4/ClockIn").Body;
            // 34 is the first listed site's position, and 21 is the location id of the first
            // customer.
            Assert.Equal(34, body.GetProperty("PositionId").GetInt32());
            Assert.Equal(21, body.GetProperty("LocationId").GetInt32());
            // No published shift is linked, so PublishedShiftId is JSON null, not absent.
            Assert.Equal(JsonValueKind.Null, body.GetProperty("PublishedShiftId").ValueKind);
            Assert.Equal("Covering dock patrol", body.GetProperty("TimeSheetNote").GetProperty("Note").GetString());
            Assert.Equal(-33.8591, body.GetProperty("Entry").GetProperty("InLatitude").GetDouble(), 6);
        }

        [Fact]
        public async Task UnscheduledShiftKeepsTheCovidQuestionsWhenASiteIsPicked()
        {
            // Reads the stub's default context file and changes the question category from 2 to 1
            // in every place it appears. The changed text is served for the whole using block.
            var context = System.IO.File.ReadAllText(System.IO.Path.Combine(GalbeRio.Stubs.Server.StubServer.DefaultDataDir, "api/TimeClock/v5/Context.json"));
            using (await ServerAnswers("/api/TimeClock/v5/Context", context.Replace("\"questionCategoryId\": 2", "\"questionCategoryId\": 1")))
            {
                var clock = await OpenClock("employee@example.test", "employee123", -33.8591, 151.2121);
                await _driver.OnMain(() => _driver.Find<Button>(clock, "UnscheduledShiftButton").SendClicked());
                var page = await _driver.WaitForPage<MobileTimeClockUnscheduleShiftPage>();
                var viewModel = (MobileTimeClockUnscheduleViewModel)page.BindingContext;
                // Waits for both the customers and the question view, so the assertions after the
                // picks show that picking kept the questions.
                await WaitUntil(() => viewModel.Customers.Count > 0 && viewModel.IsQuestionViewShow);

                await _driver.OnMain(() =>
                {
                    _driver.Find<Picker>(page, "CustomerPicker").SelectedIndex = 0;
                    _driver.Find<Picker>(page, "SitePicker").SelectedIndex = 0;
                });
                Assert.True(viewModel.IsQuestionViewShow);
                Assert.Equal(new[] { "Are you fit for duty?", "Do you have your licence with you?" }, viewModel.Questions.Select(q => q.Title));
            }
        }

        [Fact]
        public async Task BreaksOfAnUnscheduledShiftAreRefusedAndLoggedAgainstItsSite()
        {
            // A shared JSON fragment: time-sheet entry 9501 at position 31 and location 21 for
            // employee 204, with no clock entries yet.
            const string Entry = "\"timeSheetEntry\": {\"id\": 9501, \"positionId\": 31, \"locationId\": 21, \"employeeId\": 204, \"timeClockEntries\": []}";
            // Out of the site's radius, with no off-site type: the start is refused.
            using (await ServerAnswers("/api/TimeClock/v5/Context", "{\"employeeSchedules\": [{\"employeeScheduleType\": 3, " + Entry + "}], \"questions\": []}"))
            {
                // About 10 km south of the site, with no off-site type in the context, so the
                // start of the break fails the site check.
                var page = await OpenClock("guard@example.test", "guard123", HarbourDepotLat - 0.09, HarbourDepotLon);
                // Single on the button text also asserts that exactly one "Start break" button is
                // shown.
                var (requests, _) = await Act(() => Descendants<Button>(page).Single(b => b.Text == "Start break").SendClicked(), "You must be on site");
                var log = requests.Single(r => r.Path == "/api/mobile/MobileTimeClock/log/add").Body;
                Assert.Equal((21, 2), (log.GetProperty("LocationID").GetInt32(), log.GetProperty("TimeClockActionType").GetInt32()));
                Assert.DoesNotContain(requests, r => r.Path == "/api/mobile/TimeClock/v4/ClockIn");
            }

            // On the break, with the phone's clock far from the site's: the end is refused.
            using (await ServerAnswers("/api/TimeClock/v5/Context", "{\"employeeSchedules\": [{\"employeeScheduleType\": 6, " + Entry + "}], \"questions\": []}"))
            using (await ServerAnswers("/api/site/timeclock/sitedetails", "{ \"id\": 31, \"latitude\": -33.8600, \"longitude\": 151.2100, \"mobileTimeClockMaxDistance\": 200, \"localTime\": \"2020-01-01T00:00:00\" }"))
            {
                // Exactly on the site's coordinates, inside its 200 m limit. This leaves the
                // site's localTime, far from the phone's clock, as the reason for refusal.
                var page = await OpenClock("guard@example.test", "guard123", HarbourDepotLat, HarbourDepotLon);
                // The context's schedule type 6 is what puts an "End break" button on the page in
                // this test.
                var (requests, _) = await Act(() => Descendants<Button>(page).Single(b => b.Text == "End break").SendClicked(), "Device Time does not match");
                var log = requests.Single(r => r.Path == "/api/mobile/MobileTimeClock/log/add").Body;
                Assert.Equal((21, 3), (log.GetProperty("LocationID").GetInt32(), log.GetProperty("TimeClockActionType").GetInt32()));
                Assert.DoesNotContain(requests, r => r.Path == "/api/mobile/TimeClock/v4/ClockIn");
            }
        }

        [Fact]
        public async Task ForcedClockOutGoesThroughTheSiteManagersApproval()
        {
            // atSignIn true reaches the page through the sign-in check rather than the clock
            // button.
            var page = await OpenForcedClockOut(atSignIn: true);
            // The first two labels on the page are the position and the location of the shift to
            // force out.
            Assert.Equal(new[] { "Site Supervisor", "Eastside Warehouse" }, Descendants<Label>(page).Take(2).Select(l => l.Text));
            await _driver.OnMain(() =>
            {
                _driver.Find<Editor>(page, "NotesEditor").Text = "Stayed for the alarm call-out";
                _driver.Find<Button>(page, "SubmitToManagerButton").SendClicked();
            });
            // Submitting to the manager opens the approval page, where the actual clock-out
            // happens.
            var approval = await _driver.WaitForPage<ManagerClockOutApprovalPage>();

            var (requests, _) = await Act(() =>
            {
                // The manager's name, note and signature all go in before the click, which reads
                // them.
                _driver.Find<Entry>(approval, "CustomerNameEntry").Text = "Sam Site";
                _driver.Find<Editor>(approval, "CustomerNoteEditor").Text = "Seen on site until 9pm";
                Sign(approval, "customerSignaturePad");
                _driver.Find<Button>(approval, "ClockOutButton").SendClicked();
            }, "Successfully Clocked Out!");

            await _driver.WaitForPage<RootPageDetail>();
            var body = requests.Single(r => r.Method == "POST" && r.Path == "/api/v3/mobile/TimeClock/ClockOut").Body;
            var entry = body.GetProperty("Entries").EnumerateArray().Single();
            // 9401 is the manager's still-open entry, which is the one being forced out.
            Assert.Equal(9401, entry.GetProperty("Id").GetInt32());
            Assert.True(entry.GetProperty("IsManagerApprovedClockOut").GetBoolean());
            Assert.Equal("Sam Site", entry.GetProperty("CustomerManagerName").GetString());
            Assert.Equal(5, entry.GetProperty("OffSiteType").GetInt32()); // ForceClockOut
            // The out position is the Eastside Warehouse fix set in OpenForcedClockOut.
            Assert.Equal(-33.8916, entry.GetProperty("OutLatitude").GetDouble(), 6);
            Assert.Equal("Stayed for the alarm call-out", body.GetProperty("TimeSheetNote").GetProperty("Note").GetString());
            Assert.Equal("Seen on site until 9pm", body.GetProperty("CustomerTimeSheetNote").GetProperty("Note").GetString());
            Assert.Equal(JsonValueKind.String, body.GetProperty("CustomerSignatureByteArray").ValueKind);
        }

        [Fact]
        public async Task ClockWithGpsOffOpensTheErrorPage()
        {
            // CrossGeolocator.Current is the test build's DeviceGeolocator, which lets the test
            // switch geolocation off.
            var gps = (DeviceGeolocator)CrossGeolocator.Current;
            await _driver.StartFresh();
            var menu = await SignIn<RootPageDetail>("employee@example.test", "employee123");
            var before = _app.Requests().Length;
            // Turned off only after sign-in, so just the clock command runs with location services
            // off.
            gps.IsGeolocationEnabled = false;
            try
            {
                await _driver.OnMain(() => ((RootPageViewModel)menu.BindingContext).OnClockUserCommand.Execute(null));
                var page = await _driver.WaitForPage<MobileTimeClockErrorPage>();

                var texts = Descendants<Label>(page).Select(l => l.Text).ToList();
                Assert.Contains("HOLD UP...", texts);
                Assert.Contains(texts, t => t != null && t.Contains("Turn on Location Services"));
                // With GPS off, the clock does not fetch its context before showing the error.
                Assert.DoesNotContain(_app.Requests().Skip(before), r => r.Path == "/api/TimeClock/v5/Context");

                await _driver.OnMain(() => Descendants<Button>(page).Single(b => b.Text == "OK").SendClicked());
                await _driver.WaitForPage<RootPageDetail>();
            }
            finally
            {
                // The geolocator is shared by every test in the run, so it is switched back on
                // even if an assertion fails.
                gps.IsGeolocationEnabled = true;
            }
        }

        [Fact]
        public async Task ClockInOutsideTheSiteRadiusIsRefusedAndLogged()
        {
            // About 10 km south of Harbour Depot.
            var page = await OpenClock("employee@example.test", "employee123", HarbourDepotLat - 0.09, HarbourDepotLon);
            // Picks Harbour Depot, position 31, which the refusal log must name.
            await PickShift(page, 0);

            var (requests, _) = await Act(() =>
            {
                Sign(page, "signaturePad");
                _driver.Find<Button>(page, "ClockInButton").SendClicked();
            }, "You must be on site to clock in");

            // Single shows that the refused clock-in wrote exactly one log entry.
            var log = requests.Single(r => r.Path == "/api/mobile/MobileTimeClock/log/add").Body;
            Assert.Equal(31, log.GetProperty("PositionID").GetInt32());
            // The log's Arguments is a string that includes the measured distance under
            // DistanceFromSite.
            Assert.Contains("DistanceFromSite", log.GetProperty("Arguments").GetString());
            Assert.DoesNotContain(requests, r => r.Path == "/api/mobile/TimeClock/v4/ClockIn");
            // After the refusal the app stays on the clock page rather than going back to the
            // menu.
            Assert.IsType<MobileTimeClockPage>(await _driver.CurrentPage());
        }

        [Fact]
        public async Task MissingSignatureOrCustomerIsRefusedWithTheAppsMessage()
        {
            var page = await OpenClock("employee@example.test", "employee123", HarbourDepotLat, HarbourDepotLon);
            await PickShift(page, 0);

            // Harbour Depot asks for a signature; the pad is left empty.
            var (requests, _) = await Act(() =>
            {
                // Answers the 08:00 time prompt as a clock-in here would, so the signature check
                // is what the empty pad runs into.
                _driver.Phone.Alerts.Answers.Enqueue("08:00");
                _driver.Find<Button>(page, "ClockInButton").SendClicked();
            }, "Signature is required for this site");
            Assert.DoesNotContain(requests, r => r.Path == "/api/mobile/TimeClock/v4/ClockIn");

            // An unscheduled shift with no customer and site chosen.
            await _driver.OnMain(() => _driver.Find<Button>(page, "UnscheduledShiftButton").SendClicked());
            // Opened from the same clock page, after the refusal left the test on it.
            var unscheduled = await _driver.WaitForPage<MobileTimeClockUnscheduleShiftPage>();
            // Waits for the customers to load, so the refusal comes from nothing being picked, not
            // from an empty list.
            await WaitUntil(() => ((MobileTimeClockUnscheduleViewModel)unscheduled.BindingContext).Customers.Count > 0);
            (requests, _) = await Act(() => _driver.Find<Button>(unscheduled, "ClockInButton").SendClicked(), "Customer is required");
            // No POST at all, neither a clock-in nor a log entry, is made for the missing
            // customer.
            Assert.DoesNotContain(requests, r => r.Method == "POST");
        }

        [Fact]
        public async Task SiteManagersApprovalWithoutANameIsRefused()
        {
            // Reached through the clock button, so the sign-in needs no changed server answer.
            var page = await OpenForcedClockOut(atSignIn: false);
            await _driver.OnMain(() => _driver.Find<Button>(page, "SubmitToManagerButton").SendClicked());
            var approval = await _driver.WaitForPage<ManagerClockOutApprovalPage>();

            var (requests, _) = await Act(() =>
            {
                // A signature is given, so the missing manager name is the only gap.
                Sign(approval, "customerSignaturePad");
                _driver.Find<Button>(approval, "ClockOutButton").SendClicked();
            }, "Manager name is required");

            Assert.DoesNotContain(requests, r => r.Path == "/api/v3/mobile/TimeClock/ClockOut");
            Assert.IsType<ManagerClockOutApprovalPage>(await _driver.CurrentPage());

            // Close goes back to the forced clock-out page, not out of the clock-out.
            await _driver.OnMain(() => Descendants<Button>(approval).Single(b => b.Text == "Close").SendClicked());
            // Assert.Same proves the page that was already open is shown again, not a new one.
            Assert.Same(page, await _driver.WaitForPage<ForceClockOutPage>());
        }

        #region Helpers
        /// <summary>Signs in with the phone at the given position and taps the menu's clock button.</summary>
        async Task<MobileTimeClockPage> OpenClock(string user, string password, double latitude, double longitude)
        {
            // The position is set before StartFresh and sign-in, so it is in place before the
            // clock page opens.
            Xamarin.Essentials.Geolocation.Current = new Xamarin.Essentials.Location(latitude, longitude);
            await _driver.StartFresh();
            var menu = await SignIn<RootPageDetail>(user, password);
            // Runs the menu view model's clock command directly instead of tapping a view.
            await _driver.OnMain(() => ((RootPageViewModel)menu.BindingContext).OnClockUserCommand.Execute(null));
            // The caller gets the page only after it shows and the GPS fix has been pushed to it.
            var page = await _driver.WaitForPage<MobileTimeClockPage>();
            ReadGps();
            return page;
        }

        /// <summary>
        /// The manager, at Eastside Warehouse, is sent to the forced clock-out: by the menu's
        /// check at sign-in, where the server holds the shift to force out, or by the clock
        /// button.
        /// </summary>
        async Task<ForceClockOutPage> OpenForcedClockOut(bool atSignIn)
        {
            // Eastside Warehouse's position, which the forced clock-out later sends as
            // OutLatitude.
            Xamarin.Essentials.Geolocation.Current = new Xamarin.Essentials.Location(-33.8916, 151.2291);
            await _driver.StartFresh();
            if (atSignIn)
            {
                // Takes the forceClockOutSchedule object from employee 202's context file and
                // serves it at the forced clock-out context path. The using scope ends once
                // sign-in reaches the page.
                var context = System.IO.File.ReadAllText(System.IO.Path.Combine(GalbeRio.Stubs.Server.StubServer.DefaultDataDir, "api/TimeClock/v5/Context@employeeId=202.json"));
                using (await ServerAnswers("/api/TimeClock/forceclockout/Context", JsonDocument.Parse(context).RootElement.GetProperty("forceClockOutSchedule").GetRawText()))
                {
                    // With that answer in place, sign-in lands on the forced clock-out page
                    // itself, not the menu.
                    await SignIn<ForceClockOutPage>("manager@example.test", "manager123");
                }
            }
            else
            {
                var menu = await SignIn<RootPageDetail>("manager@example.test", "manager123");
                await _driver.OnMain(() => ((RootPageViewModel)menu.BindingContext).OnClockUserCommand.Execute(null));
            }
            var page = await _driver.WaitForPage<ForceClockOutPage>();
            ReadGps();
            return page;
        }

        /// <summary>
        /// Signs in until a T shows; the permission page shows only on the first sign-in of the
        /// run (the first-install flag outlives StartFresh).
        /// </summary>
        async Task<RootPageMaster> SignIn<T>(string user, string password) where T : Page
        {
            // Polls every 50 ms for up to 20 seconds. A permission page that shows on the way is
            // passed with its Continue button.
            await _driver.SignIn(user, password);
            var until = DateTime.Now.AddSeconds(20);
            while (DateTime.Now < until && !(await _driver.CurrentPage() is T))
            {
                if (await _driver.CurrentPage() is Views.Common.OnboardProcess.PermissionPrimingPage priming)
                {
                    await _driver.OnMain(() => _driver.Find<Button>(priming, "ContinueButton").SendClicked());
                }
                await Task.Delay(50);
            }
            // If the deadline passed without reaching T, this wait is what reports the failure.
            await _driver.WaitForPage<T>();
            // Always returns the menu's master page, whatever T was, so callers can run its clock
            // command.
            return await _driver.OnMain(() => (RootPageMaster)((MasterDetailPage)_driver.Phone.App.MainPage).Master);
        }

        /// <summary>Opens the shift list, taps the row, and returns the listed locations.</summary>
        async Task<string[]> PickShift(MobileTimeClockPage page, int row)
        {
            // The shift list opens as its own page from the clock page's button.
            await _driver.OnMain(() => _driver.Find<Button>(page, "SelectShiftButton").SendClicked());
            var select = await _driver.WaitForPage<SelectShiftPage>();
            var names = await _driver.OnMain(() =>
            {
                // The list view is the page's whole content. Its items are read for their location
                // names before the tap.
                var list = (ListView)select.Content;
                var shown = list.ItemsSource.Cast<GalbeRio.Common.Models.EmployeeScheduleShift>().Select(s => s.EmployeeSchedule.LocationName).ToArray();
                // Tapping row `row` picks that shift, and the app goes back to the clock page,
                // which is waited for below.
                list.NotifyRowTapped(row, null);
                return shown;
            });
            await _driver.WaitForPage<MobileTimeClockPage>();
            return names;
        }

        /// <summary>The GPS reports its fix now rather than at the next listening tick.</summary>
        static void ReadGps() => ((DeviceGeolocator)CrossGeolocator.Current).ReadNow();

        void Sign(Page page, string padName)
        {
            // One three-point stroke is enough to leave the pad non-empty for the signature
            // checks.
            _driver.Find<SignaturePadView>(page, padName).SignaturePadCanvas.AddStroke(new[] { new Point(2, 2), new Point(30, 40), new Point(60, 10) });
        }

        /// <summary>
        /// Runs the action on the main thread and waits for a new alert with the text; returns the
        /// requests and alerts that came meanwhile.
        /// </summary>
        async Task<((string Method, string Path, string Query, JsonElement Body)[] Requests, List<Stubs.Phone.ShownAlert> Alerts)> Act(Action action, string alertText)
        {
            // Both counts are taken before the action, so the results cover only what it caused.
            var requestsBefore = _app.Requests().Length;
            var alertsBefore = _driver.Phone.Alerts.Shown.Count;
            await _driver.OnMain(action);
            // Alerts are matched on their ToString text. On timeout, the message lists every alert
            // shown since the action.
            await WaitUntil(() => _driver.Phone.Alerts.Shown.Skip(alertsBefore).Any(a => a.ToString().Contains(alertText)),
                () => string.Join(" | ", _driver.Phone.Alerts.Shown.Skip(alertsBefore).Select(a => a.ToString())));
            // All new requests and all new alerts are returned, not only the one that matched.
            return (_app.Requests().Skip(requestsBefore).ToArray(), _driver.Phone.Alerts.Shown.Skip(alertsBefore).ToList());
        }

        /// <summary>
        /// Polls every 50 ms and throws TimeoutException after 20 seconds, with the describe text
        /// or a fixed message.
        /// </summary>
        static async Task WaitUntil(Func<bool> condition, Func<string> describe = null)
        {
            var until = DateTime.Now.AddSeconds(20);
            // The condition is checked before the deadline, so a condition that is already true
            // returns at once, with no delay.
            while (!condition())
            {
                if (DateTime.Now > until)
                {
                    throw new TimeoutException(describe?.Invoke() ?? "condition not met");
                }
                await Task.Delay(50);
            }
        }

        #endregion
    }
}
