using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using GalbeRio.Helpers;
using GalbeRio.Stubs.Phone;
using Xamarin.Forms;
using Xunit;

namespace GalbeRio.Tests
{
    /// <summary>
    /// Drives the app on the phone stand-in: a fresh start, work on the main thread, waiting for a
    /// page, and the sign-in form.
    /// </summary>
    public class AppDriver
    {
        public Phone Phone { get; }

        int _alertsBeforeStart;

        public AppDriver(AppFixture fixture)
        {
            Phone = fixture.Phone;
        }

        /// <summary>Starts the app as on a newly installed phone.</summary>
        public async Task StartFresh()
        {
            await OnMain(() =>
            {
                UserDefaultsManager.IsFirstInstall = true;
                UserDefaultsManager.ResetDefaults();
                // A new install is a new process too: the app's cache and in-memory data start
                // empty.
                Akavache.BlobCache.LocalMachine = new Akavache.Sqlite3.SQLitePersistentBlobCache();
                typeof(CachedData).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            });
            await Plugin.Geolocator.CrossGeolocator.Current.StopListeningAsync();
            while (Phone.Alerts.Answers.TryDequeue(out _))
            {
            }
            _alertsBeforeStart = Phone.Alerts.Shown.Count;
            await Phone.StartApp();
        }

        public Task<T> OnMain<T>(Func<T> work) => Phone.MainThread.Run(() => Task.FromResult(work()));

        public Task OnMain(Action work) => Phone.MainThread.Run(() => { work(); return Task.CompletedTask; });

        public Task<Page> CurrentPage() => OnMain(() => Phone.CurrentPage);

