/*
 * Lets the user choose which pay period cycle the payslip advice screen shows, either from a list
 * page or by stepping one cycle back or forward. Each path sorts the view model's cycles by
 * PeriodStart, sets SelectedPayPeriodCycle and only then runs
 * LoadCurrentPaySlipAdviceCycleCommand, so the command loads the new selection.
 */
using System;
using System.Linq;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.Payslip;
using GalbeRio.CustomViews;
using GalbeRio.Client.Interfaces;
using GalbeRio.ViewModels.Payslip;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalbeRio.Views.Common.PayslipAdvice
{
    public partial class PayslipAdvicePage : BaseContentPage
    {
        /// <summary>
        /// The same instance is the BindingContext, so the tap handlers change what the bindings
        /// show.
        /// </summary>
        private PayslipAdviceViewModel _payslipAdviceViewModel;

        public PayslipAdvicePage()
        {
            InitializeComponent();

            var payslipService = DependencyService.Get<IPayslipService>();
            BindingContext = _payslipAdviceViewModel = new PayslipAdviceViewModel(payslipService, DependencyService.Get<IDialogService>());
        }

        void OnDatePickerTapGestureRecognizerTapped(object sender, EventArgs args)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // With no cycles there is nothing to pick, so no list page is pushed.
                if (!_payslipAdviceViewModel.PayPeriodCycles.Any())
                {
                    return;
                }

                // Cast<BaseSelectionModel> throws InvalidCastException at ToList unless every
                // cycle is a BaseSelectionModel.
                var selectionPage = new SelectionListViewPage(_payslipAdviceViewModel.PayPeriodCycles.OrderBy(c => c.PeriodStart).Cast<BaseSelectionModel>().ToList(), Constants.SELECTION_DATE_CYLE);

                // A tap on the list selects the cycle, starts the load, then pops back to this
                // page.
                selectionPage.MyListView.ItemTapped += async (sender1, itemTapped) =>
                {
                    var paySlip = itemTapped.Item as PayPeriodCycle;
                    _payslipAdviceViewModel.SelectedPayPeriodCycle = paySlip;
                    _payslipAdviceViewModel.LoadCurrentPaySlipAdviceCycleCommand.Execute(null);
                    await Navigation.PopAsync();
                };

                await Navigation.PushAsync(selectionPage);
            });

        }

        void PreviousWeek_OnTapped(object sender, EventArgs e)
        {
            // Taps while a load is running are ignored.
            if(this._payslipAdviceViewModel.IsBusy)
            {
                return;
            }

            var orderedSelectList = this._payslipAdviceViewModel.PayPeriodCycles.OrderBy(c => c.PeriodStart).ToList();

            // IndexOf returns -1 for a selection that is not in the list, so the check below
            // returns for that case as well as for the earliest cycle at index 0.
            var index = orderedSelectList.IndexOf(this._payslipAdviceViewModel.SelectedPayPeriodCycle);

            if (index <= 0)
                return;

            index--;

            var selectedPayslip = orderedSelectList.ElementAt(index);

            this._payslipAdviceViewModel.SelectedPayPeriodCycle = selectedPayslip;
            this._payslipAdviceViewModel.LoadCurrentPaySlipAdviceCycleCommand.Execute(null);
        }

        void NextWeek_OnTapped(object sender, EventArgs e)
        {
            if (this._payslipAdviceViewModel.IsBusy)
            {
                return;
            }

            var orderedSelectList = this._payslipAdviceViewModel.PayPeriodCycles.OrderBy(c => c.PeriodStart).ToList();
         
            var index = orderedSelectList.IndexOf(this._payslipAdviceViewModel.SelectedPayPeriodCycle);

            // With 3 cycles the bound is 2, so a selection at index 2 stays put; an empty list
            // returns since -1 >= -1, and a selection not in a non-empty list moves to index 0.
            if (index >= this._payslipAdviceViewModel.PayPeriodCycles.Count - 1)
                return;

            index++;

            var selectedPayPeriodCycle = orderedSelectList.ElementAt(index);

            this._payslipAdviceViewModel.SelectedPayPeriodCycle = selectedPayPeriodCycle;
            this._payslipAdviceViewModel.LoadCurrentPaySlipAdviceCycleCommand.Execute(null);
        }
    }
}
