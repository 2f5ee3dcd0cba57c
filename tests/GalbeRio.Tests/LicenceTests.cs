/*
 * Drives the running app through AppDriver to check the licence and renewal screens end to end
 * against the fixture's server. It reads the server's request log to see what each action sent.
 * Employee tests sign in fresh, open the licence list, the profile's renewals or the compliance
 * list's Add sheet, fill the form, attach a photo through the stubbed picker, and check the fields
 * and files of the submitted body. Manager tests open the staff licence list and check which
 * statusFilter values the status filter sends. Every UI read and action runs through
 * _driver.OnMain, and Until polls a value there until a check passes or its time runs out.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.Renewal;
using GalbeRio.CustomViews;
using GalbeRio.Helpers;
using GalbeRio.Stubs.Phone;
using GalbeRio.ViewModels;
using GalbeRio.Views.Common.ComplianceRenewal;
using GalbeRio.Views.Common.Menu;
using GalbeRio.Views.Common.MyProfile.View;
using GalbeRio.Views.Employee.SecurityLicenseRenewal;
using GalbeRio.Views.Manager.SecurityLicense;
using Xamarin.Forms;
using Xunit;

using static GalbeRio.Tests.AppDriver;

namespace GalbeRio.Tests
{
    /// <summary>
    /// The xUnit collection "app" shares one AppFixture across these classes, so their tests run
    /// one after another against the same app and server, never in parallel.
    /// </summary>
    [Collection("app")]
    public class LicenceTests
    {
        /// <summary>
        /// The shared fixture; its Requests() log is counted before an action and searched after
        /// it, and it holds requests from earlier tests too.
        /// </summary>
        readonly AppFixture _app;
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own driver over
        /// the shared fixture.
        /// </summary>
        readonly AppDriver _driver;

        public LicenceTests(AppFixture app)
        {
            _app = app;
            _driver = new AppDriver(app);
        }

        [Fact]
        public async Task EmployeeListsViewsAndSubmitsLicences()
        {
            // Each test starts from a fresh employee sign-in, so it does not depend on where an
            // earlier test left the app.
            var menu = await SignInFresh();
            await _driver.OpenMenu(menu, MenuItemEnum.Licenses);
            var page = await _driver.WaitForPage<LicensesPage>();
            var list = _driver.Find<ListView>(page, "ItemsListView");
            // ItemsSource is only known as IEnumerable, so it is cast here; Until re-reads it
            // because the list fills asynchronously after the page appears, and it waits for both
            // licences.
            var licences = await Until(() => ((IEnumerable)list.ItemsSource).Cast<SecurityLicense>().ToArray(), l => l.Length == 2);
            Assert.Equal(new[] { "VIC Licence", "NSW Licence" }, licences.Select(l => l.DisplayDescription));
            // Pairs each row index with the licence number its display page must show; the loop
            // taps row 0, then row 1, returning to the list each time.
            foreach (var (row, number) in new[] { (0, "VIC-883211"), (1, "NSW-100245") })
            {
                // Raises the ListView's row tap on the main thread as a user tap would; no cell is
                // passed.
                await _driver.OnMain(() => list.NotifyRowTapped(row, null));
                var display = await _driver.WaitForPage<LicenseItemDisplayPage>();
                Assert.Equal(number, ((LicenseItemDisplayViewModel)display.BindingContext).SecurityLicense.LicenseNumber);
                await _driver.OnMain(() => display.Navigation.PopAsync());
                // Waiting for the list page again ensures the pop has finished before the next row
                // is tapped.
                await _driver.WaitForPage<LicensesPage>();
            }

            // A new licence is added from the compliance list the menu opens.
            var compliance = await OpenComplianceAndAdd(menu, "Security Licence");
            // The Add sheet answer "Security Licence" leads to the licence form.
            var item = await _driver.WaitForPage<LicenseItemPage>();
            await _driver.OnMain(() =>
            {
                // The controls are found by name and set on the main thread, as typing would set
                // them; the body checks below look for the same values.
                _driver.Find<Entry>(item, "StateEntry").Text = "QLD";
                _driver.Find<Entry>(item, "LicenceEntry").Text = "QLD-445566";
                _driver.Find<DatePicker>(item, "customDatePicker").Date = new DateTime(2027, 3, 31);
            });
            await AddPhoto(item);
            // The compliance list loads counted before submitting, so the last wait can tell the
            // reload this submit causes from earlier loads.
            var loads = _app.Requests().Count(r => r.Path == "/api/v1/selfservice/compliancelist");
            await _driver.OnMain(() => _driver.Find<Button>(item, "SubmitButton").Command.Execute(null));
            await _driver.WaitForPage<ComplianceRenewalListPage>();
            // Last takes the newest submit, because earlier tests may have posted to the same path
            // in the shared log.
            var sent = _app.Requests().Last(r => r.Path == "/api/v1/selfservice/submit_security_license").Body;
            // Exactly one file is expected: the photo AddPhoto attached.
            Assert.Single(sent.GetProperty("files").EnumerateArray());
            // Each field value is a string, some holding serialized JSON. Joining them lets the
            // asserts find a property such as "LicenseNumber":"QLD-445566" in whichever field it
            // sits.
            var form = string.Join(" ", sent.GetProperty("fields").EnumerateObject().Select(f => f.Value.GetString()));
            Assert.Contains("\"LicenseNumber\":\"QLD-445566\"", form);
            Assert.Contains("\"State\":\"QLD\"", form);
            Assert.Contains("2027-03-31", form);
            // After submit the app returns to the compliance list and loads it again; this waits
            // until the load count exceeds the count taken before submit.
            await Until(() => _app.Requests().Count(r => r.Path == "/api/v1/selfservice/compliancelist"), c => c > loads);
        }

        [Fact]
        public async Task EmployeeListsViewsAndSubmitsRenewals()
        {
            var menu = await SignInFresh();
            await _driver.OpenMenu(menu, MenuItemEnum.MyProfile);
            var profile = await _driver.WaitForPage<MyProfilePage>();
            // Tap comes from AppDriver through the using static import.
            await _driver.OnMain(() => Tap(_driver.Find<Label>(profile, "RenewalsLabel")));
            var page = await _driver.WaitForPage<RenewalsPage>();
            var list = _driver.Find<ListView>(page, "ItemsListView");
            var renewals = await Until(() => ((IEnumerable)list.ItemsSource).Cast<EmployeeRenewal>().ToArray(), r => r.Length == 2);
            Assert.Equal(new[] { "First Aid Certificate", "Working With Children Check" }, renewals.Select(r => r.Description));
            // Row 1 is the second renewal, whose reference number the display page must show.
            await _driver.OnMain(() => list.NotifyRowTapped(1, null));
            var display = await _driver.WaitForPage<RenewalItemDisplayPage>();
            Assert.Equal("WWC-7781", ((RenewalItemDisplayViewModel)display.BindingContext).EmployeeRenewal.ReferenceNumber);

            // A new renewal is added from the compliance list; its type comes from the server's
            // licence renewal types, and one already requested is refused.
            await OpenComplianceAndAdd(menu, "Compliance");
            var item = await _driver.WaitForPage<RenewalItemPage>();
            await _driver.OnMain(() => Tap(_driver.Find<Label>(item, "DescriptionLabel")));
            var types = await _driver.WaitForPage<SelectionListViewPage>();
            // The type list fills from the renewal types loaded with the compliance list; Until
            // waits for any names before all three are compared.
            var names = await Until(() => ((IEnumerable)types.MyListView.ItemsSource).Cast<BaseSelectionModel>().Select(t => t.SelectionListDisplayText).ToArray(), n => n.Length > 0);
            Assert.Equal(new[] { "First Aid Certificate", "Responsible Service of Alcohol", "Working With Children Check" }, names);
            // Row 1 picks the second type; the form sent below must carry it as RenewalID 7.
            await _driver.OnMain(() => types.MyListView.NotifyRowTapped(1, null));
            await _driver.WaitForPage<RenewalItemPage>();
            await _driver.OnMain(() =>
            {
                _driver.Find<Entry>(item, "ReferenceEntry").Text = "RSA-90210";
                _driver.Find<DatePicker>(item, "customDatePicker").Date = new DateTime(2027, 6, 30);
            });
            await AddPhoto(item);
            // The renewal page's Save is clicked with SendClicked, while the licence page's Submit
            // has its Command executed.
            await _driver.OnMain(() => _driver.Find<Button>(item, "SaveButton").SendClicked());
            await _driver.WaitForPage<ComplianceRenewalListPage>();
            var form = string.Join(" ", _app.Requests().Last(r => r.Path == "/api/v1/selfservice/submit_renewal").Body.GetProperty("fields").EnumerateObject().Select(f => f.Value.GetString()));
            // RenewalID is matched as a bare number, not a quoted string.
            Assert.Contains("\"RenewalID\":7", form);
            Assert.Contains("\"ReferenceNumber\":\"RSA-90210\"", form);
        }

        [Fact]
        public async Task LicenceWithoutNumberOrAttachmentShowsTheMessageAndSendsNothing()
        {
            var menu = await SignInFresh();
            await OpenComplianceAndAdd(menu, "Security Licence");
            var item = await _driver.WaitForPage<LicenseItemPage>();
            // The submit count is taken before both attempts, so the final assert covers both.
            var sentBefore = _app.Requests().Count(r => r.Path == "/api/v1/selfservice/submit_security_license");
            // With nothing filled in, the first refusal is for the missing reference number.
            await _driver.OnMain(() => _driver.Find<Button>(item, "SubmitButton").Command.Execute(null));
            await _driver.WaitForAlert("Reference number is required.");

            await _driver.OnMain(() =>
            {
                // Number and expiry date are now filled but no photo is added, so the next refusal
                // is for the attachment.
                _driver.Find<Entry>(item, "LicenceEntry").Text = "QLD-445566";
                _driver.Find<DatePicker>(item, "customDatePicker").Date = new DateTime(2027, 3, 31);
                _driver.Find<Button>(item, "SubmitButton").Command.Execute(null);
            });
            await _driver.WaitForAlert("Attachment is required.");
            // An unchanged count shows neither attempt reached the server, and the form page is
            // still the one shown.
            Assert.Equal(sentBefore, _app.Requests().Count(r => r.Path == "/api/v1/selfservice/submit_security_license"));
            Assert.IsType<LicenseItemPage>(await _driver.CurrentPage());
        }

        [Fact]
        public async Task ManagerListsStaffLicencesAndFiltersThemByStatus()
        {
            var page = await OpenManagerLicences();
            var list = _driver.Find<ListView>(page, "LicenceListView");
            // Waits for all four staff licences before the list is compared in order.
            var all = await Until(() => LicenceNumbers(list), n => n.Length == 4);
            Assert.Equal(new[] { "VIC-883211", "NSW-552310", "VIC-663018", "QLD-771904" }, all);
            // The first load asks for statusFilter 1 alone, which the All chip stands for.
            Assert.Equal(new[] { "1" }, LastStatusFilter());

            // Picking Critical turns All off, so only Critical is asked for.
            var filter = await OpenFilter(page);
            await _driver.OnMain(() => Tap(Chip(filter, "Critical")));
            await _driver.OnMain(() => filter.FindByName<Button>("ApplyButton").SendClicked());
            var critical = await Until(() => LicenceNumbers(list), n => n.Length == 2);
            Assert.Equal(new[] { "NSW-552310", "VIC-663018" }, critical);
            // Critical is sent as 5, and All is no longer in the query.
            Assert.Equal(new[] { "5" }, LastStatusFilter());
            // Applying removes the filter view from the page's ParentContainer grid.
            Assert.Empty(await _driver.OnMain(() => _driver.Find<Grid>(page, "ParentContainer").Children.OfType<SecurityLicenseStatusFilterContentView>().ToArray()));
        }

        [Fact]
        public async Task ManagerTurningOffEveryStatusListsAllAgain()
        {
            var page = await OpenManagerLicences();
            var list = _driver.Find<ListView>(page, "LicenceListView");
            await Until(() => LicenceNumbers(list), n => n.Length == 4);
            // The list shows the same four licences before and after, so only a new request in the
            // log shows the apply took effect.
            var loads = _app.Requests().Count(r => r.Path == "/securitylicense/getbycompanyId");

            // All is the only status on; tapping it off leaves none, and the filter turns All on again.
            var filter = await OpenFilter(page);
            await _driver.OnMain(() => Tap(Chip(filter, "All")));
            await _driver.OnMain(() => filter.FindByName<Button>("ApplyButton").SendClicked());
            // Waits for the reload caused by Apply before reading its query.
            await Until(() => _app.Requests().Count(r => r.Path == "/securitylicense/getbycompanyId"), c => c > loads);
            Assert.Equal(new[] { "1" }, LastStatusFilter());
            Assert.Equal(4, (await Until(() => LicenceNumbers(list), n => n.Length == 4)).Length);
        }

        /// <summary>
        /// Same as SignInFresh but with the manager's credentials, ending on the manager's licence
        /// list.
        /// </summary>
        async Task<SecurityLicenseListPage> OpenManagerLicences()
        {
            await _driver.OnMain(() => UserDefaultsManager.IsFirstInstall = true);
            await _driver.StartFresh();
            var menu = await _driver.SignInToMenu("manager@example.test", "manager123");
            await _driver.OpenMenu(menu, MenuItemEnum.Licenses);
            return await _driver.WaitForPage<SecurityLicenseListPage>();
        }

        async Task<SecurityLicenseStatusFilterContentView> OpenFilter(SecurityLicenseListPage page)
        {
            // IMenuItemController.Activate raises the toolbar item as a tap would; Single throws
            // unless exactly one item is titled Filter.
            await _driver.OnMain(() => ((IMenuItemController)page.ToolbarItems.Single(t => t.Text == "Filter")).Activate());
            // Single also requires exactly one filter view in the grid.
            return await _driver.OnMain(() => _driver.Find<Grid>(page, "ParentContainer").Children.OfType<SecurityLicenseStatusFilterContentView>().Single());
        }

        /// <summary>
        /// Finds a status chip in the filter's TabGrid by its text; Single throws if none or
        /// several match.
        /// </summary>
        static SelectionContentView Chip(SecurityLicenseStatusFilterContentView filter, string status) => filter.FindByName<Grid>("TabGrid").Children.OfType<SelectionContentView>().Single(c => c.Text == status);

        /// <summary>
        /// Reads the licence numbers the manager list currently shows, in list order.
        /// </summary>
        static string[] LicenceNumbers(ListView list) => ((IEnumerable)list.ItemsSource).Cast<EmployeeSecurityLicense>().Select(l => l.LicenseNumber).ToArray();

        /// <summary>
        /// Returns each statusFilter value in the newest getbycompanyId query, in order. For
        /// example statusFilter=1&amp;statusFilter=5 gives "1" and "5", and a query without it
        /// gives an empty array.
        /// </summary>
        string[] LastStatusFilter()
        {
            var query = _app.Requests().Last(r => r.Path == "/securitylicense/getbycompanyId").Query;
            return Regex.Matches(query, "statusFilter=([^&]*)").Select(m => m.Groups[1].Value).ToArray();
        }

        async Task<RootPageMaster> SignInFresh()
        {
            // StartFresh keeps IsFirstInstall, which an earlier sign-in of the run cleared; without
            // it the permission page that SignInToMenu passes is not shown.
            await _driver.OnMain(() => UserDefaultsManager.IsFirstInstall = true);
            // StartFresh and SignInToMenu are AppDriver helpers; they must run in this order so
            // sign-in begins from the fresh start.
            await _driver.StartFresh();
            return await _driver.SignInToMenu("employee@example.test", "employee123");
        }

        /// <summary>Opens the compliance list from the menu and picks an entry of its Add sheet.</summary>
        async Task<ComplianceRenewalListPage> OpenComplianceAndAdd(RootPageMaster menu, string option)
        {
            // The compliances loads are counted before the menu is opened, so the wait below sees
            // this page's own load, not one from an earlier test.
            var typeLoads = _app.Requests().Count(r => r.Path == "/api/v1/selfservice/compliances");
            await _driver.OpenMenu(menu, MenuItemEnum.GuardCompliance);
            var compliance = await _driver.WaitForPage<ComplianceRenewalListPage>();
            // The list has loaded, and with it the renewal types the new renewal offers.
            await Until(() => _app.Requests().Count(r => r.Path == "/api/v1/selfservice/compliances"), c => c > typeLoads);
            // The list must also have finished loading, shown by IsBusy going false, before Add is
            // used.
            await Until(() => ((ComplianceRenewalListViewModel)compliance.BindingContext).IsBusy, busy => !busy);
            // The stubbed alerts answer the Add action sheet from this queue, so the option is
            // queued before Activate opens the sheet.
            _driver.Phone.Alerts.Answers.Enqueue(option);
            await _driver.OnMain(() => ((IMenuItemController)compliance.ToolbarItems.Single(t => t.Text == "Add")).Activate());
            return compliance;
        }

        /// <summary>
        /// Adds a photo the way a user picking from the gallery would: a file for the stub picker,
        /// "Gallery" queued for the source sheet, then the page's add-photo button.
        /// </summary>
        async Task AddPhoto(Page item)
        {
            // A new GUID in the name keeps each run's file apart in the temp folder.
            var file = Path.Combine(Path.GetTempPath(), $"galberio-photo-{Guid.NewGuid():N}.jpg");
            File.WriteAllBytes(file, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0, 0x10, 0x4A, 0x46, 0x49, 0x46, 0, 1, 0xFF, 0xD9 });
            // PictureFile is static on the stub picker, so it is cleared at the end so that no
            // later picker reuses this file.
            PhoneImagePicker.PictureFile = file;
            _driver.Phone.Alerts.Answers.Enqueue("Gallery");
            // The licence and renewal pages bind different view-model types, so Attachments is
            // read by reflection; the cast requires a collection of ComplianceRenewalAttachment.
            var attachments = (System.Collections.Generic.ICollection<GalbeRio.Common.Models.ComplianceRenewal.ComplianceRenewalAttachment>)item.BindingContext.GetType().GetProperty("Attachments").GetValue(item.BindingContext);
            var before = attachments.Count;
            await _driver.OnMain(() => _driver.Find<Button>(item, "AddPhotoButton").Command.Execute(null));
            // Success is one attachment more than before, however many were already there.
            await Until(() => attachments.Count, c => c == before + 1);
            PhoneImagePicker.PictureFile = null;
        }

        /// <summary>Reads a value on the main thread until it passes the check.</summary>
        async Task<T> Until<T>(Func<T> read, Func<T, bool> check, int seconds = 20)
        {
            // A deadline of the given seconds from now, 20 by default.
            var until = DateTime.Now.AddSeconds(seconds);
            while (true)
            {
                var value = await _driver.OnMain(read);
                // Returns on success, and also at the deadline, where the assert then fails with
                // the last value read, for example "still 3" while waiting for a count above 3.
                if (check(value) || DateTime.Now > until)
                {
                    Assert.True(check(value), $"still {value}");
                    return value;
                }
                // Polls every 50 ms.
                await Task.Delay(50);
            }
        }
    }
}
