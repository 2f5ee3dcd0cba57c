/*
 * Backs the invoice generation screen. It fetches the latest invoice number for the current
 * employee and company in CachedData and exposes that number plus one as LastInvoiceNumber.
 * GetLatestInvoiceNumber sets IsBusy around the request and hides the refresh control first. On
 * failure it shows an alert and makes the control visible again. RefreshInvoiceNumberCommand
 * simply reruns that fetch.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.SelfEmployed;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.SelfEmployed
{
    public class InvoiceGenerationViewModel : BaseViewModel
    {
        /// <summary>
        /// Offset added to the fetched number: a fetched LastInvoiceNumber of 41 makes
        /// LastInvoiceNumber read "42".
        /// </summary>
        int InvoiceIncrease = 1;
        ISelfEmployedService _selfEmployedService;
        private readonly IDialogService _dialogService;
        public bool _hasRefreshInvoiceNumberVisible = false;

        /// <summary>
        /// Reads "0" while no result has been loaded; a failed fetch does not assign, so the
        /// previous value stays.
        /// </summary>
        public string LastInvoiceNumber => EmployeeSelfEmployedInvoiceNumber == null ? "0": (EmployeeSelfEmployedInvoiceNumber.LastInvoiceNumber + InvoiceIncrease).ToString();

        public bool IsRefreshInvoiceNumberVisible
        {
            get
            {
                return _hasRefreshInvoiceNumberVisible;
            }
            set
            {
                _hasRefreshInvoiceNumberVisible = value;
                OnPropertyChanged("IsRefreshInvoiceNumberVisible");
            }
        }


        EmployeeSelfEmployedInvoiceNumber _employeeSelfEmployedInvoiceNumber;
        public EmployeeSelfEmployedInvoiceNumber EmployeeSelfEmployedInvoiceNumber
        {
            get { return _employeeSelfEmployedInvoiceNumber; }
            set
            {
                _employeeSelfEmployedInvoiceNumber = value;
                OnPropertyChanged(nameof(EmployeeSelfEmployedInvoiceNumber));
                // LastInvoiceNumber is derived from this object, so its change is raised here as
                // well or bound labels would keep the old number.
                OnPropertyChanged(nameof(LastInvoiceNumber));
            }
        }

        public string AcknowledgementMessage => Constants.SelfEmployed.ACKNOWLEDGEMENT_MESSAGE;


        public InvoiceGenerationViewModel(ISelfEmployedService selfEmployedService, IDialogService dialogService)
        {
            _selfEmployedService = selfEmployedService;
            _dialogService = dialogService;
        }

        /// <summary>
        /// Declared async void, so callers cannot await it or observe its exceptions. Every failure
        /// is handled inside and reported only through an alert and IsRefreshInvoiceNumberVisible.
        /// </summary>
        public async void GetLatestInvoiceNumber()
        {
            try
            {
                IsBusy = true;
                // Hidden before the request and shown again only by the catch blocks, so it stays
                // hidden after a successful fetch.
                IsRefreshInvoiceNumberVisible = false;
                EmployeeSelfEmployedInvoiceNumber = await _selfEmployedService.GetLatestInvoiceNumber(CachedData.Instance.CurrentEmployee.EmployeeID, 
                                                                                                      CachedData.Instance.CurrentEmployee.CompanyID);
            }
            catch (ApiValidationException validationEx)
            {
                // The alert is queued on the main thread and not awaited, so the refresh control
                // becomes visible before the alert is dismissed.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _dialogService.ShowFailedDisplayAlertView(validationEx.Message);
                });
                IsRefreshInvoiceNumberVisible = true;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { Constants.ANALYTICS_METHOD_KEY, nameof(InvoiceGenerationViewModel) + "." + nameof(EmployeeSelfEmployedInvoiceNumber) }
                });
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _dialogService.ShowFailedDisplayAlertView();
                });
                IsRefreshInvoiceNumberVisible = true;
            }
            finally
            {
                IsBusy = false;
            }
        }

        public ICommand RefreshInvoiceNumberCommand
        {
            // Each read of the property builds a new Command, and its parameter is ignored.
            get => new Command((item) =>
            {
                GetLatestInvoiceNumber();
            });
        }
    }
}
