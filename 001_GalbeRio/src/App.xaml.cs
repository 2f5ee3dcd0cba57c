/*
 * Sets up the Xamarin.Forms application and holds app-wide state. The constructor fixes the thread
 * culture, loads the XAML, stores the display settings and version, names the Akavache cache,
 * resets stored defaults on first install, initializes BaseService and opens a login page inside a
 * navigation page. The lifecycle overrides keep IsInForeground current, and OnStart starts App
 * Center analytics and crash reporting. Static members hold the signed-in user's details and
 * shared colours and date formats. Notification ids are drawn at random and kept in a shared list
 * so that no two live notifications share an id.
 */
using Akavache;
using Akavache.Sqlite3;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Client.Chat;
using GalbeRio.Client.Services;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.CustomControls.Control;
using GalbeRio.Helpers;
using GalbeRio.Views.Common.Login.View;

namespace GalbeRio
{
    [Preserve]
    public static class LinkerPreserve
    {
        /// <summary>
        /// Refers to SQLitePersistentBlobCache through typeof, and throws if it ever runs.
        /// </summary>
        static LinkerPreserve()
        {
            throw new Exception(typeof(SQLitePersistentBlobCache).FullName);
        }
    }

    public class PreserveAttribute : Attribute
    {
        public PreserveAttribute()
        {
        }
    }

    public partial class App : Xamarin.Forms.Application
    {
        public static ScheduleEmployeeInfo Employee { get; set; }

        public static int UserId { get; set; }

        public static string UserPassword { get; set; }

        public static string UserLogin { get; set; }

        public static string UserName { get; set; }

        public static QbProvider QbProvider { get; set; }

        /// <summary>
        /// Created by the App constructor, so ProvideNotificationId and RemoveNotificaitonID depend
        /// on an App having been built.
        /// </summary>
        public static List<int> NotificationIds { get; set; }

        public static bool IsInForeground { get; set; }

        public static Color BlueGreenBgColor = Color.FromHex("#ae9143");

        public static Color BarTextColor = Color.White;

        public static Color GrayBgColor = Color.FromHex("#444444");

        public static Color InactiveBgColor = Color.FromHex("#767171");

        public static Color GreenBGColor = Color.FromHex("#70ad47");

        public static Color BlueBorderColor = Color.FromHex("#2f528f");

        public static Color ToastError = Color.FromHex("#FF5353");

        public static Color ToastSuccess = Color.Green;

        public static Color ToastInfo = Color.FromHex("#3498db");

        public static Color ToastWarning = Color.FromHex("#f39c12");

        public static Color LightGrayBgColorAndroid = Color.FromHex("#e3e3e3");

        public static Color LightGrayBgColorIOS = Color.FromHex("#f8f8f8");

        public static Color UnavailableDateBg = Color.FromHex("#f5caca");

        public static Color UnavailableDateBorderColor = Color.FromHex("#d62929");

        public static Color PartiallyUnavailableDateBg = Color.FromHex("#FFD877");

        public static Color PartiallyUnavailableDateBorderColor = Color.FromHex("#FF8642");

        public static Color LeaveDateBorderColor = Color.FromHex("#0576e1");

        public static Color LeaveDateBg = Color.FromHex("#80c0fc");

        public static Color AvailableDateBg = Color.FromHex("#9EDE8D");

        public static Color ComplianceCritical = Color.FromHex("#3A87AD");

        public static Color ComplianceNotCritical = Color.FromHex("#CBCBCB");

        /// <summary>
        /// In en-US a date renders as, for example, "Tue 5 Mar".
        /// </summary>
        public static string DefaultDateFormat = "ddd d MMM";

        /// <summary>
        /// 12-hour clock with marker, e.g. "02:30 PM"; WholeDayTimeFormat below gives the 24-hour
        /// "14:30".
        /// </summary>
        public static string TimeFormat = "hh:mm tt";

