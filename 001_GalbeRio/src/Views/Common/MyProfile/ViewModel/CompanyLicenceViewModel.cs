/*
 * Loads the company's licence details once, queued on the main thread from the constructor, and
 * exposes the first entry returned by the company service. Setting that entry also refreshes
 * HasMasterLicenseAttachment, which the view can use to show or hide the master licence file.
 * Errors show a dialog and IsBusy is cleared whatever happens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.MyProfile.ViewModel
{
    /// <summary>
    /// The company's master licence, public liability and workers compensation details.
    /// </summary>
    public class CompanyLicenceViewModel : BaseViewModel
    {
        readonly ICompanyService _companyService;
        readonly IDialogService _dialogService;
        CompanyLicenseDetail _companyLicenseDetail;

        public CompanyLicenseDetail CompanyLicenseDetail
        {
            get { return _companyLicenseDetail; }
            set
            {
                _companyLicenseDetail = value;
                OnPropertyChanged(nameof(CompanyLicenseDetail));
                // HasMasterLicenseAttachment is worked out from this value, so it is notified
                // together with it.
                OnPropertyChanged(nameof(HasMasterLicenseAttachment));
            }
        }

        public bool HasMasterLicenseAttachment => CompanyLicenseDetail?.MasterLicenseAttachment != null;

        public CompanyLicenceViewModel(ICompanyService companyService, IDialogService dialogService)
        {
            _companyService = companyService;
            _dialogService = dialogService;

            Device.BeginInvokeOnMainThread(async () => await GetCompanyLicenseDetail());
        }

        async Task GetCompanyLicenseDetail()
        {
            try
            {
                IsBusy = true;
                var companyLicenseDetails = await _companyService.GetCompanyLicenseDetails();
                // A null or empty result gives a null detail, which makes
                // HasMasterLicenseAttachment false.
                CompanyLicenseDetail = companyLicenseDetails?.FirstOrDefault();
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, "CompanyLicenceViewModel.GetCompanyLicenseDetail" } });
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
