/*
 * Shows the current employee's payslip advice for one pay period cycle. The constructor runs
 * LoadPayPeriodCyclesCommand, which fetches all cycles for the employee id held by
 * UserDefaultsManager. It selects the cycle with the latest PeriodStart and then requests that
 * cycle's advice. LoadCurrentPaySlipAdviceCycleCommand reloads the advice for whatever
 * SelectedPayPeriodCycle holds, so the selection is set first. Each request catches its own
 * errors, shows them through the dialog service and reports unexpected ones to App Center Crashes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.Payslip;
using GalbeRio.Helpers;

namespace GalbeRio.ViewModels.Payslip
{
    /// <summary>
    /// Loads the employee's pay cycles, starts on the latest one and shows the payslip advice of
    /// the selected cycle.
    /// </summary>
    public class PayslipAdviceViewModel : BaseViewModel
    {
        #region Private Fields

        readonly IPayslipService _payslipService;
        readonly IDialogService _dialogService;

        /// <summary>
        /// Starts empty, so a bound picker has a list before the cycles arrive.
        /// </summary>
        List<PayPeriodCycle> _payPeriodCycles = new List<PayPeriodCycle>();
        PayPeriodCycle _selectedPayPeriodCycle;
        PayslipAdvice _payslipAdvice;

        #endregion

        #region Public Properties

        public List<PayPeriodCycle> PayPeriodCycles
        {
            get => _payPeriodCycles;
            set
            {
                _payPeriodCycles = value;
                OnPropertyChanged(nameof(PayPeriodCycles));
            }
        }

        public PayPeriodCycle SelectedPayPeriodCycle
        {
            get => _selectedPayPeriodCycle;
            set
            {
                _selectedPayPeriodCycle = value;
                // Setting the selection does not load its advice; that takes
                // LoadCurrentPaySlipAdviceCycleCommand.
                OnPropertyChanged(nameof(SelectedPayPeriodCycle));
            }
        }

        /// <summary>
        /// The advice of the selected cycle; null when the cycle has none.
        /// </summary>
        public PayslipAdvice PayslipAdvice
        {
            get => _payslipAdvice;
            set
            {
                _payslipAdvice = value;
                OnPropertyChanged(nameof(PayslipAdvice));
                // HasPayslipAdvice is derived from this value, so it is raised together with it.
                OnPropertyChanged(nameof(HasPayslipAdvice));
            }
        }

        public bool HasPayslipAdvice => PayslipAdvice != null;

        #endregion

        #region Constructor

        public PayslipAdviceViewModel(IPayslipService payslipService, IDialogService dialogService)
        {
            _payslipService = payslipService;
            _dialogService = dialogService;

            // Starts loading from the constructor, after both services are assigned, because the
            // requests use them.
            LoadPayPeriodCyclesCommand.Execute(null);
        }

        #endregion

        #region ICommand Implementations

        /// <summary>
        /// Loads the cycles and the advice of the latest one.
        /// </summary>
        public ICommand LoadPayPeriodCyclesCommand => new Command(async () =>
        {
            await RequestPayPeriodCycles();

            // When no cycle is returned or the first request fails, the selection stays null and
            // the advice request is skipped, since RequestPayslipAdvice reads the selection's
            // fields directly.
            if (SelectedPayPeriodCycle != null)
            {
                await RequestPayslipAdvice();
            }
        });

        /// <summary>
        /// Loads the advice of SelectedPayPeriodCycle.
        /// </summary>
        public ICommand LoadCurrentPaySlipAdviceCycleCommand => new Command(async () =>
        {
            // Requires SelectedPayPeriodCycle to be set before it runs.
            await RequestPayslipAdvice();
        });

        #endregion

        #region Private Methods

        async Task RequestPayPeriodCycles()
        {
            try
            {
                IsBusy = true;

                // A null response becomes an empty list, so the ordering below yields a null
                // selection instead of throwing.
                PayPeriodCycles = await _payslipService.RequestEmployeePayCycles(UserDefaultsManager.CurrentUserEmployeeId) ?? new List<PayPeriodCycle>();
                // Whatever order the service returns, the cycle with the greatest PeriodStart is
                // selected; an empty list gives null.
                SelectedPayPeriodCycle = PayPeriodCycles.OrderBy(c => c.PeriodStart).LastOrDefault();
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
                    { Constants.ANALYTICS_METHOD_KEY, nameof(PayslipAdviceViewModel) + "." + nameof(RequestPayPeriodCycles) }
                });
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task RequestPayslipAdvice()
        {
            try
            {
                IsBusy = true;

                // The pay calendar id and the period start and end of the selected cycle together
                // pick the advice to return.
                var payslipAdvices = await _payslipService.RequestEmployeePayslipAdvice(UserDefaultsManager.CurrentUserEmployeeId,
                                                                                       SelectedPayPeriodCycle.PayCalendarId,
                                                                                       SelectedPayPeriodCycle.PeriodStart,
                                                                                       SelectedPayPeriodCycle.PeriodEnd);
                // Only the first returned advice is shown; a null or empty response sets null,
                // which clears HasPayslipAdvice.
                PayslipAdvice = payslipAdvices?.FirstOrDefault();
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
                    { Constants.ANALYTICS_METHOD_KEY, nameof(PayslipAdviceViewModel) + "." + nameof(RequestPayslipAdvice) }
                });
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion
    }
}
