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

        /// <summary>Creates the app as the Android head's MainActivity does and sends it start.</summary>
        public Task StartApp()
        {
            return MainThread.Run(() =>
            {
                App = new App(new PhoneDisplaySettings(), Version.Parse(Xamarin.Essentials.AppInfo.VersionString));
                Application.Current = App;
                var navigation = new PhoneNavigation();
                ((NavigationProxy)AppNavigation.GetValue(App)).Inner = navigation;
                ShowOnScreen(App.MainPage);
                // A new main page is a new root on the phone: the modal pages go and it is drawn.
                // It is laid out to the screen, as the renderer does; a new main page (the menu
                // after sign-in) is not announced as a descendant.
                App.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage))
                    {
                        navigation.Reset();
                        ShowOnScreen(App.MainPage);
                        LayOutOnScreen(App.MainPage);
                    }
                };
                App.DescendantAdded += (sender, e) => ShowOnScreen(e.Element);
                App.ModalPushing += (sender, e) => ShowOnScreen(e.Modal);
                LayOutOnScreen(App.MainPage);
                App.SendStart();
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
