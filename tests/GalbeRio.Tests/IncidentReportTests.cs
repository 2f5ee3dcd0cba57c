/*
 * Drives incident reports end to end: an employee picks site, position and template and fills in a
 * question form, and a manager lists, edits, approves and filters reports. OpenNewReport and
 * OpenManagerList walk the menu to those pages, and the manager's menu is kept in _menu so that a
 * test signs in only once. Answers are typed into the question cells found by title. SentReport
 * then pulls the compliance JSON out of the upload logged after a given request count. Some tests
 * seed the phone's cached reports or swap the server's reply to show how failed uploads merge into
 * the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using GalbeRio.Views.Common.ComplianceForm;
using GalbeRio.Views.Common.ComplianceForm.Cell.CellViewModel;
using GalbeRio.Views.Common.ComplianceForm.ViewModel;
using GalbeRio.Views.Common.Menu;
using Xamarin.Forms;
using Xunit;

using static GalbeRio.Tests.AppDriver;

namespace GalbeRio.Tests
{
    [Collection("app")]
    public class IncidentReportTests
    {
        readonly AppFixture _app;
        readonly AppDriver _driver;

        public IncidentReportTests(AppFixture app)
        {
            _app = app;
            _driver = new AppDriver(app);
        }

        [Fact]
        public async Task EmployeeFillsInAndSubmitsAReportFromATemplate()
        {
            // Site, position and template are row indexes on the three selection pages.
            var page = await OpenNewReport("employee@example.test", "employee123", site: 0, position: 0, template: 0);
            var cells = await QuestionCells(page);

            var picture = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "galberio-incident-photo.jpg");
            // Writes a small picture file to the temp folder, which the image picker stub then
            // hands back as the taken photo.
            System.IO.File.WriteAllBytes(picture, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 4 });
            Stubs.Phone.PhoneImagePicker.PictureFile = picture;
            // The two queued answers are taken in order by the two prompts that adding a photo
            // raises, choosing an image and then the camera.
            _driver.Phone.Alerts.Answers.Enqueue("Image");
            _driver.Phone.Alerts.Answers.Enqueue("Camera");
            await _driver.OnMain(() =>
            {
                Descendant<Entry>(cells["What happened?"]).Text = "Broken window at the front gate";
                Descendant<Editor>(cells["Action taken"]).Text = "Area taped off";
                Descendant<DatePicker>(cells["Date of incident"]).Date = new DateTime(2024, 3, 14);
                Descendant<TimePicker>(cells["Time of incident"]).Time = new TimeSpan(22, 15, 0);
                // Severity takes one choice, while services takes several, so two service labels
                // are tapped and both are sent, in tap order.
                Tap(Descendants<Label>(cells["Severity"]).First(l => l.Text == "High"));
                Tap(Descendants<Label>(cells["Services called"]).First(l => l.Text == "Police"));
                Tap(Descendants<Label>(cells["Services called"]).First(l => l.Text == "Fire brigade"));
                Descendant<SignaturePad.Forms.SignaturePadCanvasView>(cells["Signature"]).AddStroke(new[] { new Point(1, 1), new Point(40, 20) });
                // Tapping "+" once makes the people-involved answer "1".
                Tap(Descendants<Label>(cells["People involved"]).First(l => l.Text == "+"));
                // Tapping the location cell opens a selection page; its row 1 becomes the answer
                // "Car park level 2".
                Tap(Descendants<Label>(cells["Where on site"]).First(l => l.Text == "Tap to add item"));
            });
            var checkpoints = await _driver.WaitForPage<ComplianceSelectionPage>();
            await TapRow(checkpoints, "OptionsListView", 1);
            await _driver.WaitForPage<AddCompliancePage>();
            // The photo cell is tapped only after the location page has closed, so the queued
            // prompt answers go to the photo.
            await _driver.OnMain(() => Tap(Descendants<Label>(cells["Photos"]).First(l => l.Text == "Tap to add item")));
            var photos = (PhotoCellViewModel)cells["Photos"].BindingContext;
            // Waits for the photo upload to succeed, so the submitted answer holds the uploaded
            // path beginning "files/".
            await Until(() => photos.Question.Answers.Any(a => a.IsUploadSuccess == true));

            // Only requests logged after this count belong to the submit.
            var start = _app.Requests().Length;
            await _driver.OnMain(() => _driver.Find<Button>(page, "SubmitButton").SendClicked());

            var compliance = await SentReport("POST", start);
            Assert.Equal("submit", compliance.GetProperty("Status").GetString());
            Assert.Equal(41, compliance.GetProperty("PositionID").GetInt32());
            Assert.Equal(new[] { "Broken window at the front gate" }, AnswerValues(compliance, 601));
            // The date picker's day is sent with a zero time, and the time picker's value is sent
            // as hours and minutes.
            Assert.Equal(new[] { "2024-03-14T00:00:00" }, AnswerValues(compliance, 602));
            Assert.Equal(new[] { "22:15" }, AnswerValues(compliance, 603));
            Assert.Equal(new[] { "High" }, AnswerValues(compliance, 604));
            Assert.Equal(new[] { "Police", "Fire brigade" }, AnswerValues(compliance, 605));
            Assert.StartsWith("files/", AnswerValues(compliance, 606).Single());
            // The signature answer is the literal "Signature", while the drawing itself is sent as
            // a file whose name starts with its question id, 607.
            Assert.Equal(new[] { "Signature" }, AnswerValues(compliance, 607));
            Assert.Equal(new[] { "Car park level 2" }, AnswerValues(compliance, 608));
            Assert.Equal(new[] { "1" }, AnswerValues(compliance, 609));
            Assert.Equal(new[] { "Area taped off" }, AnswerValues(compliance, 610));
            Assert.Contains(_app.Requests().Skip(start), r => r.Path == "/api/v4/compliance/incidentreport"
                && r.Body.GetProperty("files").EnumerateArray().Any(f => f.GetProperty("fileName").GetString().StartsWith("607_")));
            // After the submit the app returns to the template list.
            await _driver.WaitForPage<ComplianceTemplateListPage>();
        }

        [Fact]
        public async Task SubmitNeedsTheRequiredAnswersButADraftDoesNot()
        {
            // Site row 1 gives position 43, which the draft carries.
            var page = await OpenNewReport("employee@example.test", "employee123", site: 1, position: 0, template: 0);
            await QuestionCells(page);
            var start = _app.Requests().Length;

            await _driver.OnMain(() => _driver.Find<Button>(page, "SubmitButton").SendClicked());
            // Submitting with required answers empty shows the alert and logs no submit request.
            await _driver.WaitForAlert(Common.Constants.LOADING_INCIDENT_REQUIRED_FIELDS);
            // The pause gives a stray upload time to appear in the log before its absence is
            // asserted.
            await Task.Delay(500);
            Assert.DoesNotContain(_app.Requests().Skip(start), r => r.Path == "/api/v4/compliance/incidentreport");

            // A draft skips the required-answer check and is sent with status "draft".
            await _driver.OnMain(() => _driver.Find<Button>(page, "SaveDraftButton").SendClicked());
            var draft = await SentReport("POST", start);
            Assert.Equal("draft", draft.GetProperty("Status").GetString());
            Assert.Equal(43, draft.GetProperty("PositionID").GetInt32());
        }

        [Fact]
        public async Task AFailedTemplateLoadFreesTheForm()
        {
            // Serves a failing response for template 501 while the form opens, so the form must
            // leave its busy state after the failed load.
            using (DataFile("GET/api/v1/incidentreport/formtemplate@formTemplateId=501.json", "{ \"$status\": 500 }"))
            {
                var start = _app.Requests().Length;
                var page = await OpenNewReport("employee@example.test", "employee123", site: 0, position: 0, template: 0);
                var viewModel = (AddComplianceViewModel)page.BindingContext;
                // Waits for the template request first, so the busy check below follows the
                // failure and not the time before the load.
                await Until(() => _app.Requests().Skip(start).Any(r => r.Path == "/api/v1/incidentreport/formtemplate" && r.Query.Contains("formTemplateId=501")));
                await Until(() => !viewModel.IsBusy);
            }
        }

        [Fact]
        public async Task ManagerListAsksForTheNextPageAfterTwentyServerReportsWithCachedOnesMergedIn()
        {
            // Signs in here and keeps the menu in _menu, so OpenManagerList reuses this session
            // instead of starting fresh.
            await StartFresh();
            _menu = await _driver.SignInToMenu("manager@example.test", "manager123");
            // Two reports failed to upload on this phone: a new one, and an update of a listed one.
            var failed = Common.Models.ComplianceForm.IncidentReporUploadStatus.Failed;
            // A failed new report with no ComplianceID, which only the phone holds.
            await Helpers.CachedData.Instance.CachedIncidentReport.AddOrUpdateIncidentReport(new Common.Models.ComplianceForm.Compliance { NotificationID = 71, ComplianceFormTemplateId = 501, Title = "Offline report", UploadStatus = failed });
            // A failed update of report 9201, which is also on the served page.
            await Helpers.CachedData.Instance.CachedIncidentReport.AddOrUpdateIncidentReport(new Common.Models.ComplianceForm.Compliance { NotificationID = 72, ComplianceID = 9201, ComplianceFormTemplateId = 501, Title = "Report 9201", UploadStatus = failed });
            // Builds a full page of twenty server reports, ids 9201 to 9220.
            var serverPage = string.Join(",", Enumerable.Range(9201, 20).Select(id => $"{{ \"complianceID\": {id}, \"complianceFormTemplateId\": 501, \"title\": \"Report {id}\", \"status\": \"submit\", \"positionID\": 41, \"employeeID\": 201, \"dateCreated\": \"2024-03-01T08:00:00\" }}"));
            using (await ServerAnswers("/company/12/incidentreport/getpaged", "{ \"data\": [" + serverPage + "], \"errors\": [] }"))
            {
                var list = await OpenManagerList();
                // Twenty served reports plus the phone-only report make 21 rows; the cached update
                // of 9201 is merged into its listed row rather than added.
                await ListedReports(list, 21);
                var viewModel = (ManagerIncidentReportSiteViewModel)list.BindingContext;
                var start = _app.Requests().Length;

                // OnMain returns the task of ScrolledToEndAsync, hence the double await; true
                // means a next page was asked for.
                Assert.True(await await _driver.OnMain(() => viewModel.IncidentReports.ScrolledToEndAsync()));
                // The next page is asked for after the last server id, 9220, and not after the
                // phone-only report.
                Assert.Contains(_app.Requests().Skip(start), r => r.Path == "/company/12/incidentreport/getpaged" && r.Query.Contains("ReferenceId=9220"));
            }
        }

        [Fact]
        public async Task ManagerUpdatesAReportOfflineThenRetriesItFromTheList()
        {
            var list = await OpenManagerList();
            var reports = await ListedReports(list, 2);
            Assert.Equal(new[] { "Incident Report", "Property Damage" }, reports.Select(r => r.IncidentReport.Title));

            var start = _app.Requests().Length;
            try
            {
                // The phone goes offline just before the submit, so the update fails and is
                // cached.
                await EditAndSubmit(list, 0, "Broken window, glazier called", offline: true);
                await Until(() => Stubs.Phone.PhoneNotifications.Shown.Any(n => n.Contains("Failed Update:Incident Report")));
            }
            finally
            {
                // Network access is restored even when the test fails, since the static setting
                // would otherwise leave later tests offline.
                Xamarin.Essentials.Connectivity.NetworkAccess = Xamarin.Essentials.NetworkAccess.Internet;
            }
            Assert.DoesNotContain(_app.Requests().Skip(start), r => r.Path == "/api/v4/compliance/incidentreport");

            // Back on the list, the cached report heads it as failed and opens again for a retry.
            var cached = await Helpers.CachedData.Instance.CachedIncidentReport.Reports(GalbeRio.Helpers.ReportType.All);
            Assert.Equal(Common.Models.ComplianceForm.IncidentReporUploadStatus.Failed, cached.Single(c => c.ComplianceID == 9101).UploadStatus);
            list = await OpenManagerList();
            reports = await ListedReports(list, 2);
            // The cached report heads the list and shows the update status message.
            Assert.Equal(9101, reports[0].IncidentReport.ComplianceID);
            Assert.Equal(Common.Constants.INCIDENT_REPORT_UPLOAD_UPDATE_REPORT_STATUS, reports[0].IncidentReport.UploadAndStatusMessage);

            start = _app.Requests().Length;
            // No new text: the retry sends the edit cached while offline.
            await EditAndSubmit(list, 0, null, offline: false);
            var compliance = await SentReport("PUT", start);
            Assert.Equal(9101, compliance.GetProperty("ComplianceID").GetInt32());
            // ModifiedBy is the manager, 202, and the unedited severity answer is still sent.
            Assert.Equal(202, compliance.GetProperty("ModifiedBy").GetInt32());
            Assert.Equal(new[] { "Broken window, glazier called" }, AnswerValues(compliance, 601));
            Assert.Equal(new[] { "High" }, AnswerValues(compliance, 604));
        }

        [Fact]
        public async Task ACachedEditTheServerAlreadyHoldsStaysListed()
        {
            // The manager's edit of 9101 reached the server, but its reply was lost, so the phone
            // still holds the edit as failed.
            var edited = new DateTime(2030, 3, 11, 9, 15, 0);
            await StartFresh();
            _menu = await _driver.SignInToMenu("manager@example.test", "manager123");
            await Helpers.CachedData.Instance.CachedIncidentReport.AddOrUpdateIncidentReport(new Common.Models.ComplianceForm.Compliance
            {
                ComplianceID = 9101, ComplianceFormTemplateId = 501, Title = "Incident Report", NotificationID = 5151,
                ModifiedBy = 202, ModifiedDate = edited, DateCreated = edited,
                UploadStatus = Common.Models.ComplianceForm.IncidentReporUploadStatus.Failed,
            });
            using (await ServerAnswers("/company/12/incidentreport/getpaged", @"{ ""data"": [
                { ""complianceID"": 9101, ""complianceFormTemplateId"": 501, ""title"": ""Incident Report"", ""status"": ""submit"", ""employeeID"": 201, ""dateCreated"": ""2024-03-14T22:30:00"", ""modifiedBy"": 202, ""modifiedDate"": ""2030-03-11T09:15:00"" },
                { ""complianceID"": 9102, ""complianceFormTemplateId"": 502, ""title"": ""Property Damage"", ""status"": ""draft"", ""employeeID"": 201, ""dateCreated"": ""2024-03-13T08:10:00"" } ], ""errors"": [] }"))
            {
                var list = await OpenManagerList();
                var reports = await ListedReports(list, 2);
                // The server already holds the edit, so 9101 appears once, among the two served
                // rows.
                Assert.Equal(new[] { 9101, 9102 }, reports.Select(r => r.IncidentReport.ComplianceID));
            }
            // The matching cached copy is dropped from the phone.
            Assert.DoesNotContain(await Helpers.CachedData.Instance.CachedIncidentReport.Reports(Helpers.ReportType.All), c => c.ComplianceID == 9101);
        }

        [Fact]
        public async Task ManagerApprovesAReportAndFiltersTheListBySiteAndApproval()
        {
            var list = await OpenManagerList();
            await ListedReports(list, 2);
            var start = _app.Requests().Length;

            // Approved on a row sends the new status, and the row shows it.
            var approve = await _driver.OnMain(() => Descendants<Label>((ViewCell)((ITemplatedItemsView<Xamarin.Forms.Cell>)list.FindByName<ListView>("ListView")).TemplatedItems[1]).Single(l => l.Text == "Approved"));
            Assert.Equal(Color.Gray, approve.TextColor);
            await _driver.OnMain(() => Tap(approve));
            (string Method, string Path, string Query, JsonElement Body) update = default;
            // The tuple's Path stays null until a matching request is found, which is what the
            // wait checks.
            await Until(() => (update = _app.Requests().Skip(start).FirstOrDefault(r => r.Method == "PUT" && r.Path == "/company/12/incidentreport/9102")).Path != null);
            Assert.True(update.Body.GetProperty("IsApproved").GetBoolean());
            // The label leaves gray once the approval has been sent.
            await Until(() => approve.TextColor != Color.Gray);

            var tabs = await _driver.WaitForPage<GalbeRio.Views.GenericView.TabbedViewBase.TabbedViewBasePage>();
            // The filter toolbar item shows the filter view inside the tab page; the wait finds it
            // among the page's descendants.
            await _driver.OnMain(() => ((IMenuItemController)tabs.ToolbarItems.Single(t => t.Text == "Filter")).Activate());
            ManagerIncidentReportStatusFilterContentView filter = null;
            await Until(() => (filter = Descendants<ManagerIncidentReportStatusFilterContentView>(tabs).FirstOrDefault()) != null);
            Assert.Equal(5, await _driver.OnMain(() => Descendants<Label>(filter).Count(l => l.Text == "All")));
            await _driver.OnMain(() => Tap(Descendants<Label>(filter).First(l => l.Text == "Site")));
            var sites = await _driver.WaitForPage<GalbeRio.CustomViews.SelectionListView.PaginatedSelectionListViewPage>();
            // Waits for the three sites before picking row 1.
            await Until(() => sites.MyListView.ItemsSource != null && sites.MyListView.ItemsSource.Cast<object>().Count() == 3);
            await _driver.OnMain(() => sites.MyListView.NotifyRowTapped(1, null));
            await _driver.WaitForPage<GalbeRio.Views.GenericView.TabbedViewBase.TabbedViewBasePage>();
            // The wait confirms the filter has refreshed after the site was chosen, seen by the
            // "Patrol Officer" label.
            await Until(() => Descendants<Label>(filter).Any(l => l.Text == "Patrol Officer"));
            await _driver.OnMain(() =>
            {
                // The switch limits the list to approved reports before Apply.
                Descendant<Switch>(filter).IsToggled = true;
                Descendants<Button>(filter).Single(b => b.Text == "Apply").SendClicked();
            });

            var reports = await ListedReports(list, 1);
            Assert.Equal("Trespasser Report", reports.Single().IncidentReport.Title);
            Assert.True(reports.Single().IsApproved);
            // The reload query carries both filters: isApproved=True and siteId=32.
            Assert.Contains(_app.Requests().Skip(start), r => r.Path == "/company/12/incidentreport/getpaged" && r.Query.Contains("isApproved=True") && r.Query.Contains("siteId=32"));
            // Applying hides the filter view's container.
            Assert.False(await _driver.OnMain(() => ((VisualElement)filter.Parent).IsVisible));
        }

        #region Helpers
        async Task<AddCompliancePage> OpenNewReport(string user, string password, int site, int position, int template)
        {
            // A fixed location is set before sign-in so the new report has a position to record.
            Xamarin.Essentials.Geolocation.Current = new Xamarin.Essentials.Location(-33.8568, 151.2153);
            await StartFresh();
            var menu = await _driver.SignInToMenu(user, password);
            await _driver.OpenMenu(menu, MenuItemEnum.IncidentReport);

            var sites = await _driver.WaitForPage<ComplianceSitePage>();
            await TapRow(sites, "SitesListView", site);
            var positions = await _driver.WaitForPage<ComplianceLocationPage>();
            await TapRow(positions, "PositionsListView", position);
            var templates = await _driver.WaitForPage<ComplianceTemplateListPage>();
            await TapRow(templates, "TemplatesListView", template);
            var page = await _driver.WaitForPage<AddCompliancePage>();
            // The phone's GPS reports its fix as the listening timer would.
            ((Plugin.Geolocator.DeviceGeolocator)Plugin.Geolocator.CrossGeolocator.Current).ReadNow();
            return page;
        }

        async Task<ManagerIncidentReportList> OpenManagerList()
        {
            // xUnit builds a new instance per test, so _menu is null at each test's start unless
            // the test signed in itself.
            if (_menu == null)
            {
                await StartFresh();
                _menu = await _driver.SignInToMenu("manager@example.test", "manager123");
            }
            await _driver.OpenMenu(_menu, MenuItemEnum.IncidentRegister);
            var tabs = await _driver.WaitForPage<GalbeRio.Views.GenericView.TabbedViewBase.TabbedViewBasePage>();
            ManagerIncidentReportList list = null;
            // The list is a view inside the tab page, so the wait polls for it among the page's
            // descendants.
            await Until(() => (list = Descendants<ManagerIncidentReportList>(tabs).FirstOrDefault()) != null);
            return list;
        }

        /// <summary>
        /// The manager's menu from the last sign-in in this test, reused by OpenManagerList.
        /// </summary>
        RootPageMaster _menu;

        /// <summary>A fresh start as on a new install: the driver's reset keeps the first-install
        /// flag, so the permission page the sign-in passes would not show again.</summary>
        async Task StartFresh()
        {
            await _driver.OnMain(() => Helpers.UserDefaultsManager.IsFirstInstall = true);
            await _driver.StartFresh();
        }

        async Task<List<ManagerIncidentReportItemViewModel>> ListedReports(ManagerIncidentReportList list, int count)
        {
            var viewModel = (ManagerIncidentReportSiteViewModel)list.BindingContext;
            // Waits for loading to end with exactly the expected row count, then returns the rows
            // bound to the list.
            await Until(() => !viewModel.IsBusy && viewModel.IncidentReports.Count == count);
            return await _driver.OnMain(() => list.FindByName<ListView>("ListView").ItemsSource.Cast<ManagerIncidentReportItemViewModel>().ToList());
        }

        /// <summary>Opens a listed report, types a new first answer (when given) and submits, with the
        /// phone offline when asked.</summary>
        async Task EditAndSubmit(ManagerIncidentReportList list, int row, string text, bool offline)
        {
            await _driver.OnMain(() => list.FindByName<ListView>("ListView").NotifyRowTapped(row, null));
            var page = await _driver.WaitForPage<UpdateCompliancePage>();
            var viewModel = (UpdateComplianceViewModel)page.BindingContext;
            // Waits until the form and every question have finished loading before reading the
            // cells.
            await Until(() => !viewModel.IsBusy && viewModel.QuestionViewModels.Any() && viewModel.QuestionViewModels.All(q => !q.IsBusy));
            var cells = await _driver.OnMain(() =>
            {
                var items = ((ITemplatedItemsView<Xamarin.Forms.Cell>)_driver.Find<QuestionListView>(page, "questionListView")).TemplatedItems;
                // Takes one cell per question, in list order, so cells[0] is the first question.
                return Enumerable.Range(0, viewModel.QuestionViewModels.Count).Select(i => (ViewCell)items[i]).ToList();
            });
            await _driver.OnMain(() =>
            {
                if (text != null)
                {
                    Descendant<Entry>(cells[0]).Text = text;
                }
                if (offline)
                {
                    // Network access is cut inside the same main-thread action just before the
                    // click, so the form had loaded online; the caller restores it.
                    Xamarin.Essentials.Connectivity.NetworkAccess = Xamarin.Essentials.NetworkAccess.None;
                }
                _driver.Find<Button>(page, "SubmitButton").SendClicked();
            });
            await _driver.WaitForPage<GalbeRio.Views.GenericView.TabbedViewBase.TabbedViewBasePage>();
        }

        async Task TapRow(Page page, string listName, int index)
        {
            var list = await _driver.OnMain(() => _driver.Find<ListView>(page, listName));
            // Waits until the list holds a row at the index, so the tap hits an existing row.
            await Until(() => list.ItemsSource != null && list.ItemsSource.Cast<object>().Count() > index);
            await _driver.OnMain(() => list.NotifyRowTapped(index, null));
        }

        /// <summary>The question cells of the form, by title, once every cell has its details.</summary>
        async Task<Dictionary<string, ViewCell>> QuestionCells(Page page)
        {
            var viewModel = (AddComplianceViewModel)page.BindingContext;
            // Waits until the form and every question have loaded; the short pause that follows
            // comes before the cells are read.
            await Until(() => !viewModel.IsBusy && viewModel.QuestionViewModels.Any() && viewModel.QuestionViewModels.All(q => !q.IsBusy));
            await Task.Delay(300);
            return await _driver.OnMain(() =>
            {
                var list = _driver.Find<QuestionListView>(page, "questionListView");
                var items = ((ITemplatedItemsView<Xamarin.Forms.Cell>)list).TemplatedItems;
                // Keys each cell by its question title; ToDictionary fails the test on two
                // questions with the same title.
                return Enumerable.Range(0, viewModel.QuestionViewModels.Count)
                    .Select(i => (ViewCell)items[i])
                    .ToDictionary(c => ((BaseIncidentReportQuestionViewModel)c.BindingContext).Title);
            });
        }

        async Task<JsonElement> SentReport(string method, int after)
        {
            (string Method, string Path, string Query, JsonElement Body) request = default;
            // Takes the first incident-report upload with the given method that was logged after
            // the count; the default tuple has a null Path until one is found.
            await Until(() => (request = _app.Requests().Skip(after).FirstOrDefault(r => r.Method == method && r.Path == "/api/v4/compliance/incidentreport")).Path != null);
            // The compliance travels as a JSON string in the form field "compliance" and is parsed
            // into its own document.
            return JsonDocument.Parse(request.Body.GetProperty("fields").GetProperty("compliance").GetString()).RootElement;
        }

        static string[] AnswerValues(JsonElement compliance, int questionId)
        {
            // Single fails the test when the question id is missing or repeated; the answers'
            // values come back in their sent order.
            var question = compliance.GetProperty("Questions").EnumerateArray().Single(q => q.GetProperty("ComplianceQuestionID").GetInt32() == questionId);
            return question.GetProperty("Answers").EnumerateArray().Select(a => a.GetProperty("ComplianceQuestionValue").GetString()).ToArray();
        }

        #endregion
    }
}