        public static string WholeDayTimeFormat = "HH:mm";

        private IBackgroundTasks _bgTasks;

        /// <summary>
        /// One shared instance, so successive draws continue a single sequence instead of reseeding
        /// each time.
        /// </summary>
        private static readonly Random _notificationRandom = new Random();

        public static string QuickBloxUserPassword => "<QUICKBLOX_USER_PASSWORD>";

        public static int AndroidScreenWidth;

        public static int AndroidScreenHeight;

        public static Version ApplicationVersion;

        public static Version ServerApplicationVersion;

        public static string AppStoreApplicationLink = @"https://itunes.apple.com/au/app/rosterapp/id1000000000?mt=8";

        public static string PlayStoreApplicationLink = @"https://play.google.com/store/apps/details?id=com.example.rosterapp&hl=en_AU";

        public static IDisplaySettings DisplaySettings { get; private set; }

        /// <summary>
        /// The notification list and culture are set first, so the XAML loading and service set-up
        /// that follow already see them.
        /// </summary>
        public App(IDisplaySettings settings, Version appVersion)
        {
            NotificationIds = new List<int>();
            SetCultureToUSEnglish();
            InitializeComponent();
            DisplaySettings = settings;
            ApplicationVersion = appVersion;
            // Akavache uses ApplicationName to locate its cache storage, so it is set before
            // BaseService.Initialize and any later cache use.
            BlobCache.ApplicationName = "Elbelix";
            UserDefaultsManager.IsOnMainPage = false;
            UserDefaultsManager.DeviceSession.IsDeviceSessionRequestBusy = false;
            // On a first install, earlier stored defaults are cleared before services read them.
            if (UserDefaultsManager.IsFirstInstall)
            {
                //reseting defaultsmanager
                UserDefaultsManager.ResetDefaults();
            }

            BaseService.Initialize();
            _bgTasks = DependencyService.Get<IBackgroundTasks>();
            MainPage = new CustomNavigationPage(new LoginPage());
        }

        protected override void OnSleep()
        {
            IsInForeground = false;
        }

        protected override void OnResume()
        {
            IsInForeground = true;
        }

        protected override void OnStart()
        {
            IsInForeground = true;
            // Crash reporting started here is what Crashes.TrackError in BuildNumber reports
            // through.
            AppCenter.Start("android=<ANDROID_APP_CENTER_SECRET>;ios=<IOS_APP_CENTER_SECRET>;",
                   typeof(Analytics), typeof(Crashes));
        }

        private void SetCultureToUSEnglish()
        {
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");
        }

        /// <summary>
        /// Parses the platform build string as an integer; a non-numeric string such as "1.2"
        /// throws, the error is reported with the method name, and 0 is returned.
        /// </summary>
        public static int BuildNumber()
        {
            try
            {
                return Int32.Parse(Xamarin.Essentials.AppInfo.BuildString);
            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, string>
                {
                    { Constants.ANALYTICS_METHOD_KEY, "App.BuildNumber"},
                };
                Crashes.TrackError(ex, properties);
                return 0;
            }
        }

        public static int ProvideNotificationId()
        {
            // Next(9999) yields 0 to 9998; the id is recorded so later draws avoid it.
            int id = CheckValidNotificationId(_notificationRandom.Next(9999));
            NotificationIds.Add(id);
            return id;
        }
        public static void RemoveNotificaitonID(int Id)
        {
            // Removes every copy of the id; an id not in the list leaves it unchanged.
            NotificationIds.RemoveAll(i => i == Id);
        }
        /// <summary>
        /// Redraws and recurses until it finds a value not yet in NotificationIds, so each retry
        /// adds one call frame.
        /// </summary>
        private static int CheckValidNotificationId(int id)
        {
            if (NotificationIds.Contains(id))
            {
                id = _notificationRandom.Next(9999);
                return CheckValidNotificationId(id);
            }
            return id;
        }
    }
}
