/*
 * Drives the self-employed invoice screens, a site's NFC checkpoint set-up and a customer's
 * managed sites through the running app. Each test checks view-model state, alerts and the
 * requests the fixture's server logged. Each test calls StartFresh and then stores the request-log
 * length in _since before signing in, so Recent and WaitForRequest see only that test's requests.
 * WaitUntil polls conditions on the main thread and fails with the current page and the shown
 * alerts on timeout. Controls are driven on the main thread by name, by row tap or by sending
 * clicks. Queued alert answers are set before the action that prompts.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using GalbeRio.CustomViews;
using GalbeRio.Helpers;
using GalbeRio.Stubs.Phone;
using GalbeRio.ViewModels.Checkpoint;
using GalbeRio.Views.Common;
using GalbeRio.Views.Common.ComplianceForm;
using GalbeRio.Views.Common.ComplianceForm.ViewModel;
using GalbeRio.Views.Common.CustomerSite;
using GalbeRio.Views.Common.Menu;
using GalbeRio.Views.Common.MyProfile.View;
using GalbeRio.Views.Common.SelfEmployed;
using GalbeRio.Views.Common.SelfEmployed.ViewModel;
using GalbeRio.Views.GenericView.TabbedViewBase;
using GalbeRio.Views.Manager;
using GalbeRio.Views.Manager.SiteCheckpoint.AddSiteCheckpointNFC;
using GalbeRio.Views.Manager.SiteCheckpoint.NFCSetupScan;
using GalbeRio.Views.Manager.SiteCheckpoint.SiteCheckpointList;
using GalbeRio.Views.Manager.SiteCheckpoint.UpdateCheckpointNFC;
using Plugin.NFC;
using Xamarin.Forms;
using Xunit;

using static GalbeRio.Tests.AppDriver;

namespace GalbeRio.Tests
{
    /// <summary>
    /// Self-employed invoices (list, generate for a period, detail), a site's checkpoint set-up
    /// (list, add an NFC tag, update) and a customer account's managed sites.
    /// </summary>
    [Collection("app")]
    public class SelfEmployedAndSitesTests
    {
        readonly AppFixture _app;
        readonly AppDriver _driver;
        /// <summary>
        /// Index into the shared request log where the current test began. It is set after
        /// StartFresh and before sign-in, so sign-in requests count as recent. If 40 requests were
        /// already logged, Recent returns entries from the 41st on.
        /// </summary>
        int _since;

        public SelfEmployedAndSitesTests(AppFixture app)
        {
            _app = app;
            _driver = new AppDriver(app);
        }

        [Fact]
        public async Task SelfEmployedInvoicesListAndShowAGeneratedInvoice()
        {
            var (tabs, _) = await OpenInvoices();
            var tabsViewModel = (TabbedViewBaseViewModel)tabs.BindingContext;
            var invoicesTab = tabsViewModel.TabbedViews.First(t => t.Name == "Invoices");
            // Switches to the Invoices tab through the tabbed view model's command.
            await _driver.OnMain(() => tabsViewModel.ChangeViewCommand.Execute(invoicesTab));
            var invoices = (InvoicesView)invoicesTab.ContentView;
            var viewModel = (InvoicesViewModel)invoices.BindingContext;
            // Waits until both invoices are loaded; they are expected with the higher number
            // first.
            await WaitUntil(() => viewModel.PayCyclesWithInvoices.Count == 2);
            Assert.Equal(new[] { "SS-0041", "SS-0040" }, viewModel.PayCyclesWithInvoices.Select(i => i.InvoiceNumber));
            Assert.False(viewModel.HasEmptyInvoice);

            // Each row opens its own invoice.
            foreach (var (row, invoiceId, sites, total) in new[] { (0, 9041, new[] { "Front Desk", "Car Park Patrol" }, 384.00m), (1, 9040, new[] { "Entrance Guard" }, 256.00m) })
            {
                // NotifyRowTapped simulates selecting the row at that index.
                await _driver.OnMain(() => invoices.FindByName<ListView>("InvoicesListView").NotifyRowTapped(row, null));
                var detail = await _driver.WaitForPage<SelfEmployedGeneratedInvoiceDetailPage>();
                var detailViewModel = (SelfEmployedGeneratedInvoiceDetailViewModel)detail.BindingContext;
                await WaitUntil(() => detailViewModel.SelfEmployedPaySheet != null && !detailViewModel.IsBusy);
                Assert.Equal(sites, detailViewModel.Shifts.Select(s => s.SiteName));
                Assert.Equal(total, detailViewModel.SelfEmployedPaySheet.TotalPayable);
                // Last picks the detail request sent for this row.
                Assert.Contains($"invoiceId={invoiceId}", Recent().Last(r => r.Path == "/employeeSelfEmployedInvoice/self-employed-invoice").Query);
                if (row == 0)
                {
                    // "View PDF" fetches the invoice's PDF and opens it.
                    await _driver.OnMain(() => Tap(detail.FindByName<Label>("ViewPdfLabel")));
                    // Waits for the PDF request and checks that it names the first invoice.
                    var pdf = await WaitForRequest("POST", "/employeeSelfEmployedInvoice/self-employed-invoice/pdf");
                    Assert.Equal(9041, pdf.GetProperty("InvoiceId").GetInt32());
                    // Waits until the PDF-open stub has recorded a file with the expected name.
                    await WaitUntil(() => PhonePdfSaveAndOpen.Opened.Any(f => f.EndsWith("Invoice Apr 01 - Apr 07 2024.pdf")));
                    // The saved file's text must begin with the PDF signature.
                    Assert.StartsWith("%PDF", System.IO.File.ReadAllText(PhonePdfSaveAndOpen.Opened.Last()));
                    // Waits for the busy flag to clear before leaving the page.
                    await WaitUntil(() => !detailViewModel.IsBusy);
                }
                // Pops the detail and waits to be back on the tabbed page before the next row is
                // tapped.
                await _driver.OnMain(() => detail.Navigation.PopAsync());
                await _driver.WaitForPage<TabbedViewBasePage>();
            }
            // The invoice-number request carries the self-employed worker's employee id.
            Assert.Contains("employeeId=205", Recent().First(r => r.Path == "/employeeSelfEmployedInvoice/paycycles/invoice-number").Query);
        }

        [Fact]
        public async Task SelfEmployedGeneratesAnInvoiceForAPeriod()
        {
            var (tabs, periods) = await OpenInvoices();
            var periodViewModel = (InvoicePeriodViewModel)periods.BindingContext;
            // Two pay periods are offered, the later one first.
            Assert.Equal(new[] { "Apr 15 - Apr 21 2024", "Apr 08 - Apr 14 2024" }, periodViewModel.PayPeriodCycles.Select(p => p.SelectionListDisplayText));
            var cycles = Recent().First(r => r.Path == "/employeeSelfEmployedInvoice/paycycles").Query;
            Assert.Contains("paycalendarId=4", cycles);

            // Row 0 is the later period, whose paysheet request start is checked below.
            var detail = await OpenPeriod(periods, 0);
            var viewModel = (SelfEmployedInvoiceDetailViewModel)detail.BindingContext;
            Assert.Equal(new[] { "Front Desk", "Entrance Guard" }, viewModel.Shifts.Select(s => s.SiteName));
            Assert.Equal(512.00m, viewModel.SelfEmployedPaySheet.TotalPayable);
            var asked = await WaitForRequest("POST", "/employeeSelfEmployedInvoice/paysheet/details");
            Assert.StartsWith("2024-04-15", asked.GetProperty("PeriodStart").GetString());

            // Generate shows the next invoice number; ticking the confirmation and approving
            // generates the invoice. The PDF offer is accepted.
            await _driver.OnMain(() => detail.FindByName<Button>("GenerateInvoiceButton").SendClicked());
            // The generation pop-up belongs to the detail page and is found there by name.
            var generation = detail.FindByName<InvoiceGenerationView>("InvoiceGenerationViewPopUp");
            var generationViewModel = (InvoiceGenerationViewModel)generation.BindingContext;
            await WaitUntil(() => generationViewModel.LastInvoiceNumber == "42");
            Assert.True(await _driver.OnMain(() => detail.FindByName<ContentView>("GenerationView").IsVisible));
            // Baseline for the reload of the invoices tab that is checked at the end.
            var beforeGenerate = Recent().Count(r => r.Path == "/employeeSelfEmployedInvoice/paycycles/invoice-number");
            // Queued for the PDF offer that follows a successful generation.
            _driver.Phone.Alerts.Answers.Enqueue("accept");
            await _driver.OnMain(() =>
            {
                // The box starts unset; a finger's tap ticks it.
                Tap((View)generation.FindByName<BindableCheckBox>("ConfirmationCheckBox").Content);
                // Confirms that the tap changed the box before approving.
                Assert.True(generation.FindByName<BindableCheckBox>("ConfirmationCheckBox").Checked);
                generation.FindByName<Button>("ApproveButton").SendClicked();
            });

            var generated = await WaitForRequest("POST", "/employeeSelfEmployedInvoice/generate-invoice");
            Assert.Equal(205, generated.GetProperty("EmployeeId").GetInt32());
            // The invoice is both generated for and generated by the same employee.
            Assert.Equal(205, generated.GetProperty("GeneratedById").GetInt32());
            Assert.Equal(4, generated.GetProperty("PayCalendarId").GetInt32());
            Assert.StartsWith("2024-04-21", generated.GetProperty("PeriodEnd").GetString());
            await _driver.WaitForAlert("Invoice Successfully created");
            // Accepting the offer requests the PDF of the newly generated invoice.
            var pdf = await WaitForRequest("POST", "/employeeSelfEmployedInvoice/self-employed-invoice/pdf");
            Assert.Equal(9042, pdf.GetProperty("InvoiceId").GetInt32());

            // The detail closes and the invoices tab reloads.
            await _driver.WaitForPage<TabbedViewBasePage>();
            // A further invoice-number request beyond the baseline shows that the invoices tab
            // reloaded.
            await WaitUntil(() => Recent().Count(r => r.Path == "/employeeSelfEmployedInvoice/paycycles/invoice-number") > beforeGenerate);
        }

        [Fact]
        public async Task InvoiceIsNotGeneratedWithoutTheConfirmationTicked()
        {
            var (_, periods) = await OpenInvoices();
            var detail = await OpenPeriod(periods, 1);

            await _driver.OnMain(() => detail.FindByName<Button>("GenerateInvoiceButton").SendClicked());
            var generation = detail.FindByName<InvoiceGenerationView>("InvoiceGenerationViewPopUp");
            // Approving without ticking the box must stop at the alert.
            await _driver.OnMain(() => generation.FindByName<Button>("ApproveButton").SendClicked());

            await _driver.WaitForAlert("Please tap the Confirmation Checkbox to continue.");
            // The detail page stays on top.
            Assert.Same(detail, await _driver.CurrentPage());
            Assert.DoesNotContain(Recent(), r => r.Path == "/employeeSelfEmployedInvoice/generate-invoice");
        }

        [Fact]
        public async Task SiteCheckpointsListAddAnNfcTagAndUpdate()
        {
            // Geolocation.Current is shared static state. It is saved here and replaced with a
            // fixed reading of 5 m accuracy for the new checkpoint. The finally block restores it
            // even when an assertion throws.
            var fix = Xamarin.Essentials.Geolocation.Current;
            Xamarin.Essentials.Geolocation.Current = new Xamarin.Essentials.Location(-33.8610, 151.2100) { Accuracy = 5 };
            try
            {
                await AddAndUpdateCheckpoints();
            }
            finally
            {
                Xamarin.Essentials.Geolocation.Current = fix;
            }
        }

        async Task AddAndUpdateCheckpoints()
        {
            var list = await OpenCheckpoints();
            // The list starts the GPS listener; a new checkpoint is placed at its reading.
            await WaitUntil(() => CachedData.Instance.MobilePositionGPS != null);
            var viewModel = (BaseCheckpointListViewModel)list.BindingContext;
            // The list order matters later: row 1 is the NFC checkpoint that gets updated, and row
            // 2 is the QR one used in another test.
            Assert.Equal(new[] { "Lobby Door", "Loading Bay", "Roof Access" }, viewModel.Checkpoints.Select(c => c.Name));
            Assert.Contains("positionId=301", Recent().Last(r => r.Path == "/api/v1/sitelocation/getsitelocations").Query);

            // Add: a name and a tag id are saved, then the tag held to the phone is written.
            var lists = Recent().Count(r => r.Path == "/api/v1/sitelocation/getsitelocations");
            // Activates the Add toolbar item the same way a tap would.
            await _driver.OnMain(() => ((IMenuItemController)list.ToolbarItems.First(t => t.Text == "Add")).Activate());
            var add = await _driver.WaitForPage<AddSiteCheckpointNFCPage>();
            await _driver.OnMain(() =>
            {
                add.FindByName<Entry>("CheckpointNameEntry").Text = "Service Lift";
                add.FindByName<Entry>("NfcTagIdEntry").Text = "04:77:88:99";
                add.FindByName<Button>("SaveButton").SendClicked();
            });
            // The body must carry the typed name, the site, the GPS latitude and the typed tag id.
            var saved = await WaitForRequest("POST", "/company/12/sitelocation/201");
            Assert.Equal("Service Lift", saved.GetProperty("LocationName").GetString());
            Assert.Equal(301, saved.GetProperty("SiteID").GetInt32());
            // Compared to 4 decimal places against the fixed reading set by the caller.
            Assert.Equal(-33.8610, saved.GetProperty("Latitude").GetDouble(), 4);
            Assert.Equal("04:77:88:99", saved.GetProperty("NFCDetail").GetProperty("SerialNumber").GetString());
            await _driver.WaitForPage<NFCSetupScanPage>();
            // A tag with the saved serial number is presented to the NFC stub while the scan page
            // waits.
            var tag = new NfcTag { SerialNumber = "04:77:88:99" };
            // The stub must accept the simulated tag.
            await _driver.OnMain(() => Assert.True(((NfcReader)CrossNFC.Current).SimulateTag(tag)));
            await _driver.WaitForAlert("Site Checkpoint successfully added.");
            // The tag is marked done by its NFC detail id, and the single record written onto the
            // tag carries 1404.
            Assert.Contains("nfcDetailID=1504", Recent().Last(r => r.Path == "/api/v1/nfc/updateistagdone").Query);
            Assert.Contains("1404", tag.Records.Single().Message);
            await _driver.WaitForPage<SiteCheckpointListPage>();
            // A list request beyond the baseline shows that the list reloaded after the add.
            await WaitUntil(() => Recent().Count(r => r.Path == "/api/v1/sitelocation/getsitelocations") > lists);

            // Update: a tapped NFC checkpoint is renamed and saved with its tag unchanged.
            await WaitUntil(() => viewModel.Checkpoints.Count == 3);
            // Row 1 is the NFC checkpoint; its existing tag id must be shown on the update page.
            await _driver.OnMain(() => list.FindByName<ListView>("CheckpointListView").NotifyRowTapped(1, null));
            var update = await _driver.WaitForPage<UpdateCheckpointNFCPage>();
            Assert.Equal("04:44:55:66", await _driver.OnMain(() => update.FindByName<Entry>("NfcTagIdEntry").Text));
            await _driver.OnMain(() =>
            {
                update.FindByName<Entry>("CheckpointNameEntry").Text = "Loading Bay North";
                update.FindByName<Button>("UpdateButton").SendClicked();
            });
            // The update is a PUT whose path adds the checkpoint id ahead of the same trailing id
            // used by the add.
            var updated = await WaitForRequest("PUT", "/company/12/sitelocation/1402/201");
            Assert.Equal("Loading Bay North", updated.GetProperty("LocationName").GetString());
            Assert.Equal("04:44:55:66", updated.GetProperty("NFCDetail").GetProperty("SerialNumber").GetString());
            await _driver.WaitForAlert("Site Checkpoint successfully updated.");
            await _driver.WaitForPage<SiteCheckpointListPage>();
        }

        [Fact]
        public async Task CheckpointNeedsANameAndAQrCheckpointIsNotSetUp()
        {
            var list = await OpenCheckpoints();

            // A QR checkpoint cannot be set up here.
            await _driver.OnMain(() => list.FindByName<ListView>("CheckpointListView").NotifyRowTapped(2, null));
            await _driver.WaitForAlert("Unable to Setup QR Checkpoint");
            // The list page stays on top.
            Assert.Same(list, await _driver.CurrentPage());

            // Saving without a name says so and sends nothing.
            await _driver.OnMain(() => ((IMenuItemController)list.ToolbarItems.First(t => t.Text == "Add")).Activate());
            var add = await _driver.WaitForPage<AddSiteCheckpointNFCPage>();
            await _driver.OnMain(() =>
            {
                // Only a tag id is filled in; the name is left empty.
                add.FindByName<Entry>("NfcTagIdEntry").Text = "04:77:88:99";
                add.FindByName<Button>("SaveButton").SendClicked();
            });
            await _driver.WaitForAlert("Provide Checkpoint Name.");
            // No POST was sent to any of the company's site-location paths.
            Assert.DoesNotContain(Recent(), r => r.Method == "POST" && r.Path.StartsWith("/company/12/sitelocation"));
        }

        [Fact]
        public async Task InvoiceIsGeneratedOnceAfterTheGenerationViewWasClosedAndOpenedAgain()
        {
            var (_, periods) = await OpenInvoices();
            var detail = await OpenPeriod(periods, 0);
            var generation = detail.FindByName<InvoiceGenerationView>("InvoiceGenerationViewPopUp");

            // Generate, Close, Generate again, then tick and approve once.
            await _driver.OnMain(() => detail.FindByName<Button>("GenerateInvoiceButton").SendClicked());
            // The Close button is found by its text among the pop-up's descendant buttons. Single
            // fails unless exactly one button matches.
            await _driver.OnMain(() => Descendants<Button>(generation).Single(b => b.Text == "Close").SendClicked());
            await _driver.OnMain(() => detail.FindByName<Button>("GenerateInvoiceButton").SendClicked());
            _driver.Phone.Alerts.Answers.Enqueue("accept");
            await _driver.OnMain(() =>
            {
                // Sets Checked directly instead of tapping, as the other generation test does.
                generation.FindByName<BindableCheckBox>("ConfirmationCheckBox").Checked = true;
                generation.FindByName<Button>("ApproveButton").SendClicked();
            });

            // The PDF request follows generation, so once it has been logged the generate request
            // is already in the log.
            await WaitForRequest("POST", "/employeeSelfEmployedInvoice/self-employed-invoice/pdf");
            // Exactly one generate request, even though the pop-up was opened twice.
            Assert.Single(Recent(), r => r.Path == "/employeeSelfEmployedInvoice/generate-invoice");
        }

        [Fact]
        public async Task CustomerAccountListsItsManagedSitesAndOpensASitesReports()
        {
            await _driver.StartFresh();
            _since = _app.Requests().Length;
            // Alert baseline, so the final check covers only alerts shown from here on.
            var alerts = _driver.Phone.Alerts.Shown.Count;
            var menu = await _driver.SignInToMenu("customer@example.test", "customer123");
            // For this account the incident register menu item opens the managed sites page.
            await _driver.OpenMenu(menu, MenuItemEnum.IncidentRegister);
            var page = await _driver.WaitForPage<CustomerManagedSitesPage>();
            var viewModel = (CustomerSiteViewModel)page.BindingContext;
            await WaitUntil(() => viewModel.Sites.Count == 2 && !viewModel.IsBusy);
            Assert.Equal(new[] { "Front Desk", "Car Park Patrol" }, viewModel.Sites.Select(s => s.Name));
            Assert.False(viewModel.IsEmptyViewVisible);
            Assert.Contains("employeeId=206", Recent().Last(r => r.Path == "/api/v1/company/customer/positions").Query);

            // Each site opens its incident reports: the user's own and all of the site's.
            foreach (var (row, siteId, reports) in new[] { (0, 301, new[] { "IR-9201" }), (1, 302, new string[0]) })
            {
                await _driver.OnMain(() => page.FindByName<ListView>("SitesListView").NotifyRowTapped(row, null));
                var tabs = await _driver.WaitForPage<TabbedViewBasePage>();
                var tabViews = ((TabbedViewBaseViewModel)tabs.BindingContext).TabbedViews.Select(t => t.ContentView).ToArray();
                // The first tab is the user's own report list; the site-wide list is found by its
                // type.
                Assert.IsType<IncidentReportListPage>(tabViews[0]);
                var siteReports = (SiteIncidentReportListViewModel)tabViews.OfType<SiteIncidentReportListPage>().Single().BindingContext;
                // Waits both for this site's paginated compliance request and for loading to end
                // before the list is read.
                await WaitUntil(() => Recent().Any(r => r.Path == "/api/v1/compliance/paginatedcompliancebyposition" && r.Query.Contains($"positionId={siteId}")) && !siteReports.IsBusy);
                // Compliances is read on the main thread.
                Assert.Equal(reports, await _driver.OnMain(() => siteReports.Compliances.Select(c => c.ComplianceReportId).ToArray()));
                Assert.Contains(Recent(), r => r.Path == "/api/v1/compliance/incidentreportbysitenotimeclock/paginated" && r.Query.Contains($"siteId={siteId}"));
                await _driver.OnMain(() => tabs.Navigation.PopAsync());
                await _driver.WaitForPage<CustomerManagedSitesPage>();
            }
            // Skip drops alerts shown before this test's sign-in, and the null check covers alerts
            // without a message.
            Assert.DoesNotContain(_driver.Phone.Alerts.Shown.Skip(alerts), a => a.Message != null && a.Message.Contains("Something has gone wrong"));
        }

        #region Helpers

        /// <summary>Signs in as the self-employed worker and opens My Profile's invoices.</summary>
        async Task<(TabbedViewBasePage, InvoicePeriodView)> OpenInvoices()
        {
            await _driver.StartFresh();
            // Starts the recent-request window before sign-in, so sign-in requests are included.
            _since = _app.Requests().Length;
            var menu = await _driver.SignInToMenu("selfemployed@example.test", "selfemployed123");
            await _driver.OpenMenu(menu, MenuItemEnum.MyProfile);
            var profile = await _driver.WaitForPage<MyProfilePage>();
            var label = _driver.Find<Label>(profile, "TimeSheetCellNameLabel");
            // For this account the profile cell reads Timesheets - Invoices, and tapping it opens
            // the tabbed invoices page.
            Assert.Equal("Timesheets - Invoices", await _driver.OnMain(() => label.Text));
            await _driver.OnMain(() => Tap(label));

            var tabs = await _driver.WaitForPage<TabbedViewBasePage>();
            // The Invoice Period tab's view is returned together with the tabs page, once its two
            // periods have loaded.
            var periods = (InvoicePeriodView)((TabbedViewBaseViewModel)tabs.BindingContext).TabbedViews.First(t => t.Name == "Invoice Period").ContentView;
            var viewModel = (InvoicePeriodViewModel)periods.BindingContext;
            await WaitUntil(() => viewModel.PayPeriodCycles.Count == 2 && !viewModel.IsBusy);
            return (tabs, periods);
        }

        /// <summary>Opens a pay period's invoice detail and waits until its data is loaded.</summary>
        async Task<SelfEmployedInvoiceDetailPage> OpenPeriod(InvoicePeriodView periods, int row)
        {
            await _driver.OnMain(() => periods.FindByName<ListView>("PayPeriodListView").NotifyRowTapped(row, null));
            var detail = await _driver.WaitForPage<SelfEmployedInvoiceDetailPage>();
            var viewModel = (SelfEmployedInvoiceDetailViewModel)detail.BindingContext;
            // Waits for data and for the busy flag to clear, so callers can read shifts and totals
            // at once.
            await WaitUntil(() => viewModel.HasData && !viewModel.IsBusy);
            return detail;
        }

        /// <summary>
        /// Signs in as the employee and goes My Profile, NFC Set Up, a location, its first site.
        /// </summary>
        async Task<SiteCheckpointListPage> OpenCheckpoints()
        {
            await _driver.StartFresh();
            _since = _app.Requests().Length;
            var menu = await _driver.SignInToMenu("employee@example.test", "employee123");
            await _driver.OpenMenu(menu, MenuItemEnum.MyProfile);
            var profile = await _driver.WaitForPage<MyProfilePage>();
            await _driver.OnMain(() => Tap(_driver.Find<Label>(profile, "NfcSetUpLabel")));

            var locations = await _driver.WaitForPage<LocationSelectPage>();
            // The location page's content is the list itself.
            var locationList = (ListView)locations.Content;
            // Waits until at least one location is listed before tapping row 0.
            await WaitUntil(() => locationList.ItemsSource != null && locationList.ItemsSource.Cast<object>().Any());
            await _driver.OnMain(() => locationList.NotifyRowTapped(0, null));
            // The sites page is recognised by its title.
            var sites = await WaitForPageTitled("Sites");
            await _driver.OnMain(() => ((ListView)((ContentPage)sites).Content).NotifyRowTapped(0, null));

            // Row 0 of the sites list leads to the checkpoint list, which is returned only after
            // its three checkpoints have loaded.
            var list = await _driver.WaitForPage<SiteCheckpointListPage>();
            var viewModel = (BaseCheckpointListViewModel)list.BindingContext;
            await WaitUntil(() => viewModel.Checkpoints.Count == 3 && !viewModel.IsBusy);
            return list;
        }

        async Task<Page> WaitForPageTitled(string title)
        {
            // The null-conditional covers the moment when no page is shown yet.
            await WaitUntil(() => _driver.Phone.CurrentPage?.Title == title);
            return await _driver.CurrentPage();
        }

        (string Method, string Path, string Query, JsonElement Body)[] Recent() => _app.Requests().Skip(_since).ToArray();

        /// <summary>
        /// Polls Recent for a request matching both method and path, then returns the body of the
        /// last match. Requests logged before _since never match.
        /// </summary>
        async Task<JsonElement> WaitForRequest(string method, string path)
        {
            await WaitUntil(() => Recent().Any(r => r.Method == method && r.Path == path));
            return Recent().Last(r => r.Method == method && r.Path == path).Body;
        }

        /// <summary>
        /// Checks the condition on the main thread every 50 ms, for up to 15 seconds by default.
        /// Unlike the Until in the profile tests it returns nothing, and it does not evaluate the
        /// condition again after the deadline.
        /// </summary>
        async Task WaitUntil(Func<bool> condition, int seconds = 15)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until)
            {
                if (await _driver.OnMain(condition))
                {
                    return;
                }
                await Task.Delay(50);
            }
            // Fails with the current page's type name and every alert shown so far, joined by
            // bars.
            Assert.Fail($"condition not met; page {(await _driver.CurrentPage())?.GetType().Name}; alerts: {string.Join(" | ", _driver.Phone.Alerts.Shown.Select(a => a.ToString()))}");
        }

        #endregion
    }
}
