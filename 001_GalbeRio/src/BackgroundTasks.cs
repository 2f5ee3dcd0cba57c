/*
 * Fetches company, employee and lookup data from the app's services, stores it in Akavache's
 * LocalMachine cache and then has the CachedData singleton reload it, so other screens read the
 * cached copy rather than these methods' return values. It also registers the device for push
 * notifications on iOS or Android, and runs the Geolocator listener that keeps
 * CachedData.MobilePositionGPS current. The assembly attribute registers the class with
 * Xamarin.Forms DependencyService, and the constructor resolves every service it needs from that
 * same container. Most methods catch and discard exceptions, so a failed fetch leaves the earlier
 * cached data in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.Account;
using GalbeRio.Helpers;
using GalbeRio.Interfaces;
using GalbeRio.Views.Common.Menu;

[assembly: Xamarin.Forms.Dependency(typeof(GalbeRio.BackgroundTasks))]

namespace GalbeRio
{
    public class BackgroundTasks : IBackgroundTasks
    {
        /// <summary>
        /// Service fields are resolved once in the constructor; a service that is not registered
        /// leaves its field null, and calls through it then fail inside the methods' catch blocks.
        /// </summary>
        private ICompanyService _companyService;
        private ITimesheetService _timesheetService;
        private IEmployeeService _employeeService;
        private IPushNotificationService _pushNotifService;
        private IScheduleService _scheduleService;
        private ITimeClockService _timeClockService;

        public BackgroundTasks()
        {
            _companyService = Xamarin.Forms.DependencyService.Get<ICompanyService>();
            _timesheetService = Xamarin.Forms.DependencyService.Get<ITimesheetService>();
            _employeeService = Xamarin.Forms.DependencyService.Get<IEmployeeService>();
            _pushNotifService = Xamarin.Forms.DependencyService.Get<IPushNotificationService>();
            _scheduleService = Xamarin.Forms.DependencyService.Get<IScheduleService>();
            _timeClockService = Xamarin.Forms.DependencyService.Get<ITimeClockService>();

            //retrieve all available timesheetentrytypes in background
            var task3 = Task.Run(() =>
            {
                return GetTimesheetEntryTypes();
            });

            var task4 = Task.Run(() =>
            {
               return GetLeaveTypes();
            });
        }

        /// <summary>
        /// Returns the service's config, or null both when the service returns null and when
        /// anything throws, so callers cannot tell the two apart.
        /// </summary>
        public async Task<CompanyConfigModel> GetCompanyConfig(int employeeId, int companyId)
        {
            try
            {
                IBlobCache blobCacheDB = BlobCache.LocalMachine;

                var config = await _companyService.GetCompanyConfig(employeeId, companyId);

                if (config != null)
                {
                    await SaveCompanyConfigAsync(config);
                }

                return config;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike GetCompanyConfig this has no catch, so a service failure reaches the caller; a
        /// save failure does not, because SaveEmployeeClaimsAsync swallows it.
        /// </summary>
        public async Task<EmployeeClaim> GetEmployeeConfig()
        {
            var config = await _companyService.GetEmployeeClaim();

            if (config != null)
            {
                await SaveEmployeeClaimsAsync(config);
            }

            return config;
        }

        public async Task SaveEmployeeClaimsAsync(EmployeeClaim employeeClaim)
        {
            try
            {
                IBlobCache blobCacheDB = BlobCache.LocalMachine;
                // The blob must be written before SetEmployeeClaims runs, because that call
                // refreshes CachedData from the stored data.
                await blobCacheDB.InsertObject("EmployeeClaim", employeeClaim).GetAwaiter();
                await CachedData.Instance.SetEmployeeClaims();
            }
            catch
            { }
        }

        public async Task SaveCompanyConfigAsync(CompanyConfigModel companyConfig)
        {
            try
            {
                // The chat flag is read before the new config is cached so the old and new values
                // can be compared afterwards.
                var ischatenabled = UserDefaultsManager.IsCompanyChatEnabled;

                IBlobCache blobCacheDB = BlobCache.LocalMachine;
                await blobCacheDB.InsertObject("CompanyConfig", companyConfig).GetAwaiter();
                await CachedData.Instance.SetCompanyConfig();

                // Unsubscribes only on a change from enabled to disabled with a stored handle: if
                // chat was on, SetCompanyConfig turns it off and the handle is non-empty, the
                // device id is unsubscribed; going from off to on does nothing here.
                if (ischatenabled && !UserDefaultsManager.IsCompanyChatEnabled && UserDefaultsManager.PushNotifHandle.Length > 0)
                {
                    var deviceId = Xamarin.Forms.DependencyService.Get<Common.Interfaces.IDeviceController>().GetIdentifier();
                    await App.QbProvider.UnsubscribeForPushNotificationAsync(deviceId);
                }
            }
            catch
            { }
        }

        public async Task GetUnseenOfferedShiftsCount()
        {
            try
            {
                // Skipped when there is no access token or the employee id is still 0.
                if (!string.IsNullOrEmpty(UserDefaultsManager.AccessToken) && UserDefaultsManager.CurrentUserEmployeeId != 0)
                {
                    // The range runs from the date StartOfWeek returns for the cached week start
                    // day to six days later, so a range starting on a Monday ends on the following
                    // Sunday.
                    var searchFromDate = DateTime.Now.StartOfWeek(CachedData.Instance.GetWeekStartDay()).ToLocalTime();
                    var searchToDate = searchFromDate.AddDays(6).ToLocalTime();

                    var unseenOfferedShiftsCount = await _employeeService.GetEmployeeUnseedOfferedShiftsCount(searchFromDate, searchToDate);

                    // The menu badge is updated through BeginInvokeOnMainThread because this
                    // method may run off the UI thread.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                        RootPageMaster.Instance.UpdateUnseenOfferedShiftsCount(unseenOfferedShiftsCount);
                    });
                }
            }
            catch (Exception)
            { }
        }

        public async Task<List<TimesheetEntryType>> GetTimesheetEntryTypes()
        {
            List<TimesheetEntryType> listOfEntryTypes = new List<TimesheetEntryType>();
            try
            {
                if (!string.IsNullOrEmpty(UserDefaultsManager.AccessToken))
                {
                    IBlobCache blobCacheDB = BlobCache.LocalMachine;

                    var timesheetentrytype = await _timesheetService.GetTimesheetEntryTypes();

                    if (timesheetentrytype != null)
                    {
                        // Only the first entry with each raw description is renamed, so "NoShow"
                        // becomes "No Show" and "LeaveUnpaid" becomes "Leave (unpaid)" for
                        // display.
                        var noshow = timesheetentrytype.Where(t => t.Description == "NoShow").FirstOrDefault();
                        if (noshow != null)
                        {
                            var index = timesheetentrytype.IndexOf(noshow);
                            noshow.Description = "No Show";
                            // The item is changed in place, so writing it back at its own index
                            // keeps the same object in the same position.
                            timesheetentrytype[index] = noshow;
                        }

                        var leaveUnpaid = timesheetentrytype.Where(t => t.Description == "LeaveUnpaid").FirstOrDefault();
                        if (leaveUnpaid != null)
                        {
                            var index = timesheetentrytype.IndexOf(leaveUnpaid);
                            leaveUnpaid.Description = "Leave (unpaid)";
                            timesheetentrytype[index] = leaveUnpaid;
                        }

                        // Entry types are cached with an absolute expiry of one day from now, so a
                        // later read after that time finds no entry and needs a fresh fetch.
                        await BlobCache.LocalMachine.InsertObject("TimesheetEntryType", timesheetentrytype, DateTimeOffset.Now.AddDays(1));
                        await CachedData.Instance.SetTimesheetEntryTypes();
                    }
                }
            }
            catch (Exception)
            { }

            return listOfEntryTypes;
        }

        public async Task<List<TimesheetEntryType>> GetLeaveTypes()
        {
            List<TimesheetEntryType> listOfEntryTypes = new List<TimesheetEntryType>();
            try
            {
                if (!string.IsNullOrEmpty(UserDefaultsManager.AccessToken))
                {
                    IBlobCache blobCacheDB = BlobCache.LocalMachine;

                    var leaveTypes = await _scheduleService.GetLeaveTypes();

                    if (leaveTypes != null)
                    {
                        // Leave types are stored with no expiry, unlike entry types, and stay
                        // until overwritten.
                        await BlobCache.LocalMachine.InsertObject("LeaveTypes", leaveTypes).GetAwaiter();
                        await CachedData.Instance.SetLeaveTypes();
                    }
                }
            }
            catch (Exception)
            { }

            return listOfEntryTypes;
        }

        public async Task RetrieveActiveEmployees()
        {
            List<EmployeeModel> lte = new List<EmployeeModel>();
            try
            {
                var client = Xamarin.Forms.DependencyService.Get<ICompanyService>();
                // GetOrFetchObject returns the cached "Staffs" list when one exists and calls the
                // service only when it is absent, so a stale list is kept until the key is
                // cleared.
                lte = await BlobCache.LocalMachine.GetOrFetchObject<List<EmployeeModel>>("Staffs", async () =>
                {
                    return await client.GetActiveEmployees();
                });

                await BlobCache.LocalMachine.InsertObject("Staffs", lte).GetAwaiter();
            }
            catch
            {
            }
            finally
            {
                // The finally block always publishes the list, which is the empty list created
                // above when the fetch or cache read throws before assignment.
                CachedData.Instance.ActiveEmployees = lte;
            }
        }

        public async Task RetrievePositionsByLocationId(int locationId)
        {
            List<PositionModel> lpm = new List<PositionModel>();
            try
            {
                // Positions are fetched from the service on every call; the cache is written but
                // not read here.
                lpm = await _companyService.GetPositionsByLocationId(locationId);

                await BlobCache.LocalMachine.InsertObject("LocationPositions", lpm).GetAwaiter();
            }
            catch
            {
            }
            finally
            {
                // CachedData gets whatever the service returned, or the empty list if the call
                // threw.
                CachedData.Instance.CurrentLocationPositions = lpm;
            }
        }

        public void Init()
        {
            //retrieve all available timesheetentrytypes in background
            var task3 = Task.Run(() =>
            {
                return GetTimesheetEntryTypes();
            });

            var task4 = Task.Run(() =>
            {
                return GetLeaveTypes();
            });
        }

		/// <summary>
		/// The two branches are exclusive by platform; iOS also needs a stored authorization value,
		/// while Android registers whenever this runs.
		/// </summary>
		public async Task SaveUserNotificationRegistration()
		{
			if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS && UserDefaultsManager.PushNotifAuthorization.Length > 0)
			{
				await RegisterAndSubscribeIosNotification();
			}
			if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
			{
				await RegisterAndSubscribeAndroidNotification();
			}
		}

		/// <summary>
		/// Has no try block, so registration or subscription errors reach the caller; the
		/// registration is built entirely from values already in UserDefaultsManager.
		/// </summary>
		public async Task<string> RegisterAndSubscribeIosNotification()
		{
            var pushNotifService = Xamarin.Forms.DependencyService.Get<IPushNotificationService>();

			var reg = new DeviceRegistrationModel
			{
				Authorization = UserDefaultsManager.PushNotifAuthorization,
				Handle = UserDefaultsManager.PushNotifHandle,
				NotificationHubType = UserDefaultsManager.PushNotifHubType,
				Platform = UserDefaultsManager.PushNotifPlatform,
				PnsHandle = UserDefaultsManager.PushNotifPnsHandle
			};

			var registrationId = await pushNotifService.SaveNotificationRegistration(reg);

			// Every linked employee account's PersonId is subscribed, so one device receives
			// notifications for all of them.
			var employeeIds = CachedData.Instance.EmployeeUserAccounts.Select(eua => eua.PersonId).ToList();

            await _pushNotifService.SubscribePushNotificationRecipient(employeeIds);

			return registrationId;
		}

		public async Task<string> RegisterAndSubscribeAndroidNotification()
		{
			// Returns null when no device handle is available, the registration id on success, and
			// the empty string when a call throws before that id is assigned.
			var registrationId = string.Empty;

            // Declared outside the try so the catch blocks can report the token that was being
            // registered.
            var token = string.Empty;

            try
            {
                // Init token
                var pushNotifTokenService = Xamarin.Forms.DependencyService.Get<IPushNotifcationTokenService>();
                var pushNotifService = Xamarin.Forms.DependencyService.Get<IPushNotificationService>();

                var deviceReg = await pushNotifTokenService.GetPushNotificationDetails();
                if (deviceReg == null || string.IsNullOrEmpty(deviceReg.Handle))
                {
                    return null;
                }

                token = deviceReg.Handle;

                registrationId = await pushNotifService.SaveAndroidNotificationRegistration(deviceReg.Handle);

                // Defaults are written only after the server registration call succeeds, so a
                // failed call leaves the earlier stored values unchanged; PnsHandle is set to the
                // same value as Handle.
                UserDefaultsManager.PushNotifHandle = deviceReg.Handle;
                UserDefaultsManager.PushNotifAuthorization = deviceReg.Authorization;
                UserDefaultsManager.PushNotifHubType = deviceReg.NotificationHubType;
                UserDefaultsManager.PushNotifEnabled = true;
                UserDefaultsManager.PushNotifPnsHandle = deviceReg.Handle;
                UserDefaultsManager.PushNotifPlatform = deviceReg.Platform;

                var employeeIds = CachedData.Instance.EmployeeUserAccounts.Select(eua => eua.PersonId).ToList();

                await _pushNotifService.SubscribePushNotificationRecipient(employeeIds);

            }
            catch (Client.BaseHttpClient.APIVersion2.ApiValidationException vex)
            {
                var properties = new Dictionary<string, string>
                {{Constants.ANALYTICS_METHOD_KEY, "BackgroundTasks.RegisterAndSubscribeAndroidNotification.ApiValidationException"},
                    { "Employee ID", CachedData.Instance.CurrentEmployee.EmployeeID.ToString() },
                    { "Android Token", token },
                    { "Error Message", vex.Message }};

                // Errors go to App Center Crashes with the employee id and token attached; nothing
                // is rethrown.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(vex, properties);
            }
            catch (Exception signUpException)
            {
                var properties = new Dictionary<string, string>
                {{Constants.ANALYTICS_METHOD_KEY, "BackgroundTasks.RegisterAndSubscribeAndroidNotification"},
                    { "Employee ID", CachedData.Instance.CurrentEmployee.EmployeeID.ToString() },
                    { "Android Token", token }, };

                Microsoft.AppCenter.Crashes.Crashes.TrackError(signUpException, properties);
            }

			return registrationId;
		}

        public async Task<bool> HaveOpenTimeClockEntries()
        {
            try
            {
                // A failed lookup yields false, the same answer as having no open entry.
                var hasOpenEntries = await _timeClockService.GetUserHaveOpenTimeClockEntry(UserDefaultsManager.CurrentUserEmployeeId);

                return hasOpenEntries;
            }
            catch (Exception)
            { }

            return false;
        }

        public async Task StartLocationListening()
        {
            try
            {
                // Returning early while listening keeps the handlers from being attached twice.
                if (Plugin.Geolocator.CrossGeolocator.Current.IsListening)
                {
                    return;
                }
                // The Geolocator plugin takes this accuracy in metres.
                Plugin.Geolocator.CrossGeolocator.Current.DesiredAccuracy = 100;

                // listen
                await Plugin.Geolocator.CrossGeolocator.Current.StartListeningAsync(TimeSpan.FromSeconds(5), 10, true);

                // Removing each handler before adding it keeps exactly one subscription across
                // stop and start cycles.
                Plugin.Geolocator.CrossGeolocator.Current.PositionChanged -= Current_PositionChanged;
                Plugin.Geolocator.CrossGeolocator.Current.PositionChanged += Current_PositionChanged;

                Plugin.Geolocator.CrossGeolocator.Current.PositionError -= Current_PositionError;
                Plugin.Geolocator.CrossGeolocator.Current.PositionError += Current_PositionError;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public async Task StopLocationListening()
        {
            try
            {
                // Stop does nothing when not listening, so a restart from the handlers below can
                // safely call it first.
                if (!Plugin.Geolocator.CrossGeolocator.Current.IsListening)
                {
                    return;
                }

                await Plugin.Geolocator.CrossGeolocator.Current.StopListeningAsync();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Position errors restart the listener; the restart runs in a task that is not awaited so
        /// the event handler returns at once.
        /// </summary>
        private void Current_PositionError(object sender, Plugin.Geolocator.Abstractions.PositionErrorEventArgs e)
        {
            Task t1 = Task.Run(async () =>
            {
                // Stop must complete first, since StartLocationListening returns without doing
                // anything while the listener is still active.
                await StopLocationListening();

                await StartLocationListening();
            });
        }

        private void Current_PositionChanged(object sender, Plugin.Geolocator.Abstractions.PositionEventArgs e)
        {
            // An empty event or position is treated like an error and triggers the same
            // stop-then-start restart.
            if (e == null || e.Position == null)
            {
                Task t1 = Task.Run(async () =>
                {
                    await StopLocationListening();

                    await StartLocationListening();
                });

                return;
            }

            // Only valid positions reach CachedData, so the last good fix is kept when an update
            // arrives without a position.
            CachedData.Instance.MobilePositionGPS = e.Position;
        }
    }
}
