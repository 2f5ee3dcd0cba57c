/*
 * Backs the wage advancement withdrawal screen: it loads the employee's available fund and
 * withdraws a whole amount from it. ResetInformation fetches the fund and sets the amount to all
 * of it rounded down. RequestWageWithdrawal sends the current WithdrawalValue and reports success
 * as a bool for the caller to act on. Both set RequestType before IsBusy, so the busy indicator
 * knows what it waits for, and both clear IsBusy in a finally block. Network, validation and other
 * failures show dialogs, and unexpected ones are reported to App Center Crashes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.WadgeAdvancement;

namespace GalbeRio.ViewModels.WadgeAdvancement
{
    /// <summary>
    /// Shows the employee's available fund and withdraws the chosen whole amount from it.
    /// </summary>
    public class WageAdvancementWithdrawViewModel : BaseViewModel
    {
        #region Private Fields

        readonly IWageAdvancementService _wageAdvancementService;
        readonly IDialogService _dialogService;

        /// <summary>
        /// Null until the first load succeeds; TransferFee and the rounding below fall back to 0
        /// while it is.
        /// </summary>
        EmployeeAvailableFund _employeeAvailableFund;
        int _withdrawalValue;
        /// <summary>
        /// Bindable flag for the success animation; this class only stores it and raises its
        /// change.
        /// </summary>
        bool _isSuccessAnimating;
        WageAdvancementWithdrawRequest _requestType;

        #endregion

        #region Public Properties

        public EmployeeAvailableFund EmployeeAvailableFund
        {
            get => _employeeAvailableFund;
            set
            {
                _employeeAvailableFund = value;
                OnPropertyChanged(nameof(EmployeeAvailableFund));
                // TransferFee is computed from the fund, so its change is raised here too; without
                // this, bound fee text would keep the old value.
                OnPropertyChanged(nameof(TransferFee));
            }
        }

        /// <summary>
        /// The whole amount to withdraw; starts at the available fund rounded down.
        /// </summary>
        public int WithdrawalValue
        {
            get => _withdrawalValue;
            set
            {
                _withdrawalValue = value;
                OnPropertyChanged(nameof(WithdrawalValue));
            }
        }

        /// <summary>
        /// Zero while no fund is loaded; it is read fresh from the fund on every get.
        /// </summary>
        public double TransferFee => (double)(EmployeeAvailableFund?.TransferFee ?? 0);

        public bool IsSuccessAnimating
        {
            get => _isSuccessAnimating;
            set
            {
                _isSuccessAnimating = value;
                OnPropertyChanged(nameof(IsSuccessAnimating));
            }
        }

        /// <summary>
        /// What the busy indicator is waiting for.
        /// </summary>
        public WageAdvancementWithdrawRequest RequestType
        {
            get => _requestType;
            set
            {
                _requestType = value;
                OnPropertyChanged(nameof(RequestType));
            }
        }

        #endregion

        #region Constructor

        public WageAdvancementWithdrawViewModel(IWageAdvancementService wageAdvancementService, IDialogService dialogService)
        {
            _wageAdvancementService = wageAdvancementService;
            _dialogService = dialogService;
        }

        #endregion

        #region ICommand Implementations

        public ICommand ReloadInformationCommand => new Command(async () =>
        {
            await ResetInformation();
        });

        #endregion

        #region Public Methods

        /// <summary>
        /// Reloads the available fund and resets the amount to withdraw to all of it.
        /// </summary>
        public async Task ResetInformation()
        {
            try
            {
                // Set before IsBusy, so the indicator shows the right wait as soon as it appears.
                RequestType = WageAdvancementWithdrawRequest.GettingFundInformation;
                IsBusy = true;

                EmployeeAvailableFund = await _wageAdvancementService.GetEmployeeAvailableFund();
                // Whole units only: an available fund of 125.75 gives 125, and a missing fund
                // gives 0. If the fetch throws, the previous fund and amount are kept.
                WithdrawalValue = (int)Math.Floor(EmployeeAvailableFund?.AvailableFund ?? 0);
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (ApiValidationException ex)
            {
                await _dialogService.ShowFailedDisplayAlertView(ex.GetFirstErrorMessage(), false);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { Constants.ANALYTICS_METHOD_KEY, nameof(WageAdvancementWithdrawViewModel) + "." + nameof(ResetInformation) }
                });
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Withdraws WithdrawalValue; true when the server returns the disbursement.
        /// </summary>
        public async Task<bool> RequestWageWithdrawal()
        {
            try
            {
                RequestType = WageAdvancementWithdrawRequest.WithdrawFund;
                IsBusy = true;

                var disbursement = await _wageAdvancementService.WithdrawFund(WithdrawalValue);
                // A null disbursement without an exception is also a failure and gets the generic
                // dialog.
                if (disbursement == null)
                {
                    await _dialogService.ShowFailedDisplayAlertView(false);
                    return false;
                }

                // Success shows no dialog here; the caller decides what follows.
                return true;
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (ApiValidationException ex)
            {
                await _dialogService.ShowFailedDisplayAlertView(ex.GetFirstErrorMessage(), false);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { Constants.ANALYTICS_METHOD_KEY, nameof(WageAdvancementWithdrawViewModel) + "." + nameof(RequestWageWithdrawal) }
                });
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                // Also runs after each return above, so the busy state is cleared on every path.
                IsBusy = false;
            }

            // Reached only after a caught exception, whose dialog has already been shown.
            return false;
        }

        #endregion
    }
}
