/*
 * Checks the policy document library and the My Documents list as an employee sees them, through
 * the screens and the stub server's request log. Each test signs in fresh, opens a tab or list and
 * taps rows and buttons on the main thread. It then reads the logged acknowledgement bodies,
 * taking the last match because the log is shared across the collection. DataFile swaps one served
 * response for the length of a using block, and Until polls a value until it passes a check. Tab,
 * DocumentsList, Tick and Agree reach into tab views and the document page the way a user's taps
 * do.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using GalbeRio.Common.Models.PolicyDocument;
using GalbeRio.CustomViews;
using GalbeRio.Helpers;
using GalbeRio.Views.Common.Menu;
using GalbeRio.Views.Common.MyProfile.View;
using GalbeRio.Views.Common.MyProfile.ViewModel;
using GalbeRio.Views.Common.PolicyDocument.View;
using GalbeRio.Views.Employee.MyDocuments;
using GalbeRio.Views.GenericView.TabbedViewBase;
using Xamarin.Forms;
using Xunit;

using static GalbeRio.Tests.AppDriver;

namespace GalbeRio.Tests
{
    [Collection("app")]
    public class DocumentTests
    {
        readonly AppFixture _app;
        readonly AppDriver _driver;

        public DocumentTests(AppFixture app)
        {
            _app = app;
            _driver = new AppDriver(app);
        }

        [Fact]
        public async Task EmployeeAcknowledgesAndSignsPolicyDocuments()
        {
            // The menu badge shows the unacknowledged documents of every kind. The start-up
            // initial request writes the same counts, so it is served the counts that agree.
            RootPageMaster menu;
            // The replaced initial request is only needed while the badge and the alert are
            // produced, so it is scoped to the sign-in.
            using (AppDriver.DataFile("GET/api/v1/mobile/getinitialrequest.json", "{\"RequiredComplianceCount\":0,\"PolicyDocumentCount\":{\"CompanyDocumentCount\":2,\"SiteDocumentCount\":1,\"CustomerDocumentCount\":0,\"ConfirmedShiftRequiredCount\":0}}"))
            {
                menu = await SignInFresh("employee@example.test", "employee123");
                // The badge adds the counts of every kind: 2 company + 1 site + 0 customer + 0
                // shift = 3, which also shows up in the alert text.
                await Until(() => ((RootPageViewModel)menu.BindingContext).RootPageMenuItems.OfType<RootPageMenuItem>().Single(m => m.MenuItemEnum == MenuItemEnum.DocumentLibrary).BadgeCount, c => c == 3);
                await _driver.WaitForAlert("You have 3 document/s to review/sign");
            }
            await _driver.OpenMenu(menu, MenuItemEnum.DocumentLibrary);
            var library = await _driver.WaitForPage<TabbedViewBasePage>();

            var company = Tab(library, "Company");
            var list = DocumentsList(company);
            // Waits for the company tab's list to hold its three documents before checking their
            // names and order.
            var names = await Until(() => ((IEnumerable)list.ItemsSource).Cast<EmployeePolicyDocument>().Select(d => d.Name).ToArray(), n => n.Length == 3);
            Assert.Equal(new[] { "Code of conduct", "Use of force policy", "Privacy notice" }, names);

            // Read only: tick and done.
            await _driver.OnMain(() => list.NotifyRowTapped(0, null));
            var item = await _driver.WaitForPage<PolicyDocumentItemPage>();
            // A read-only document labels its agree button "Done"; one needing a signature labels
            // it "Sign This Document".
            Assert.Equal("Done", await _driver.OnMain(() => _driver.Find<Button>(item, "AgreeButton").Text));
            // Tick and Agree run in one main-thread action, so the agree command sees the box
            // already ticked.
            await _driver.OnMain(() => { Tick(_driver.Find<BindableCheckBox>(item, "checkBox")); Agree(item); });
            await _driver.WaitForPage<TabbedViewBasePage>();
            // The first document is acknowledged with its id, 71, and the signed-in employee's id,
            // 201.
            var acknowledged = _app.Requests().Last(r => r.Method == "POST" && r.Path == "/api/v1/policydocument/acknowledgement").Body;
            Assert.Equal(71, acknowledged.GetProperty("PolicyDocumentId").GetInt32());
            Assert.Equal(201, acknowledged.GetProperty("EmployeeId").GetInt32());

            // Needs a signature: tick, sign on the pad, submit.
            await _driver.OnMain(() => list.NotifyRowTapped(1, null));
            item = await _driver.WaitForPage<PolicyDocumentItemPage>();
            Assert.Equal("Sign This Document", await _driver.OnMain(() => _driver.Find<Button>(item, "AgreeButton").Text));
            await _driver.OnMain(() => { Tick(_driver.Find<BindableCheckBox>(item, "checkBox")); Agree(item); });
            var signature = await _driver.WaitForPage<PolicyDocumentSignaturePage>();
            // Adds a three-point stroke to the pad's canvas, which stands for the user drawing a
            // signature.
            await _driver.OnMain(() => _driver.Find<SignaturePad.Forms.SignaturePadView>(signature, "signaturePad").SignaturePadCanvas.AddStroke(new[] { new Point(10, 10), new Point(80, 40), new Point(150, 20) }));
            // The signature image is not there at once, so the test waits until the page holds its
            // bytes before submitting.
            await Until(() => signature.SignatureByteArray, b => b != null);
            await _driver.OnMain(() => _driver.Find<Button>(signature, "SubmitButton").SendClicked());
            // Waits for a signature upload to be logged before reading the last one.
            await Until(() => _app.Requests().Count(r => r.Path == "/api/v1/policydocument/acknowledgementsignature"), c => c > 0);
            await _driver.WaitForPage<TabbedViewBasePage>();
            var signed = _app.Requests().Last(r => r.Path == "/api/v1/policydocument/acknowledgementsignature").Body;
            // The upload is a form with a file part named "AddedFiles" that holds the signature
            // and an "acknowledgement" field that is a JSON string, so the document id is matched
            // as text: 72 for the second document.
            Assert.Equal("AddedFiles", signed.GetProperty("files")[0].GetProperty("name").GetString());
            Assert.True(signed.GetProperty("files")[0].GetProperty("length").GetInt32() > 0);
            Assert.Contains("\"PolicyDocumentId\":72", signed.GetProperty("fields").GetProperty("acknowledgement").GetString());
        }

        [Fact]
        public async Task ShiftDocumentsAreGroupedAndRequiredOnesCanBeAcknowledged()
        {
            var library = await OpenDocumentLibrary();
            var viewModel = (TabbedViewBaseViewModel)library.BindingContext;

            // Tabs are switched through the view model's command, which loads the chosen tab's
            // list.
            await _driver.OnMain(() => viewModel.ChangeViewCommand.Execute(viewModel.TabbedViews.Single(t => t.Name == "Shift Docs")));
            var shiftList = DocumentsList(Tab(library, "Shift Docs"));
            // Shift documents come as groups; the check waits for all three headers.
            var groups = await Until(() => ((IEnumerable)shiftList.ItemsSource).Cast<EmployeeDocumentGroup>().ToArray(), g => g.Length == 3);
            Assert.Equal(new[] { "Site Policy", "Customer Policy", "Company Policy" }, groups.Select(g => g.HeaderName));
            // The customer group holds a single document.
            Assert.Equal("Harbour Mall customer rules", groups[1].Single().Name);

            await _driver.OnMain(() => viewModel.ChangeViewCommand.Execute(viewModel.TabbedViews.Single(t => t.Name == "Required")));
            var requiredList = DocumentsList(Tab(library, "Required"));
            var required = await Until(() => ((IEnumerable)requiredList.ItemsSource).Cast<EmployeePolicyDocument>().ToArray(), d => d.Length == 2);
            Assert.Equal(new[] { "City Tower site instructions", "Harbour Mall customer rules" }, required.Select(d => d.Name));

            // Both load counts are taken before the acknowledgement so that the reloads it causes
            // can be told apart from earlier loads.
            var loads = _app.Requests().Count(r => r.Path == "/api/v1/policydocument/confirmedshiftdocuments");
            Func<int> customerLoads = () => _app.Requests().Count(r => r.Path == "/api/v1/policydocument/employeepaginatedwithcount" && r.Query.Contains("documentType=Customer"));
            var customerLoadsBefore = customerLoads();
            // Row 1 of the required list is the customer document, id 91, which needs sign-off
            // before a shift.
            await _driver.OnMain(() => requiredList.NotifyRowTapped(1, null));
            var item = await _driver.WaitForPage<PolicyDocumentItemPage>();
            await _driver.OnMain(() => { Tick(_driver.Find<BindableCheckBox>(item, "checkBox")); Agree(item); });
            await _driver.WaitForPage<TabbedViewBasePage>();
            var acknowledged = _app.Requests().Last(r => r.Method == "POST" && r.Path == "/api/v1/policydocument/acknowledgement").Body;
            Assert.Equal(91, acknowledged.GetProperty("PolicyDocumentId").GetInt32());
            Assert.Equal("Customer", acknowledged.GetProperty("DocumentType").GetString());
            Assert.True(acknowledged.GetProperty("RequiresSignOffBeforeShift").GetBoolean());
            // The required list is fetched again after the acknowledgement.
            await Until(() => _app.Requests().Count(r => r.Path == "/api/v1/policydocument/confirmedshiftdocuments"), c => c > loads);
            // So is the list of the tab named after the document's type.
            await Until(customerLoads, c => c > customerLoadsBefore);
        }

        [Fact]
        public async Task MyDocumentsListFromTheProfileAndPreviewEach()
        {
            var menu = await SignInFresh("employee@example.test", "employee123");
            await _driver.OpenMenu(menu, MenuItemEnum.MyProfile);
            var profile = await _driver.WaitForPage<MyProfilePage>();
            // The "My Documents" label on the profile page opens the employee's own document list.
            await _driver.OnMain(() => Tap(_driver.Find<Label>(profile, "MyDocumentsLabel")));
            var page = await _driver.WaitForPage<MyDocumentListPage>();
            var list = _driver.Find<ListView>(page, "DocumentsListView");
            // Waits for the two documents fetched from the paged endpoint.
            var documents = await Until(() => ((IEnumerable)list.ItemsSource).Cast<GalbeRio.Client.Models.MyDocument.EmployeeDocument>().ToArray(), d => d.Length == 2);
            Assert.Equal(new[] { "Employment contract", "First aid certificate" }, documents.Select(d => d.DocumentName));
            Assert.Contains(_app.Requests(), r => r.Method == "GET" && r.Path == "/employeedocument/getpaged");

            // Each row is paired with the stored file name its preview URL must name.
            foreach (var (row, file) in new[] { (0, "contract-901.pdf"), (1, "first-aid-902.jpg") })
            {
                await _driver.OnMain(() => list.NotifyRowTapped(row, null));
                var preview = await _driver.WaitForPage<FilePreviewerPage>();
                // The preview's source is a URL whose query names the file, the employee (201) and
                // the attachment folder.
                var source = ((FilePreviewerViewModel)preview.BindingContext).PDFResource;
                Assert.Contains("azureFileName=" + file, source);
                Assert.Contains("employeeID=201", source);
                Assert.Contains("attachmentSrcFolder=fileattachments", source);
                // Pops back to the list before the next row so that each preview is opened from
                // the same page.
                await _driver.OnMain(() => preview.Navigation.PopAsync());
                await _driver.WaitForPage<MyDocumentListPage>();
            }
        }

        [Fact]
        public async Task UntickedOrUnsignedDocumentShowsTheMessageAndSendsNothing()
        {
            var library = await OpenDocumentLibrary();
            var list = DocumentsList(Tab(library, "Company"));
            await Until(() => ((IEnumerable)list.ItemsSource).Cast<object>().Count(), c => c == 3);
            // StartsWith counts both the plain and the signature acknowledgement requests, so
            // neither may be sent by this test.
            var sentBefore = _app.Requests().Count(r => r.Path.StartsWith("/api/v1/policydocument/acknowledgement"));

            await _driver.OnMain(() => list.NotifyRowTapped(1, null));
            var item = await _driver.WaitForPage<PolicyDocumentItemPage>();
            // Agreeing without the tick shows the checkbox alert and stays on the document.
            await _driver.OnMain(() => Agree(item));
            await _driver.WaitForAlert("Please tap the checkbox to agree.");
            Assert.IsType<PolicyDocumentItemPage>(await _driver.CurrentPage());

            await _driver.OnMain(() => { Tick(_driver.Find<BindableCheckBox>(item, "checkBox")); Agree(item); });
            var signature = await _driver.WaitForPage<PolicyDocumentSignaturePage>();
            // Submitting an empty pad shows the signature alert and stays on the signature page.
            await _driver.OnMain(() => _driver.Find<Button>(signature, "SubmitButton").SendClicked());
            await _driver.WaitForAlert("Please Provide your Signature.");
            Assert.IsType<PolicyDocumentSignaturePage>(await _driver.CurrentPage());
            Assert.Equal(sentBefore, _app.Requests().Count(r => r.Path.StartsWith("/api/v1/policydocument/acknowledgement")));
        }

        async Task<TabbedViewBasePage> OpenDocumentLibrary()
        {
            // Signs in as the employee and opens the library on its first shown tab.
            var menu = await SignInFresh("employee@example.test", "employee123");
            await _driver.OpenMenu(menu, MenuItemEnum.DocumentLibrary);
            return await _driver.WaitForPage<TabbedViewBasePage>();
        }

        async Task<RootPageMaster> SignInFresh(string user, string password)
        {
            // StartFresh keeps IsFirstInstall, which an earlier sign-in of the run cleared; without
            // it the permission page that SignInToMenu passes is not shown.
            await _driver.OnMain(() => UserDefaultsManager.IsFirstInstall = true);
            await _driver.StartFresh();
            return await _driver.SignInToMenu(user, password);
        }

        static TabbedBaseContentView Tab(TabbedViewBasePage page, string name)
        {
            // The tab is looked up by its display name; Single fails the test when the name is
            // missing or repeated.
            return (TabbedBaseContentView)((TabbedViewBaseViewModel)page.BindingContext).TabbedViews.Single(t => t.Name == name).ContentView;
        }

        static ListView DocumentsList(TabbedBaseContentView tab)
        {
            // Looks the list up by name inside the tab's own view, so a renamed list fails the
            // test with a clear null check.
            var list = tab.FindByName<ListView>("DocumentsListView");
            Assert.NotNull(list);
            return list;
        }

        /// <summary>Taps the check box as a finger does.</summary>
        static void Tick(BindableCheckBox checkBox)
        {
            // The check box's content is a layout with a single tap recognizer; SendTapped on it
            // toggles the box as a finger tap does.
            var layout = (View)checkBox.Content;
            layout.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(layout);
        }

        void Agree(Page item)
        {
            // Runs the agree button's command directly instead of a click.
            _driver.Find<Button>(item, "AgreeButton").Command.Execute(null);
        }

        /// <summary>Reads a value on the main thread until it passes the check.</summary>
        async Task<T> Until<T>(Func<T> read, Func<T, bool> check, int seconds = 20)
        {
            // Polls on the main thread every 50 ms until the check passes or the deadline ends; on
            // timeout Assert.True fails with the last value read.
            var until = DateTime.Now.AddSeconds(seconds);
            while (true)
            {
                var value = await _driver.OnMain(read);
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
