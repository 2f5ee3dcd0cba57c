/*
 * Drives the running app through the digital occurrence log as a guard, an employee and a manager.
 * Each test checks two things: what the view models list, and which requests reach the stub
 * server. Every test signs in through a helper at the bottom that starts the app fresh, then waits
 * on view-model state with Until. Request checks read _app.Requests(): a test records the log's
 * length first and skips past it, so requests from earlier steps or tests are not counted.
 * DataFile and ServerAnswers change a stubbed server answer only for the using block that holds
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using GalbeRio.Views.Common.ComplianceForm;
using GalbeRio.Views.Common.ComplianceForm.Cell.CellViewModel;
using GalbeRio.Views.Common.ComplianceForm.ViewModel;
using GalbeRio.Views.Common.DailyOccurenceLog.View;
using GalbeRio.Views.Common.DailyOccurenceLog.ViewModel;
using GalbeRio.Views.Common.Menu;
using Xamarin.Forms;
using Xunit;

using static GalbeRio.Tests.AppDriver;

namespace GalbeRio.Tests
{
    /// <summary>
    /// Classes in the "app" collection share one AppFixture, and xUnit runs tests of one collection
    /// one at a time, so they never drive the same app at once.
    /// </summary>
    [Collection("app")]
    public class OccurrenceLogTests
    {
        /// <summary>
        /// Gives access to the request log the stub server records; tests compare its contents
        /// against what the app should have sent.
        /// </summary>
        readonly AppFixture _app;
        readonly AppDriver _driver;

        public OccurrenceLogTests(AppFixture app)
        {
            _app = app;
            // xUnit builds a new instance for each test, so each test gets its own driver over the
            // shared fixture.
            _driver = new AppDriver(app);
        }

        [Fact]
        public async Task GuardListsTheSiteLogAndAddsAnEntryWithAttachments()
        {
            // Length of the request log before this test acts; the Skip(start) calls below ignore
            // everything logged before it.
            var start = _app.Requests().Length;
            var page = await OpenEmployeeLog("guard@example.test", "guard123");
            // Waits until loading has finished with exactly two logs; the asserts that follow rely
            // on the list keeping this order.
            var logs = await Listed((EmployeeDigitalOccurenceLogViewModel)page.BindingContext, 2);
            Assert.Equal(new[] { "Gate checked and locked", "Delivery truck let in at dock 2" }, logs.Select(l => l.Note));
            Assert.Equal(new[] { "Gale Guard", "Emma Employee" }, logs.Select(l => l.GuardName));
            Assert.Equal(new[] { "checked.png", "unchecked.png" }, logs.Select(l => l.StatusImage));
            // Single requires exactly one site-paged request since start, and its query must carry
            // siteId 31 and employeeid 204.
            var listed = _app.Requests().Skip(start).Single(r => r.Path == "/company/12/digitaloccurencelog/getsitepaged");
            Assert.Contains("siteId=31", listed.Query);
            Assert.Contains("employeeid=204", listed.Query);

            // Last week's log, through the week picker.
            var viewModel = (EmployeeDigitalOccurenceLogViewModel)page.BindingContext;
            // Taken before tapping Previous, from the week shown now, so it is the start date the
            // picker should move to.
            var week = viewModel.SelectedStartDate.AddDays(-7);
            // While this block lasts, the site-paged GET answers with a single log, which lets the
            // wait below tell the new week's list from the old one.
            using (DataFile("GET/company/_/digitaloccurencelog/getsitepaged.json", "{\"data\": [{\"id\": 7103, \"note\": \"Fence panel repaired\", \"dateCreated\": \"2024-03-07T06:00:00\"}], \"errors\": []}"))
            {
                await _driver.TapWeek(page, "Previous");
                Assert.Equal("Fence panel repaired", (await Listed(viewModel, 1)).Single().Note);
            }
            // The start date is sent as MMM+dd+yyyy+HH:mm:ss; for example, a week starting 4 Mar
            // 2024 at midnight gives startDate=Mar+04+2024+00:00:00.
            Assert.Contains($"startDate={week:MMM+dd+yyyy+HH:mm:ss}", _app.Requests().Last(r => r.Path == "/company/12/digitaloccurencelog/getsitepaged").Query);

            var form = await OpenAddEntry(page);
            // Cells keyed by question title; only "Log entry" and "Attachments" are used below.
            var cells = await QuestionCells(form);
            // Temporary files that the stubbed image picker and file picker hand back when the
            // form asks for an attachment.
            var picture = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "galberio-dol-photo.jpg");
            System.IO.File.WriteAllBytes(picture, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 5, 6, 7, 8 });
            var document = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "galberio-dol-ticket.pdf");
            System.IO.File.WriteAllBytes(document, new byte[] { 0x25, 0x50, 0x44, 0x46, 1, 2 });
            // Saves the stubs' current paths so the finally block can put them back even when an
            // upload wait times out; the stubs are static and shared with later tests.
            var (pictureBefore, documentBefore) = (Stubs.Phone.PhoneImagePicker.PictureFile, Xamarin.Essentials.FilePicker.PickedFilePath);
            Stubs.Phone.PhoneImagePicker.PictureFile = picture;
            Xamarin.Essentials.FilePicker.PickedFilePath = document;
            try
            {
                var attachments = (PhotoCellViewModel)cells["Attachments"].BindingContext;
                // Both answers are queued before the tap that raises the prompts, and the alert
                // stub takes them first in, first out.
                _driver.Phone.Alerts.Answers.Enqueue("Image");
                _driver.Phone.Alerts.Answers.Enqueue("Camera");
                // Setting the editor text and tapping touch Xamarin.Forms views, so both run on
                // the main thread.
                await _driver.OnMain(() =>
                {
                    Descendant<Editor>(cells["Log entry"]).Text = "Side gate found open, closed and locked";
                    Tap(Descendants<Label>(cells["Attachments"]).First(l => l.Text == "Tap to add item"));
                });
                // Answers can be null before the first item exists; the ?. then yields null, which
                // never equals 1, so the wait goes on. Waiting for one success before adding the
                // second item keeps the counts of 1 and 2 apart.
                await Until(() => attachments.Question.Answers?.Count(a => a.IsUploadSuccess == true) == 1);
                _driver.Phone.Alerts.Answers.Enqueue("File");
                // The second item is added through the visible upload icon. The "Tap to add item"
                // label is used only for the first item.
                await _driver.OnMain(() => Tap(Descendants<Image>(cells["Attachments"]).First(i => i.IsVisible && i.Source is FileImageSource f && f.File == "icon_upload.png")));
                await Until(() => attachments.Question.Answers?.Count(a => a.IsUploadSuccess == true) == 2);
            }
            finally
            {
                (Stubs.Phone.PhoneImagePicker.PictureFile, Xamarin.Essentials.FilePicker.PickedFilePath) = (pictureBefore, documentBefore);
            }

            // Reset here so that SentEntry only looks at requests from the submit onward.
            start = _app.Requests().Length;
            await _driver.OnMain(() => ((AddDigitalOccurrenceViewModel)form.BindingContext).AddReportSubmitCommand.Execute(null));

            // Decoded compliance object from the submitted form, read by the asserts below.
            var entry = await SentEntry(start);
            Assert.Equal(10710, entry.GetProperty("ComplianceFormTemplateId").GetInt32());
            Assert.Equal("submit", entry.GetProperty("Status").GetString());
            Assert.Equal(31, entry.GetProperty("PositionID").GetInt32());
            Assert.Equal(21, entry.GetProperty("LocationID").GetInt32());
            // Question 651 carries the typed log entry and question 652 the uploaded files. The
            // files are listed pdf first, the reverse of upload order, and each is a server path
            // under files/.
            Assert.Equal(new[] { "Side gate found open, closed and locked" }, AnswerValues(entry, 651));
            var files = AnswerValues(entry, 652);
            Assert.Equal(new[] { ".pdf", ".jpg" }, files.Select(System.IO.Path.GetExtension));
            Assert.All(files, f => Assert.StartsWith("files/", f));
            // A successful submit takes the app back to the employee log page.
            await _driver.WaitForPage<EmployeeDigitalOccurenceLogPage>();
        }

        [Fact]
        public async Task ManagerListsLogsBySiteAndOpensOne()
        {
            var page = await OpenManagerLogs();
            var viewModel = (ManagerDigitalOccurenceLogViewModel)page.BindingContext;
            // The manager's view model lists three logs across sites; the asserts check the
            // position name and the two flags per row, in list order.
            var logs = await Listed(viewModel, 3);
            Assert.Equal(new[] { "Gatehouse Officer", "Patrol Officer", "Site Supervisor" }, logs.Select(l => l.PositionName));
            Assert.Equal(new[] { false, true, false }, logs.Select(l => l.IsModified));
            Assert.Equal(new[] { false, false, true }, logs.Select(l => l.IsSubmittedByManager));

            // The filter narrows the list to one site.
            var start = _app.Requests().Length;
            // The first toolbar item opens the filter view inside the page. Until keeps polling
            // and captures the view into filter once it appears in the page's tree.
            await _driver.OnMain(() => ((IMenuItemController)page.ToolbarItems.First()).Activate());
            ManagerIncidentReportStatusFilterContentView filter = null;
            await Until(() => (filter = Descendants<ManagerIncidentReportStatusFilterContentView>(page).FirstOrDefault()) != null);
            await _driver.OnMain(() => Tap(Descendants<Label>(filter).First(l => l.Text == "Site")));
            var sites = await _driver.WaitForPage<GalbeRio.CustomViews.SelectionListView.PaginatedSelectionListViewPage>();
            // Waits until all three sites are listed before tapping, so row 1 exists.
            await Until(() => sites.MyListView.ItemsSource != null && sites.MyListView.ItemsSource.Cast<object>().Count() == 3);
            // Picking row 1 sets the filter's site to "Patrol Officer". Apply then reloads the
            // list for that site, which the getpaged request with siteId=32 confirms.
            await _driver.OnMain(() => sites.MyListView.NotifyRowTapped(1, null));
            await _driver.WaitForPage<ManagerDigitalOccurenceLogPage>();
            await Until(() => Descendants<Label>(filter).Any(l => l.Text == "Patrol Officer"));
            await _driver.OnMain(() => Descendants<Button>(filter).Single(b => b.Text == "Apply").SendClicked());

            // The count drops from three to two once the filtered list has loaded.
            logs = await Listed(viewModel, 2);
            Assert.Equal(new[] { "Car park lights out on level 2", "Shop alarm reset at 2 am" }, logs.Select(l => l.Note));
            Assert.Contains(_app.Requests().Skip(start), r => r.Path == "/company/12/digitaloccurencelog/getpaged" && r.Query.Contains("siteId=32"));

            // Opening a log lists its entries with their attachments, and the manager lets the
            // customer see it.
            start = _app.Requests().Length;
            // Row 0 of the filtered list opens its detail page. The detail request carries that
            // log's ReferenceId 7201 and the same siteId.
            await _driver.OnMain(() => _driver.Find<ListView>(page, "ListView").NotifyRowTapped(0, null));
            var detail = await _driver.WaitForPage<ManagerDigitalOccurenceDetailPage>();
            var detailViewModel = (ManagerDigitalOccurenceDetailViewModel)detail.BindingContext;
            // Both conditions are needed: the count alone can read 3 while a load is still
            // running.
            await Until(() => !detailViewModel.IsBusyGettingLogs && detailViewModel.DigitalOccurenceDetails.Count == 3);
            Assert.Equal("Patrol Officer", detail.Title);
            // ItemsSource is read on the main thread and copied into a list. details[1] is the car
            // park entry, which has the two attachments.
            var details = await _driver.OnMain(() => _driver.Find<ListView>(detail, "DetailsListView").ItemsSource.Cast<Common.Models.DigitalOccurence.DigitalOccurrenceSiteLogDetail>().ToList());
            Assert.Equal(new[] { "Clocked in at Northgate Mall", "Car park lights out on level 2", "Checkpoint level 2 stairwell" }, details.Select(d => d.Note));
            Assert.Equal(new[] { "level2-lights.jpg", "fault-ticket.pdf" }, details[1].Attachments.Select(a => a.FileName));
            Assert.Contains(_app.Requests().Skip(start), r => r.Path == "/company/12/digitaloccurencelog/getpagedDetail" && r.Query.Contains("ReferenceId=7201") && r.Query.Contains("siteId=32"));

            await _driver.OnMain(() => detailViewModel.UpdateShowToCustomerCommand.Execute(null));
            (string Method, string Path, string Query, JsonElement Body) update = default;
            await Until(() => (update = _app.Requests().Skip(start).FirstOrDefault(r => r.Method == "PUT" && r.Path == "/company/12/digitaloccurencelog/updateIsShowToCustomer")).Path != null);
            // The PUT names log 7201 and sets ShowToCustomer to true; the list row's status image
            // then turns to checked.png.
            Assert.Equal(7201, update.Body.GetProperty("Id").GetInt32());
            Assert.True(update.Body.GetProperty("ShowToCustomer").GetBoolean());
            await Until(() => detailViewModel.DigitalOccurenceLog.StatusImage == "checked.png");

            // The PDF button saves the log as a PDF and opens it.
            await _driver.OnMain(() => ((IMenuItemController)detail.ToolbarItems.Single(t => t.Text == "PDF")).Activate());
            // The saved PDF is named by the log's date and site. The export request below carries
            // the same log id.
            await Until(() => Stubs.Phone.PhonePdfSaveAndOpen.Opened.Any(f => f.EndsWith("13Mar24-NorthgateMall.pdf")));
            Assert.StartsWith("%PDF", System.IO.File.ReadAllText(Stubs.Phone.PhonePdfSaveAndOpen.Opened.Last()));
            Assert.Contains(_app.Requests().Skip(start), r => r.Path == "/company/12/digitaloccurencelog/export" && r.Query.Contains("id=7201"));
        }

        [Fact]
        public async Task AFullPageOfEntriesAsksForTheNextPageAfterTheLastEntry()
        {
            var page = await OpenManagerLogs();
            await Listed((ManagerDigitalOccurenceLogViewModel)page.BindingContext, 3);
            // Twenty entries with minutes padded by {i:00}: i=5 gives 21:05:00, and the last
            // entry, i=20, is created at 21:20:00.
            var entries = string.Join(",", Enumerable.Range(1, 20).Select(i => $"{{ \"id\": {i}, \"dateCreated\": \"2024-03-13T21:{i:00}:00\", \"note\": \"Round {i}\" }}"));
            // For this block the detail endpoint always returns these 20 entries, which this test
            // treats as a full page.
            using (await AppDriver.ServerAnswers("/company/12/digitaloccurencelog/getpagedDetail", "{ \"data\": [" + entries + "], \"errors\": [] }"))
            {
                var start = _app.Requests().Length;
                await _driver.OnMain(() => _driver.Find<ListView>(page, "ListView").NotifyRowTapped(0, null));
                var detailViewModel = (ManagerDigitalOccurenceDetailViewModel)(await _driver.WaitForPage<ManagerDigitalOccurenceDetailPage>()).BindingContext;
                await Until(() => !detailViewModel.IsBusyGettingLogs && detailViewModel.DigitalOccurenceDetails.Count == 20);

                // OnMain returns a task that wraps the Task<bool> from ScrolledToEndAsync. The
                // first await unwraps it and the second waits for the bool, which must be true.
                Assert.True(await await _driver.OnMain(() => detailViewModel.DigitalOccurenceDetails.ScrolledToEndAsync()));
                var asked = _app.Requests().Skip(start).Where(r => r.Path == "/company/12/digitaloccurencelog/getpagedDetail").Select(r => r.Query).ToList();
                // The first page is asked for with an empty ReferenceDateTime. The next one
                // carries the last entry's creation time in round-trip form, 21:20:00.0000000.
                Assert.Contains("ReferenceDateTime=&", asked[0]);
                Assert.Contains("ReferenceDateTime=2024-03-13T21:20:00.0000000&", asked[1]);
            }
        }

        [Fact]
        public async Task AnEntryWithoutItsRequiredTextIsNotSent()
        {
            var page = await OpenEmployeeLog("guard@example.test", "guard123");
            var form = await OpenAddEntry(page);
            await QuestionCells(form);
            var start = _app.Requests().Length;

            // Submits with every question still empty.
            await _driver.OnMain(() => ((AddDigitalOccurrenceViewModel)form.BindingContext).AddReportSubmitCommand.Execute(null));

            await _driver.WaitForAlert(Common.Constants.LOADING_INCIDENT_REQUIRED_FIELDS);
            // After the alert, a short pause gives a submit that slipped through time to reach the
            // log before the assertion that none did.
            await Task.Delay(500);
            Assert.DoesNotContain(_app.Requests().Skip(start), r => r.Path == "/api/v4/compliance/incidentreport");
            // The form page stays on screen: the required-field alert does not navigate away.
            Assert.Same(form, await _driver.CurrentPage());
        }

        [Fact]
        public async Task AnEmployeeWhoIsNotClockedInSeesNoLogAndPicksASiteToAdd()
        {
            var start = _app.Requests().Length;
            var page = await OpenEmployeeLog("employee@example.test", "employee123");
            var viewModel = (EmployeeDigitalOccurenceLogViewModel)page.BindingContext;
            // Waits for the clock-in check to settle as not clocked in.
            await Until(() => !viewModel.IsClockedIn);
            // Gives a list request time to reach the log, so asserting none was sent means
            // something.
            await Task.Delay(300);
            Assert.Empty(viewModel.DigitalOccurenceLogs);
            Assert.DoesNotContain(_app.Requests().Skip(start), r => r.Path == "/company/12/digitaloccurencelog/getsitepaged");

            // Another week through the picker still asks for no logs.
            await _driver.TapWeek(page, "Previous");
            await Task.Delay(500);
            Assert.Empty(viewModel.DigitalOccurenceLogs);
            Assert.DoesNotContain(_app.Requests().Skip(start), r => r.Path == "/company/12/digitaloccurencelog/getsitepaged");

            // Without a clock-in, Add opens the site page instead of the entry form.
            await _driver.OnMain(() => ((IMenuItemController)page.ToolbarItems.Single(t => t.Text == "Add")).Activate());
            await _driver.WaitForPage<ComplianceSitePage>();
        }

        #region Helpers
        async Task<EmployeeDigitalOccurenceLogPage> OpenEmployeeLog(string user, string password)
        {
            // The stub location is set before the app starts fresh.
            Xamarin.Essentials.Geolocation.Current = new Xamarin.Essentials.Location(-33.8600, 151.2100);
            await StartFresh();
            var menu = await _driver.SignInToMenu(user, password);
            await _driver.OpenMenu(menu, MenuItemEnum.DigitalOccurenceLog);
            return await _driver.WaitForPage<EmployeeDigitalOccurenceLogPage>();
        }

        /// <summary>Taps Add on the staff log and waits for the new entry's form.</summary>
        async Task<AddDigitalOccurrencePage> OpenAddEntry(EmployeeDigitalOccurenceLogPage page)
        {
            await _driver.OnMain(() => ((IMenuItemController)page.ToolbarItems.Single(t => t.Text == "Add")).Activate());
            var form = await _driver.WaitForPage<AddDigitalOccurrencePage>();
            // The phone's GPS reports its fix as the listening timer would.
            ((Plugin.Geolocator.DeviceGeolocator)Plugin.Geolocator.CrossGeolocator.Current).ReadNow();
            return form;
        }

        /// <summary>A fresh start as on a new install.</summary>
        /// <summary>
        /// Signs the manager in and opens the manager's list: the plain list entry of this menu
        /// item opens the staff page, the grid entry the manager's list.
        /// </summary>
        async Task<ManagerDigitalOccurenceLogPage> OpenManagerLogs()
        {
            await StartFresh();
            var menu = await _driver.SignInToMenu("manager@example.test", "manager123");
            await _driver.OnMain(() =>
            {
                var viewModel = (RootPageViewModel)menu.BindingContext;
                var gridEntry = viewModel.RootPageMenuItems.OfType<RootPageGridMenuItem>().SelectMany(g => g.Items).Single(m => m.MenuItemEnum == MenuItemEnum.DigitalOccurenceLog);
                viewModel.OnAdminViewSelectedCommand.Execute(gridEntry);
            });
            return await _driver.WaitForPage<ManagerDigitalOccurenceLogPage>();
        }

        async Task StartFresh()
        {
            // The first-install flag is set before the driver's own StartFresh, on the main
            // thread, so sign-in goes through the new-install screens.
            await _driver.OnMain(() => Helpers.UserDefaultsManager.IsFirstInstall = true);
            await _driver.StartFresh();
        }

        async Task<List<ManagerDigitalOccurenceItemViewModel>> Listed(BaseDigitalOccurrenceViewModel viewModel, int count)
        {
            // Requires an exact count and no load in progress, then copies the list on the main
            // thread, so the asserts read a snapshot that later loads cannot change.
            await Until(() => !viewModel.IsBusy && viewModel.DigitalOccurenceLogs.Count == count);
            return await _driver.OnMain(() => viewModel.DigitalOccurenceLogs.ToList());
        }

        /// <summary>The question cells of the form, by title, once every cell has its details.</summary>
        async Task<Dictionary<string, ViewCell>> QuestionCells(Page page)
        {
            var viewModel = (AddDigitalOccurrenceViewModel)page.BindingContext;
            // Waits until the form and every question view model have stopped loading. The short
            // pause after it lets the list show their cells before they are read.
            await Until(() => !viewModel.IsBusy && viewModel.QuestionViewModels.Any() && viewModel.QuestionViewModels.All(q => !q.IsBusy));
            await Task.Delay(300);
            return await _driver.OnMain(() =>
            {
                var list = _driver.Find<QuestionListView>(page, "questionListView");
                // The cell at index i belongs to question i. ToDictionary throws if two questions
                // share a title.
                var items = ((ITemplatedItemsView<Xamarin.Forms.Cell>)list).TemplatedItems;
                return Enumerable.Range(0, viewModel.QuestionViewModels.Count)
                    .Select(i => (ViewCell)items[i])
                    .ToDictionary(c => ((BaseIncidentReportQuestionViewModel)c.BindingContext).Title);
            });
        }

        async Task<JsonElement> SentEntry(int after)
        {
            (string Method, string Path, string Query, JsonElement Body) request = default;
            // Polls until a POST to the incident report path appears after the given log position;
            // a default tuple's null Path keeps the loop going.
            await Until(() => (request = _app.Requests().Skip(after).FirstOrDefault(r => r.Method == "POST" && r.Path == "/api/v4/compliance/incidentreport")).Path != null);
            // The body's fields.compliance value is itself a JSON string, so it is parsed a second
            // time to reach the form object.
            return JsonDocument.Parse(request.Body.GetProperty("fields").GetProperty("compliance").GetString()).RootElement;
        }

        static string[] AnswerValues(JsonElement compliance, int questionId)
        {
            // Single throws if the question id is missing or appears twice; the answer values come
            // back in the order the form sent them.
            var question = compliance.GetProperty("Questions").EnumerateArray().Single(q => q.GetProperty("ComplianceQuestionID").GetInt32() == questionId);
            return question.GetProperty("Answers").EnumerateArray().Select(a => a.GetProperty("ComplianceQuestionValue").GetString()).ToArray();
        }

        #endregion
    }
}
