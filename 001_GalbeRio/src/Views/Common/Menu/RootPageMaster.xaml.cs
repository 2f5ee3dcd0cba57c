/*
 * Runs the side menu. The constructor builds the menu's view model from dependency-service lookups
 * and the shared welfare-check manager, then routes the view model's navigation events to handlers
 * that push modal pages on the main thread. MessagingCenter subscriptions are added each time the
 * page appears and partly removed when it disappears. Badge counts come in from the cached-data
 * event and go to the view model. A single page is kept in a static field behind Instance, and
 * ResetInstance drops it. Admin item pages are not pushed here but handed out through
 * NavigatePageEventHandler.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.ValueConverter;
using GalbeRio.ViewModels.Nfc;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.InitialRequest;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;
using GalbeRio.Interfaces;
using GalbeRio.Views.Common.WelfareCheck;
using GalbeRio.CustomControls.Control;
using GalbeRio.Views.Common.ComplianceForm;
using GalbeRio.Helpers;
using GalbeRio.Views.Common.ComplianceRenewal;
using GalbeRio.Views.Common.MobileTimeClock;
using GalbeRio.Views.Common.MobileTimeClockv2.View;
using System.Linq;
using GalbeRio.Common.Models.Question;
using GalbeRio.Client.Services;
using GalbeRio.Common.Models.WelfareCheck;
using GalbeRio.Common;
using static GalbeRio.Common.Constants;
using GalbeRio.CustomViews.QRScan;
using GalbeRio.Views.Common.Login.View;
using GalbeRio.Views.GenericView.TabbedViewBase;
using GalbeRio.Views.Common.WadgeAdvancement;
using GalbeRio.UtilityClass.NFC;
using GalbeRio.Views.Common.NFCScan;

namespace GalbeRio.Views.Common.Menu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RootPageMaster : ContentPage
    {
        /// <summary>
        /// Backing field for Instance; ResetInstance sets it to null so the next Instance access
        /// builds a new page.
        /// </summary>
        private static RootPageMaster instance;
        /// <summary>
        /// Assigned once in the constructor and also used as the BindingContext; the handlers wired
        /// in ProvideEventHandlers listen to its events.
        /// </summary>
        public RootPageViewModel _rootPageViewModel;
        public ListView ListView;

        /// <summary>
        /// Raised with a null sender when the view model asks for an admin item page; this page
        /// does not push that page itself but leaves it to whoever subscribes.
        /// </summary>
        public EventHandler<ContentPage> NavigatePageEventHandler;
        /// <summary>
        /// True until the first Appearing, so CheckForceClockOutContext runs only once for each
        /// page instance.
        /// </summary>
        private Boolean _isInitialLoad;

        /// <summary>
        /// Shared manager from GetInstance; the same object goes to the view model and is called by
        /// the DashboardLoad subscription.
        /// </summary>
        WelfareCheckManager _welfareCheck;
        #region Constructor

        public RootPageMaster()
        {
            _isInitialLoad = true;
            _welfareCheck = WelfareCheckManager.GetInstance();

            InitializeComponent();

            // Services are resolved once, when the page is built, and passed in the order the view
            // model constructor takes them.
            BindingContext = _rootPageViewModel = new RootPageViewModel(
                DependencyService.Get<IDialogService>(),
                DependencyService.Get<IEmployeeService>(),
                DependencyService.Get<ITimeClockService>(),
                DependencyService.Get<IIncidentReportService>(),
                DependencyService.Get<IPolicyDocumentService>(),
                DependencyService.Get<IWageAdvancementService>(),
                DependencyService.Get<ICompanyService>(),
                _welfareCheck,
                DependencyService.Get<IRunsheetService>(),
                DependencyService.Get<IActionLogService>());
            
            // Must come after the view model is assigned, because it subscribes to the view
            // model's events.
            ProvideEventHandlers();
            
            Appearing += RootPageMaster_Appearing;

            Disappearing += RootPageMaster_Disappearing;

        }

        /// <summary>
        /// Only the force-logout and clock subscriptions are removed here, so a
        /// DeviceSessionExpired message sent while this page is hidden is not handled by it. The
        /// welfare-check and compliance-form subscriptions are left in place.
        /// </summary>
        void RootPageMaster_Disappearing(object sender, EventArgs e)
        {
            MessagingCenter.Unsubscribe<object>(this, MessagingCenterKey.DeviceSessionExpired.ToString());
            foreach (var clockSignal in ClockSignals)
            {
                MessagingCenter.Unsubscribe<object>(this, clockSignal.ToString());
            }
        }

        /// <summary>
        /// Sent after a clock in or out and when the clock pages close: the clock button is named
        /// again.
        /// </summary>
        static readonly MessagingCenterKey[] ClockSignals = { MessagingCenterKey.SliderTimeClockUpdate, MessagingCenterKey.MobiletimeClockDetached, MessagingCenterKey.ForceClockOutPopped };

        /// <summary>
        /// Runs on every appearance. The subscriptions below are made again each time the page is
        /// shown; the welfare-check and compliance-form ones, kept while hidden, are dropped first
        /// so each push is handled once.
        /// </summary>
        void RootPageMaster_Appearing(object sen, EventArgs e)
        {
            // Marks the menu as shown for code that reads UserDefaultsManager; this class never
            // sets it back.
            UserDefaultsManager.IsOnMainPage = true;

            if (_isInitialLoad)
            {
                // The force-clock-out check happens only on the first appearance; later clock
                // changes reach the page through the ClockSignals messages.
                _rootPageViewModel.CheckForceClockOutContext();
                _isInitialLoad = false;
            }

            MessagingCenter.Unsubscribe<object, bool>(this, MessagingCenterKey.DashboardLoad.ToString());
            MessagingCenter.Unsubscribe<object, string>(this, MessagingCenterKey.COMPLIANCE_FORM.ToString());
            MessagingCenter.Subscribe<object, bool>(this, MessagingCenterKey.DashboardLoad.ToString(), (obj, isFromAppStart) =>
            {
                // The flag from the message is passed unchanged to the welfare-check manager.
                _welfareCheck.GetDetails(isFromAppStart);
            });

            MessagingCenter.Subscribe<object, string>(this, MessagingCenterKey.COMPLIANCE_FORM.ToString(), async (obj, notificationId) =>
            {
                // Pushes the page on the UI thread, since the message may be sent from another
                // thread and navigation has to run on the main one.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The parse result is ignored: a notification ID that is not a number leaves
                    // reportId at 0, and 0 is still looked up.
                    int.TryParse(notificationId, out int reportId);
                    // The cached report is cast explicitly, so a report of another non-null type
                    // throws instead of opening the form.
                    var complianceForm = (GalbeRio.Common.Models.ComplianceForm.ComplianceSubmitted)await CachedData.Instance.CachedIncidentReport.Report(reportId, ReportType.All);
                    // PopModal matches the modal push on the next line.
                    var addView = new AddCompliancePage(complianceForm, NavigationPopType.PopModal);
                    await Navigation.PushModalAsync(new CustomNavigationPage(addView));
                });
            });

            // All DeviceSessionExpired messages go to ProcessForceLogout, whose flag lets only the
            // first of a burst act.
            MessagingCenter.Subscribe<object>(this, MessagingCenterKey.DeviceSessionExpired.ToString(), ProcessForceLogout);
            foreach (var clockSignal in ClockSignals)
            {
                // Each of the three keys leads to the same clock-status refresh.
                MessagingCenter.Subscribe<object>(this, clockSignal.ToString(), sender => _rootPageViewModel.RefreshClockStatus());
            }

            // Due statuses are refreshed on every appearance, not only the first.
            _rootPageViewModel.RefreshDueStatuses();
        }

        public static RootPageMaster Instance
        {
            get
            {
                // Built lazily on first access and again after ResetInstance; a new page starts
                // with the session-expired flag cleared, so a later expiry can show its alert
                // again.
                if (instance == null)
                {
                    instance = new RootPageMaster();
                    instance._rootPageViewModel.IsDeviceSessionExpiredTriggered = false;
                }

                return instance;
            }

        }

        void ProvideEventHandlers()
        {
           

            // Badge updates come from the shared cache; a null argument or any type other than
            // EmployeeRequest is ignored.
            CachedData.Instance.CacheBadgeCountEventHandler += ((sender, args) =>
            {
                if (args == null)
                {
                    return;
                }

                if (args is EmployeeRequest response)
                {
                    // For example, RequiredComplianceCount 3 sets the My Profile badge to 3.
                    int deficiencyCount = response.RequiredComplianceCount;
                    _rootPageViewModel.UpdateBadgeCount(MenuItemEnum.MyProfile, deficiencyCount);

                    // The counts are missing while the initial request has come back empty.
                    int policyCount = response.PolicyDocumentCount?.TotalCount ?? 0;
                    _rootPageViewModel.UpdateBadgeCount(MenuItemEnum.DocumentLibrary, policyCount);
                }
            });

            // Each view-model event is matched to one handler in the Private Methods region.
            _rootPageViewModel.NavigateToScanNFCPage += OnNavigateToScanNfcPage;
            _rootPageViewModel.NavigateToScanQRCodePage += OnNavigateToScanQrCodePage;
            _rootPageViewModel.NavigateToCustomerManageSites += OnNavigateToCustomerManageSites;
            _rootPageViewModel.NavigateToClockErrorPage += OnNavigateToClockErrorPage;
            _rootPageViewModel.NavigateToClockPage += OnNavigateToClockPage;
            _rootPageViewModel.NavigateToForceClockOutPage += OnNavigateToForceClockOutPage;
            _rootPageViewModel.NavigateToUnScheduledShiftPage += OnNavigateToUnScheduledShiftPage;
            _rootPageViewModel.NavigateToAdminItemPage += OnNavigateToAdminItemPage;
            _rootPageViewModel.NavigateModalRenewalListPage += OnNavigateToModalRenewalListPage;
            _rootPageViewModel.NavigateToWelfareCheckPage += OnNavigateToWelfareCheckPage;
        }

        #endregion

        #region RootPageMaster Methods
        /// <summary>
        /// Forwards the count unchanged to the view model.
        /// </summary>
        public void UpdateUnseenOfferedShiftsCount(int count)
        {
            _rootPageViewModel.UpdateUnseenOfferedShiftsCount(count);
        }

        /// <summary>
        /// Drops this menu: it stops answering welfare-check and compliance-form pushes, which it
        /// keeps while hidden as the current menu.
        /// </summary>
        public void ResetInstance()
        {
            MessagingCenter.Unsubscribe<object, bool>(this, MessagingCenterKey.DashboardLoad.ToString());
            MessagingCenter.Unsubscribe<object, string>(this, MessagingCenterKey.COMPLIANCE_FORM.ToString());
            // The view model also leaves the welfare check before the static reference is cleared.
            _rootPageViewModel.LeaveWelfareCheck();
            instance = null;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Passes the item to the view model's HighLightMenuItem; any badge change happens there.
        /// </summary>
        public void ResetBadgeCount(MenuItem menuItem)
        {
            _rootPageViewModel.HighLightMenuItem(menuItem);
        }

        #endregion

        #region Private Methods

        private async void OnNavigateToScanNfcPage(object sender, EventArgs args)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Availability is checked before the enabled state, so a device without NFC gets
                // its own message and NFC that is switched off gets another.
                var isNfcAvailableAndEnabled = NFCUtility.GetInstance().IsAvailable();

                if (!isNfcAvailableAndEnabled)
                {
                    await DisplayAlert(Constants.ALERTVIEW_FAILED_TITLE, "Device does not support NFC Scan.", Constants.ALERTVIEW_OK);
                }
                else if (!NFCUtility.GetInstance().IsEnabled())
                {
                    await DisplayAlert(Constants.ALERTVIEW_FAILED_TITLE, "NFC Scan is not enabled", Constants.ALERTVIEW_OK);
                }
                else
                {
                    await Navigation.PushModalAsync(new CustomNavigationPage(new NFCScanPage(NfcScanType.Site)));
                }
            });
        }

        private async void OnNavigateToScanQrCodePage(object sender, EventArgs eventArgs)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {

                // The checks run in this order: camera support, camera permission, location
                // permission, GPS. The first that fails shows its alert and stops, so the scanner
                // opens only when all pass.
                if (!DependencyService.Get<IImageProviderService>().IsTakePhotoSupported())
                {
                    await DisplayAlert(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_TAKE_PHOTO_NOT_SUPPORTED_MESSAGE, Constants.ALERTVIEW_OK);
                    return;
                }

                var cameraPermission = await CheckAndRequestCameraPermission();


                if (cameraPermission != Xamarin.Essentials.PermissionStatus.Granted)
                {
                    await DisplayAlert(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_CAMERA_PERMISSION_NEEDED_MESSAGE, Constants.ALERTVIEW_OK);
                    return;
                }

                var geoManager = new GeolocatorManager();
                var locationPermissionStatus = await geoManager.LocationPermissionStatus();

                // Only Android with location denied gets the OK/Cancel alert that can open
                // settings; on other platforms a denied status goes on to the GPS check.
                if (locationPermissionStatus == Plugin.Permissions.Abstractions.PermissionStatus.Denied && Device.RuntimePlatform == Device.Android)
                {
                    if (await DisplayAlert(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_TIMECLOCK_LOCATION_PERMISSION_DENIED_MESSAGE, Constants.ALERTVIEW_OK, Constants.ALERTVIEW_CANCEL))
                    {
                        DependencyService.Get<ISettings>().OpenSettings();
                    }
                    return;
                }


                if (!await geoManager.IsGPSEnabledAsync())
                {
                    // This already runs on the main thread, so the nested call only queues the
                    // push for later.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                	    // Unlike the scanner, the error page is pushed without a
                	    // CustomNavigationPage wrapper.
                	    await Navigation.PushModalAsync(new MobileTimeClockErrorPage(MobileTimeClockErrorType.GPSNotEnabled, TimeClockStatus.UnscheduledShifts));
                    });
                    return;
                }

                // Reached only when the camera is supported, camera permission is Granted,
                // location is not Android-denied and GPS is on.
                await Navigation.PushModalAsync(new CustomNavigationPage(new QRScanPage(QrScanPageType.Site)));

            });
        }

        private async void OnNavigateToCustomerManageSites(object sender, EventArgs eventArgs)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var sitePage = new CustomerManagedSitesPage(true);
                // The caller is recorded under the key Source, next to the title set on the next
                // line.
                sitePage.Parameters.Add("Source", MenuItemEnum.IncidentCustomerAdd.ToString());
                sitePage.Title = "Select Site";
                await Navigation.PushModalAsync(new CustomNavigationPage(sitePage));
            });
        }
        private async void OnNavigateToClockErrorPage(object sender, EventArgs eventArgs)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The error type and status are fixed here, whatever the view model reports.
                await Navigation.PushModalAsync(new MobileTimeClockErrorPage(MobileTimeClockErrorType.GPSNotEnabled, TimeClockStatus.UnscheduledShifts));
            });
        }
        private async void OnNavigateToClockPage(object sender1, MobileTimeClockContext mobileTimeClockContext)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The clock context from the event is passed straight to the clock page.
                await Navigation.PushModalAsync(new CustomNavigationPage(new MobileTimeClockPage(mobileTimeClockContext)));
            });
        }
        private async void OnNavigateToForceClockOutPage(object sender1, EmployeeScheduleShift employeeScheduleShift)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The shift from the event is shown with false as the second argument.
                await Navigation.PushModalAsync(new CustomNavigationPage(new ForceClockOutPage(employeeScheduleShift, false)));
            });
        }

        private async void OnNavigateToUnScheduledShiftPage(object sender, List<Question> questions)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The questions list is passed as received, with the page shown in its modal
                // presentation type.
                await Navigation.PushModalAsync(new MobileTimeClockUnscheduleShiftPage(Views.Common.MobileTimeClockv2.View.TimeClockUnscheduledPresentedType.Modal, questions));
            });
        }

        private void OnNavigateToAdminItemPage(object sender, ContentPage contentPage)
        {
            // The view model's sender is dropped; subscribers get null and the page to show.
            NavigatePageEventHandler?.Invoke(null, contentPage);
        }

        private void OnNavigateToModalRenewalListPage(object sender, EventArgs eventArgs)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Opens the renewal list for the signed-in employee, with all three flags set to
                // true.
                await Navigation.PushModalAsync(new CustomNavigationPage(new ComplianceRenewalListPage(UserDefaultsManager.CurrentUserEmployeeId, true, true, true)));
            });
        }

        private void OnNavigateToWelfareCheckPage(object sender, WelfareCheckNotification welfareCheckNotification)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The notification from the view model goes straight to the welfare-check page,
                // pushed without a navigation wrapper.
                await Navigation.PushModalAsync(new WelfareCheckPage(welfareCheckNotification));
            });
        }

        /// <summary>
        /// Returns Granted at once when already granted. On iOS a Denied status is returned without
        /// asking again. Every other case prompts the user and returns the answer; for example, an
        /// Unknown status on Android shows the system dialog.
        /// </summary>
        public async Task<Xamarin.Essentials.PermissionStatus> CheckAndRequestCameraPermission()
        {
            var permission = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Camera>();
            if (permission == Xamarin.Essentials.PermissionStatus.Granted)
                return permission;

            //Hack for camera on iOS
            if (permission == Xamarin.Essentials.PermissionStatus.Denied && Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.iOS)
                return permission;

            permission = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.Camera>();
            return permission;
        }

        /// <summary>
        /// Several DeviceSessionExpired messages can arrive together. The flag lets only the first
        /// one show the alert and replace the main page.
        /// </summary>
        private void ProcessForceLogout(object sender)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The check runs inside the main-thread block, so queued messages are handled one
                // after another, and the second finds the flag already set.
                if (_rootPageViewModel.IsDeviceSessionExpiredTriggered)
                    return;

                try
                {
                    _rootPageViewModel.IsDeviceSessionExpiredTriggered = true;

                    await DisplayAlert(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_DEVICE_SESSION_EXPIRED_RELOGIN_MESSAGE, Constants.ALERTVIEW_OK);
                    // Replacing MainPage with the login page takes the whole menu off screen.
                    Application.Current.MainPage = new CustomNavigationPage(new LoginPage());
                }
                catch (Exception)
                {
                    // If the alert or the page swap throws, the flag is cleared so the next expiry
                    // message can try again.
                    _rootPageViewModel.IsDeviceSessionExpiredTriggered = false;
                }
            });
        }

		private void WadgeAdvancementButton_OnClicked(object sender, EventArgs e)
		{
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Tabs appear in the order they are added: Withdraw first, then History.
                List<TabbedView> tabbedViews = new List<TabbedView>();

                // The withdraw tab gets ReloadWadgeAdvancementDetail as its callback, so the
                // available funds can be refreshed from the view model.
                tabbedViews.Add(new TabbedView
                {
                    ContentView = new WageAdvancementWithdrawPage(ReloadWadgeAdvancementDetail),
                    Name = "Withdraw",
                }); 

                tabbedViews.Add(new TabbedView
                {
                    ContentView = new WageAdvancementHistoryPage(),  
                    Name = "History",
                });

                // The tap is logged before the page is pushed, so it is recorded even if the push
                // fails.
                _rootPageViewModel.AddActionLog(Constants.ActionLog.WAGE_ADVANCEMENT_BUTTON_TAPPED);
                TabbedViewBasePage tabbedViewBasePage = new TabbedViewBasePage(tabbedViews, "Wage Advancement", TabTypeEnum.WadgeAdvancement, true);

			    await Navigation.PushModalAsync(new CustomNavigationPage(tabbedViewBasePage));
            });
		}

        /// <summary>
        /// Callback given to the withdraw tab; it only asks the view model to reload the employee's
        /// available funds.
        /// </summary>
        private void ReloadWadgeAdvancementDetail(object o, EventArgs e)
        {
            _rootPageViewModel.UpdateEmployeeAvailableFunds();
        }
        #endregion


    }
}
