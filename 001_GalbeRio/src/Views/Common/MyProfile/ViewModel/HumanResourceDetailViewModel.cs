/*
 * Loads an employee's human resource details and the country options in one request, queued on the
 * main thread from the constructor. It then saves only the contact name, contact number, address
 * and HR notes. The loaded employee is given an empty Address when it has none, so the address
 * fields can bind. In read-only mode SaveCommand does nothing. RequestType chooses the loading or
 * saving message. On success the save shows a confirmation and then calls the navigation handler
 * passed in by the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.MyProfile.ViewModel
{
    /// <summary>
    /// An employee's human resource details: emergency contact, address and notes, with the
    /// countries and states the address can be picked from.
    /// </summary>
    public class HumanResourceDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Used for the fetch and the save. The save also sends PersonID taken from the loaded
        /// Employee.
        /// </summary>
        readonly int _employeeId;
        readonly IEmployeeService _employeeService;
        readonly IDialogService _dialogService;
        readonly EventHandler _popUpNavigationEventHandler;

        EmployeeModel _employee;
        /// <summary>
        /// Starts as an empty list so a country picker has a non-null source before the load
        /// finishes.
        /// </summary>
        List<Country> _countries = new List<Country>();
        HumanResourceDetailRequest _requestType;

        public bool IsReadOnly { get; }

        public bool IsEditable => !IsReadOnly;

        public EmployeeModel Employee
        {
            get { return _employee; }
            set
            {
                _employee = value;
                OnPropertyChanged(nameof(Employee));
            }
        }

        public List<Country> Countries
        {
            get { return _countries; }
            set
            {
                _countries = value;
                OnPropertyChanged(nameof(Countries));
            }
        }

        public HumanResourceDetailRequest RequestType
        {
            get { return _requestType; }
            set
            {
                _requestType = value;
                OnPropertyChanged(nameof(RequestType));
                // LoadingMessage is worked out from RequestType, so it is notified here as well.
                OnPropertyChanged(nameof(LoadingMessage));
            }
        }

        public string LoadingMessage => RequestType == HumanResourceDetailRequest.SaveInformation ? Constants.SAVING_GENERIC_MESSAGE : Constants.LOADING_GENERIC_MESSAGE;

        public HumanResourceDetailViewModel(int employeeId, bool isReadOnly, IEmployeeService employeeService, IDialogService dialogService, EventHandler popUpNavigationEventHandler)
        {
            _employeeId = employeeId;
            IsReadOnly = isReadOnly;
            _employeeService = employeeService;
            _dialogService = dialogService;
            _popUpNavigationEventHandler = popUpNavigationEventHandler;

            // The load is not awaited, so Employee stays null until it finishes and SaveCommand
            // checks for that.
            Device.BeginInvokeOnMainThread(async () => await GetHumanResourceDetail());
        }

        public ICommand SaveCommand => new Command(async () =>
        {
            // Returns when the page is read-only or the load has not produced an employee.
            if (IsReadOnly || Employee == null)
            {
                return;
            }
            await SaveHumanResourceDetail();
        });

        async Task GetHumanResourceDetail()
        {
            try
            {
                IsBusy = true;
                // Set before the await so the loading text and not the saving text is shown.
                RequestType = HumanResourceDetailRequest.GetInformation;
                var humanResourceDetail = await _employeeService.GetEmployeeHumanResourceDetailViewModel(_employeeId);
                // A null response leaves an empty country list instead of null.
                Countries = humanResourceDetail?.CountryOptions ?? new List<Country>();
                var employee = humanResourceDetail?.Employee;
                // The address fields bind into Address, so an employee without one gets an empty
                // address to fill in.
                if (employee != null && employee.Address == null)
                {
                    employee.Address = new Address();
                }
                // A null employee from the response stays null, which keeps SaveCommand from
                // saving.
                Employee = employee;
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (ApiValidationException ex)
            {
                await _dialogService.ShowFailedDisplayAlertView(ex.Message, false);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, "HumanResourceDetailViewModel.GetHumanResourceDetail" } });
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task SaveHumanResourceDetail()
        {
            try
            {
                IsBusy = true;
                RequestType = HumanResourceDetailRequest.SaveInformation;
                // Only these fields are sent, so any other change made to Employee on this page is
                // not saved.
                var savedEmployee = await _employeeService.SaveHumanResourceDetail(Employee.PersonID, _employeeId, Employee.ContactName, Employee.ContactNumber, Employee.Address, Employee.HRNotes);
                // A null result counts as a failure and the page stays open.
                if (savedEmployee == null)
                {
                    await _dialogService.ShowFailedDisplayAlertView(false);
                    return;
                }
                await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_SUCCESS_TITLE, Constants.ALERTVIEW_MYPROFILE_SAVE_HR_DETAILS_SUCCESS_MESSAGE, Constants.ALERTVIEW_OK, false);
                // Called only after the success alert call has completed, so the caller's
                // navigation follows the message.
                _popUpNavigationEventHandler?.Invoke(this, EventArgs.Empty);
            }
            catch (NoInternetException)
            {
                // Each failure shows its own dialog. Only unexpected errors are reported to App
                // Center with the method name, and the finally block clears IsBusy in every case.
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (ApiValidationException ex)
            {
                await _dialogService.ShowFailedDisplayAlertView(ex.Message, false);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, "HumanResourceDetailViewModel.SaveHumanResourceDetail" } });
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