        /// <summary>Waits until the page on top is a T, and returns it.</summary>
        public async Task<T> WaitForPage<T>(int seconds = 20) where T : Page
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until)
            {
                if (await CurrentPage() is T page)
                {
                    return page;
                }
                await Task.Delay(50);
            }
            throw new TimeoutException($"{typeof(T).Name} not shown; showing {(await CurrentPage())?.GetType().Name}; alerts: {string.Join(" | ", Phone.Alerts.Shown.Select(a => a.ToString()))}");
        }

        /// <summary>Waits until an alert with this text in its message has been shown since the start.</summary>
        public async Task<ShownAlert> WaitForAlert(string messagePart, int seconds = 20)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until)
            {
                var alert = Phone.Alerts.Shown.Skip(_alertsBeforeStart).LastOrDefault(a => a.Message != null && a.Message.Contains(messagePart));
                if (alert != null)
                {
                    return alert;
                }
                await Task.Delay(50);
            }
            throw new TimeoutException($"no alert with '{messagePart}'; alerts: {string.Join(" | ", Phone.Alerts.Shown.Select(a => a.ToString()))}");
        }

        public T Find<T>(Page page, string name) where T : Element
        {
            var element = page.FindByName<T>(name);
            Assert.NotNull(element);
            return element;
        }

        /// <summary>
        /// Signs in and waits for the main menu, passing the permission page a new install shows
        /// first.
        /// </summary>
        public async Task<Views.Common.Menu.RootPageMaster> SignInToMenu(string user, string password)
        {
            await SignIn(user, password);
            var priming = await WaitForPage<Views.Common.OnboardProcess.PermissionPrimingPage>();
            await OnMain(() => Find<Button>(priming, "ContinueButton").SendClicked());
            await WaitForPage<Views.Common.Menu.RootPageDetail>();
            return await OnMain(() => (Views.Common.Menu.RootPageMaster)((MasterDetailPage)Phone.App.MainPage).Master);
        }

        /// <summary>
        /// Opens a main menu entry as a tap does: a list entry is selected, a grid entry runs the
        /// grid's bound command.
        /// </summary>
        public Task OpenMenu(Views.Common.Menu.RootPageMaster menu, Views.Common.Menu.MenuItemEnum item)
        {
            return OnMain(() =>
            {
                var viewModel = (Views.Common.Menu.RootPageViewModel)menu.BindingContext;
                var entries = viewModel.RootPageMenuItems;
                var listEntry = entries.OfType<Views.Common.Menu.RootPageMenuItem>().FirstOrDefault(m => m.MenuItemEnum == item);
                if (listEntry != null)
                {
                    menu.MenuItemsListView.SelectedItem = listEntry;
                    return;
                }
                var gridEntry = entries.OfType<Views.Common.Menu.RootPageGridMenuItem>().SelectMany(g => g.Items).FirstOrDefault(m => m.MenuItemEnum == item);
                Assert.True(gridEntry != null, $"no menu entry {item}");
                viewModel.OnAdminViewSelectedCommand.Execute(gridEntry);
            });
        }

        /// <summary>Fills in the sign-in form and taps Login.</summary>
        public async Task SignIn(string user, string password)
        {
            var login = await WaitForPage<Views.Common.Login.View.LoginPage>();
            await OnMain(() =>
            {
                Find<Entry>(login, "EmailEntry").Text = user;
                Find<Entry>(login, "PasswordEntry").Text = password;
                Find<Button>(login, "LoginButton").SendClicked();
            });
        }

        /// <summary>Taps a view as a finger does: its own tap, or the nearest parent's.</summary>
        public static void Tap(View view)
        {
            var target = view;
            while (!target.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                target = (View)target.Parent;
            }
            target.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(target);
        }

        public static T Descendant<T>(Element element) where T : Element => Descendants<T>(element).First();

        /// <summary>Every element of this type inside the element (inside a cell's view for a cell).</summary>
        public static IEnumerable<T> Descendants<T>(Element element) where T : Element
        {
            var root = element is ViewCell cell ? cell.View : element;
            foreach (var child in ((IElementController)root).LogicalChildren)
            {
                if (child is T found)
                {
                    yield return found;
                }
                foreach (var inner in Descendants<T>(child))
                {
                    yield return inner;
                }
            }
        }

        /// <summary>Taps the Previous or Next button of the week picker on the page.</summary>
        public Task TapWeek(Element page, string button)
        {
            return OnMain(() => Descendants<Button>(Descendant<CustomViews.WeekPickerView>(page)).Single(b => b.Text == button).SendClicked());
        }

        /// <summary>
        /// Puts a data file into the server's data folder for the length of a test; tests share
        /// the one server, so it is removed again when disposed.
        /// </summary>
        public static IDisposable DataFile(string relativePath, string json)
        {
            var path = System.IO.Path.Combine(Stubs.Server.StubServer.DefaultDataDir, relativePath);
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            System.IO.File.WriteAllText(path, json);
            return new Forget(() => System.IO.File.Delete(path));
        }

        /// <summary>
        /// Has the server answer GETs of a path with this JSON until disposed: the body is stored
        /// as the server stores what the app sends, and forgotten at the end. An answer that one
        /// test needs (a clock-in state, a shift to force out) is kept out of the data folder so
        /// other areas' tests keep their own.
        /// </summary>
        public static async Task<IDisposable> ServerAnswers(string path, string json)
        {
            var http = new System.Net.Http.HttpClient { BaseAddress = new Uri(GalbeRio.Stubs.Server.StubServer.DefaultUrl) };
            (await http.PostAsync(path, new System.Net.Http.StringContent(json, System.Text.Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();
            return new Forget(() => http.DeleteAsync(path).GetAwaiter().GetResult().Dispose());
        }

        sealed class Forget : IDisposable
        {
            readonly Action _forget;
            public Forget(Action forget) => _forget = forget;
            public void Dispose() => _forget();
        }

        /// <summary>Waits until the condition holds, checked off the main thread.</summary>
        public static async Task Until(Func<bool> condition, int seconds = 20)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > until)
                {
                    throw new TimeoutException("condition not met");
                }
                await Task.Delay(50);
            }
        }
    }
}
