/*
 * Drives the running app through its My Profile screens in xUnit tests. Each test signs in afresh
 * through OpenProfile, works named controls on the main thread through the driver, and then checks
 * what the app shows and the request bodies the fixture's server logged. Until polls a value on
 * the main thread, and Sent waits for a request by path. The request log and the app are shared
 * with other tests in the collection, so checks take the newest matching request or compare
 * counts. The picker's picture file and the queued alert answer are set just before the action
 * that uses them.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GalbeRio.Helpers;
using GalbeRio.Stubs.Phone;
using GalbeRio.ValueConverter;
using GalbeRio.Views.Common.Menu;
using GalbeRio.Views.Common.MyProfile.View;
using GalbeRio.Views.Common.MyProfile.ViewModel;
using Xamarin.Forms;
using Xunit;

using static GalbeRio.Tests.AppDriver;

namespace GalbeRio.Tests
{
    /// <summary>
    /// Tests in the xUnit collection named app share one AppFixture and do not run in parallel with
    /// each other, so app state and logged requests carry over from test to test.
    /// </summary>
    [Collection("app")]
    public class ProfileTests
    {
        readonly AppFixture _app;
        readonly AppDriver _driver;

        public ProfileTests(AppFixture app)
        {
            _app = app;
            // xUnit builds a new instance for each test, so each test gets its own driver over the
            // shared fixture.
            _driver = new AppDriver(app);
        }

        [Fact]
        public async Task EmployeeEditsProfileFieldsAndChangesThePhoto()
        {
            var profile = await OpenProfile();
            Assert.Equal("Emma", await _driver.OnMain(() => _driver.Find<EntryCell>(profile, "FirstNameCell").Text));
            await _driver.OnMain(() =>
            {
                _driver.Find<EntryCell>(profile, "FirstNameCell").Text = "Emily";
                _driver.Find<EntryCell>(profile, "MobileCell").Text = "0400000009";
                // Command.Execute runs the save command directly, without a rendered tap.
                _driver.Find<Button>(profile, "SaveButton").Command.Execute(null);
            });
            // Polls the cached current employee until the new first name appears, and only then
            // inspects the update request body.
            await Until(() => CachedData.Instance.CurrentEmployee.FirstName, n => n == "Emily");
            var saved = await Sent("/account/v2/mobileUpdateUserInfo");
            Assert.Equal("Emily", saved.GetProperty("FirstName").GetString());
            Assert.Equal("0400000009", saved.GetProperty("Mobile").GetString());
            Assert.Equal(101, saved.GetProperty("PersonId").GetInt32());

            // The photo is picked from the gallery, uploaded, then set as the person's photo.
            PhoneImagePicker.PictureFile = Picture();
            // The answer is queued before the command runs so that the prompt it raises can take
            // it.
            _driver.Phone.Alerts.Answers.Enqueue("Gallery");
            await _driver.OnMain(() => _driver.Find<Button>(profile, "ChangePhotoButton").Command.Execute(null));
            var photo = await Until(() => ((MyProfileViewModel)profile.BindingContext).ProfilePhotoSource.PhotoPath, p => p.EndsWith("p101-2024-03-06_medium.jpg"));
            // PictureFile is set through the type, so it is cleared here to keep later picker uses
            // in the shared app from receiving this file.
            PhoneImagePicker.PictureFile = null;
            var upload = await Sent("/mvc/photos/Upload");
            // The upload's first file part must be named ProfilePhoto.
            Assert.Equal("ProfilePhoto", upload.GetProperty("files")[0].GetProperty("name").GetString());
            var update = await Sent("/account/v1/mobileUpdateProfilePhoto");
            Assert.Equal(101, update.GetProperty("PersonId").GetInt32());
            Assert.Equal("p101-2024-03-06", update.GetProperty("ImageBaseName").GetString());
        }

        [Fact]
        public async Task EmployeeSavesHrDetailsAndBankingWithAnAttachment()
        {
            var profile = await OpenProfile();
            await _driver.OnMain(() => Tap(_driver.Find<Label>(profile, "HrDetailsLabel")));
            var hr = await _driver.WaitForPage<HumanResourceDetailsPage>();
            await Until(() => _driver.Find<Entry>(hr, "ContactNameEntry").Text, t => t == "Pat Employee");
            Assert.Equal("Springfield", await _driver.OnMain(() => _driver.Find<Entry>(hr, "CityEntry").Text));
            await _driver.OnMain(() =>
            {
                _driver.Find<Entry>(hr, "ContactNumberEntry").Text = "0400000003";
                _driver.Find<Button>(hr, "SaveButton").Command.Execute(null);
            });
            await _driver.WaitForAlert("Successfully Save Human Resource Detail");
            await _driver.WaitForPage<MyProfilePage>();
            // Reads the log without polling, after the success alert and the return to the profile
            // page. Last picks the newest save, because earlier tests in the collection may have
            // sent to the same path.
            var hrSaved = _app.Requests().Last(r => r.Path == "/api/v1/employee/updateHumanResourceViewModel").Body;
            Assert.Equal("0400000003", hrSaved.GetProperty("ContactNumber").GetString());
            Assert.Equal("Pat Employee", hrSaved.GetProperty("ContactName").GetString());

            await _driver.OnMain(() => Tap(_driver.Find<Label>(profile, "BankingTaxLabel")));
            var bank = await _driver.WaitForPage<BankingTaxDetailsPage>();
            await Until(() => _driver.Find<Entry>(bank, "BankNameEntry").Text, t => t == "Example Bank");
            var attachments = _driver.Find<StackLayout>(bank, "AttachmentsLayout");
            // One attachment is listed before a photo is added, so the added photo makes two.
            Assert.Single(attachments.Children);
            PhoneImagePicker.PictureFile = Picture();
            _driver.Phone.Alerts.Answers.Enqueue("Gallery");
            await _driver.OnMain(() => _driver.Find<Button>(bank, "AddPhotoButton").Command.Execute(null));
            await Until(() => attachments.Children.Count, c => c == 2);
            PhoneImagePicker.PictureFile = null;
            await _driver.OnMain(() =>
            {
                _driver.Find<Entry>(bank, "AccountNumberEntry").Text = "87654321";
                _driver.Find<Button>(bank, "SaveButton").Command.Execute(null);
            });
            await _driver.WaitForPage<MyProfilePage>();
            var bankSaved = _app.Requests().Last(r => r.Path == "/api/v1/employee/updateBankInformationv2").Body;
            Assert.Equal("AddedFiles", bankSaved.GetProperty("files")[0].GetProperty("name").GetString());
            // saveRequestModel arrives as a JSON string, so the check is on its exact text, with
            // no spaces around the colon.
            Assert.Contains("\"AccountNumber\":\"87654321\"", bankSaved.GetProperty("fields").GetProperty("saveRequestModel").GetString());
        }

        [Fact]
        public async Task CompanyLicenceDetailsShowAndTheAttachmentPreviews()
        {
            var profile = await OpenProfile();
            await _driver.OnMain(() => Tap(_driver.Find<Label>(profile, "CompanyComplianceLabel")));
            var page = await _driver.WaitForPage<CompanyLicenceDetailPage>();
            await Until(() => _driver.Find<Label>(page, "MasterLicenseLabel").Text, t => t == "ML-409112");
            Assert.Contains(_app.Requests(), r => r.Path == "/api/v1/company/licensedetails");

            // SendClicked raises the button's Clicked event instead of running a command.
            await _driver.OnMain(() => _driver.Find<Button>(page, "ViewAttachmentButton").SendClicked());
            var preview = await _driver.WaitForPage<FilePreviewerPage>();
            Assert.EndsWith("fileattachments/ml-811.pdf", ((FilePreviewerViewModel)preview.BindingContext).PDFResource);
        }

        [Fact]
        public async Task BadEmailOrEmptyFirstNameShowsTheMessageAndSavesNothing()
        {
            var profile = await OpenProfile();
            // The request log spans the whole collection, so the baseline is the count taken now,
            // not zero.
            var sentBefore = _app.Requests().Count(r => r.Path == "/account/v2/mobileUpdateUserInfo");
            await _driver.OnMain(() =>
            {
                _driver.Find<EntryCell>(profile, "EmailCell").Text = "emma.example.test";
                _driver.Find<Button>(profile, "SaveButton").Command.Execute(null);
            });
            await _driver.WaitForAlert("Incorrect Email format.");

            await _driver.OnMain(() =>
            {
                _driver.Find<EntryCell>(profile, "EmailCell").Text = "employee@example.test";
                // The email is made valid first so that only the one-space first name can fail the
                // second save.
                _driver.Find<EntryCell>(profile, "FirstNameCell").Text = " ";
                _driver.Find<Button>(profile, "SaveButton").Command.Execute(null);
            });
            await _driver.WaitForAlert("Incorrect First Name format.");
            // Neither rejected save added an update request.
            Assert.Equal(sentBefore, _app.Requests().Count(r => r.Path == "/account/v2/mobileUpdateUserInfo"));
        }

        async Task<MyProfilePage> OpenProfile()
        {
            // StartFresh keeps IsFirstInstall, which an earlier sign-in of the run cleared; without
            // it the permission page that SignInToMenu passes is not shown.
            await _driver.OnMain(() => UserDefaultsManager.IsFirstInstall = true);
            await _driver.StartFresh();
            // Signs in with the employee account, then goes through the menu to My Profile.
            var menu = await _driver.SignInToMenu("employee@example.test", "employee123");
            await _driver.OpenMenu(menu, MenuItemEnum.MyProfile);
            return await _driver.WaitForPage<MyProfilePage>();
        }

        static string Picture()
        {
            // The N format gives 32 hex digits without hyphens, so each call writes a new file in
            // the temp folder.
            var file = Path.Combine(Path.GetTempPath(), $"galberio-photo-{Guid.NewGuid():N}.jpg");
            // Writes a short fixed byte array whose path is handed to the picker stub.
            File.WriteAllBytes(file, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0, 0x10, 0x4A, 0x46, 0x49, 0x46, 0, 1, 0xFF, 0xD9 });
            return file;
        }

        /// <summary>Reads a value on the main thread until it passes the check.</summary>
        /// <summary>The body of the last request to this path, once the server has it.</summary>
        async Task<System.Text.Json.JsonElement> Sent(string path)
        {
            // Any logged request to the path ends the wait. The body of the newest such request is
            // then returned.
            await AppDriver.Until(() => _app.Requests().Any(r => r.Path == path));
            return _app.Requests().Last(r => r.Path == path).Body;
        }

        /// <summary>
        /// Reads on the main thread every 50 ms until check passes or the deadline is reached, then
        /// returns the last value read. With the default 20 seconds that is at most about 400
        /// reads, and fewer when reads themselves take time.
        /// </summary>
        async Task<T> Until<T>(Func<T> read, Func<T, bool> check, int seconds = 20)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (true)
            {
                var value = await _driver.OnMain(read);
                if (check(value) || DateTime.Now > until)
                {
                    // On the success path check passes again. On timeout the assertion fails with
                    // the last value in its message.
                    Assert.True(check(value), $"still {value}");
                    return value;
                }
                await Task.Delay(50);
            }
        }
    }
}
