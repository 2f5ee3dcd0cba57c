// Stand-in for the phone: sets up the Forms platform as the Android head does.
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace GalbeRio.Stubs.Phone
{
    /// <summary>The phone the app runs on; tests and drivers start the app through it.</summary>
    public class Phone
    {
        static Phone _booted;

        public MainThread MainThread { get; } = new MainThread();

        public Alerts Alerts { get; private set; }

        /// <summary>Sets up the Forms platform once per process and returns the phone.</summary>
        public static Phone Boot()
        {
            if (_booted != null)
            {
                return _booted;
            }
            var phone = new Phone();
            Device.PlatformServices = new PlatformServices(phone.MainThread);
            Device.Info = new PhoneDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            phone.Alerts = new Alerts();
            DependencyService.Register<GalbeRio.Common.Interfaces.IDeviceController, PhoneDeviceController>();
            DependencyService.Register<GalbeRio.Client.Interfaces.ISqlite, GalbeRio.Droid.SqliteAndroid>();
            DependencyService.Register<GalbeRio.Interfaces.IMessage, PhoneToast>();
            DependencyService.Register<GalbeRio.Interfaces.IImageProviderService, GalbeRio.Droid.DependencyService.ImageProviderService>();
            DependencyService.Register<GalbeRio.Interfaces.IPDFSaveAndOpen, PhonePdfSaveAndOpen>();
            DependencyService.Register<GalbeRio.Interfaces.IPushNotifcationTokenService, PhonePushToken>();
            DependencyService.Register<GalbeRio.Interfaces.IPermission, PhonePermissions>();
            DependencyService.Register<GalbeRio.Common.Interfaces.ICustomPopUpService, PhonePopUp>();
            DependencyService.Register<GalbeRio.Interfaces.IWidgetPickerService, PhoneWidgetPicker>();
            DependencyService.Register<GalbeRio.Interfaces.IKeyboardNotificationProvider, PhoneKeyboard>();
            DependencyService.Register<GalbeRio.Interfaces.ILocalPushNotificationService, PhoneNotifications>();
            DependencyService.Register<GalbeRio.Interfaces.IIncidentReportService, PhoneIncidentReportUpload>();
            return _booted = phone;
        }

        public App App { get; private set; }

        /// <summary>The page the user sees: the top modal page, else the main page's current page.</summary>
        public Page CurrentPage
        {
            get
            {
                var page = App.MainPage.Navigation.ModalStack.LastOrDefault() ?? App.MainPage;
                while (true)
                {
                    switch (page)
                    {
                        case NavigationPage navigationPage:
                            page = navigationPage.CurrentPage;
                            break;
                        case MasterDetailPage masterDetailPage:
                            page = masterDetailPage.Detail;
                            break;
                        default:
                            return page;
                    }
                }
            }
        }

        static readonly System.Reflection.PropertyInfo IsPlatformEnabled =
            typeof(VisualElement).GetProperty("IsPlatformEnabled");

        static readonly System.Reflection.PropertyInfo AppNavigation =
            typeof(Application).GetProperty("NavigationProxy");

        /// <summary>
        /// Marks a page, and the pages inside it, as drawn by the platform, as a renderer does:
        /// only then does Forms hand its alerts to the phone.
        /// </summary>
        static void ShowOnScreen(Element element)
        {
            if (element is Page page)
            {
                IsPlatformEnabled.SetValue(page, true);
            }
            if (element is NavigationPage navigationPage)
            {
                // A pushed page is shown, and the one it covers hidden, by the platform, which
                // tells them so, as the Android head's navigation renderer does.
                navigationPage.Pushed -= PagePushed;
                navigationPage.Pushed += PagePushed;
                navigationPage.Popped -= PagePopped;
                navigationPage.Popped += PagePopped;
            }
            if (element is MasterDetailPage masterDetailPage)
            {
                // A new detail page is shown, and the one it replaces hidden, by the platform.
                masterDetailPage.PropertyChanging -= DetailChanging;
                masterDetailPage.PropertyChanging += DetailChanging;
                masterDetailPage.PropertyChanged -= DetailChanged;
                masterDetailPage.PropertyChanged += DetailChanged;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                ShowOnScreen(child);
            }
        }

        /// <summary>Gives the main page the screen's size, as the renderer does when it shows it.</summary>
        static void LayOutOnScreen(Page page)
        {
            page.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));
        }

        static void PagePushed(object sender, NavigationEventArgs e)
        {
            var stack = ((NavigationPage)sender).Navigation.NavigationStack;
            if (stack.Count > 1)
            {
                stack[stack.Count - 2].SendDisappearing();
            }
            e.Page.SendAppearing();
        }

        static void PagePopped(object sender, NavigationEventArgs e)
        {
            e.Page.SendDisappearing();
            ((NavigationPage)sender).CurrentPage?.SendAppearing();
        }

        static void DetailChanging(object sender, PropertyChangingEventArgs e)
        {
            if (e.PropertyName == nameof(MasterDetailPage.Detail))
            {
                Show(((MasterDetailPage)sender).Detail, false);
            }
        }

        static void DetailChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MasterDetailPage.Detail))
            {
                Show(((MasterDetailPage)sender).Detail, true);
            }
        }

        /// <summary>
        /// Tells a page that it appears or disappears, as its renderer does when its view is
        /// attached to or detached from the window: a menu page its detail page too, and its menu
        /// where the menu's drawer is attached or detached with it (not under a modal page); a
        /// navigation page its current page.
        /// </summary>
        static void Show(Page page, bool appearing, bool withMenu = true)
        {
            if (page == null)
            {
                return;
            }
            if (appearing)
            {
                page.SendAppearing();
            }
            else
            {
                page.SendDisappearing();
            }
            if (page is MasterDetailPage masterDetailPage)
            {
                if (withMenu)
                {
                    Show(masterDetailPage.Master, appearing);
                }
                Show(masterDetailPage.Detail, appearing);
            }
        }

        /// <summary>The page on top: the last modal page, else the main page.</summary>
        Page TopPage => App.MainPage.Navigation.ModalStack.LastOrDefault() ?? App.MainPage;

        /// <summary>The page on top and the main page with its menu go from the screen.</summary>
        void LeaveScreen()
        {
            Show(TopPage, false);
            Show(App.MainPage, false);
        }

        /// <summary>Creates the app as the Android head's MainActivity does and sends it start.</summary>
        public Task StartApp()
        {
            return MainThread.Run(() =>
            {
                // A new start ends the app that ran before, whose pages go from the screen.
                if (App != null)
                {
                    LeaveScreen();
                }
                App = new App(new PhoneDisplaySettings(), Version.Parse(Xamarin.Essentials.AppInfo.VersionString));
                Application.Current = App;
                var navigation = new PhoneNavigation();
                ((NavigationProxy)AppNavigation.GetValue(App)).Inner = navigation;
                ShowOnScreen(App.MainPage);
                // A new main page is a new root on the phone: the page on top goes with the modal
                // pages, and the new one is drawn, laid out to the screen and told it appears, as
                // the renderer does; a new main page (the menu after sign-in) is not announced as
                // a descendant.
                App.PropertyChanging += (sender, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage))
                    {
                        LeaveScreen();
                    }
                };
                App.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage))
                    {
                        navigation.Reset();
                        ShowOnScreen(App.MainPage);
                        LayOutOnScreen(App.MainPage);
                        Show(App.MainPage, true);
                    }
                };
                App.DescendantAdded += (sender, e) => ShowOnScreen(e.Element);
                LayOutOnScreen(App.MainPage);
                // A modal page is shown over the page on top, which it hides, and on closing
                // uncovers it again; the platform tells them so, as the Android head's renderers
                // do.
                App.ModalPushing += (sender, e) =>
                {
                    ShowOnScreen(e.Modal);
                    Show(TopPage, false, false);
                };
                App.ModalPushed += (sender, e) => Show(e.Modal, true);
                App.ModalPopped += (sender, e) =>
                {
                    Show(e.Modal, false);
                    Show(TopPage, true, false);
                };
                App.SendStart();
                Show(App.MainPage, true);
                return Task.CompletedTask;
            });
        }
    }

    class PhoneDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(411, 731);
        public override double ScalingFactor => 2.625;
    }
}
