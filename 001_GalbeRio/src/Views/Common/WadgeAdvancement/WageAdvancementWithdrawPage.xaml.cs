/*
 * Lets an employee pick a wage-advance withdrawal amount and confirm the transfer, backed by
 * WageAdvancementWithdrawViewModel. Editing the amount and confirming the transfer each open a
 * secondary view. On Android that view is an inline layout already in the page, which is shown and
 * rebound; elsewhere a new view is shown through ICustomPopUpService. DismissPublishOptionPopUp
 * closes whichever form was used, and every close or save handler goes through it. A successful
 * withdrawal notifies the caller, plays the success animation and pops the page; a failed one
 * resets the displayed information instead.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Interfaces;
using GalbeRio.ViewModels.WadgeAdvancement;
using GalbeRio.Views.GenericView.TabbedViewBase;

namespace GalbeRio.Views.Common.WadgeAdvancement
{
    public partial class WageAdvancementWithdrawPage : TabbedBaseContentView
	{
        /// <summary>
        /// Fetched only on the non-Android paths, just before a dialog is shown.
        /// DismissPublishOptionPopUp relies on it having been set when it runs off Android.
        /// </summary>
        ICustomPopUpService _customPopUpService;
        readonly WageAdvancementWithdrawViewModel _viewModel;
        readonly IDialogService _dialogService;
        /// <summary>
        /// Supplied by the caller and invoked after a successful withdrawal so the caller can
        /// refresh its own display.
        /// </summary>
        readonly EventHandler _reloadSliderDetail;

        public WageAdvancementWithdrawPage(EventHandler reloadSliderDetail)
        {
            InitializeComponent();

            IWageAdvancementService wageAdvancementService = DependencyService.Get<IWageAdvancementService>();
            _dialogService = DependencyService.Get<IDialogService>();
            BindingContext = _viewModel = new WageAdvancementWithdrawViewModel(wageAdvancementService, _dialogService);
            // Each LoadList event from the tabbed base re-fetches the withdrawal information
            // through the view model's command.
            LoadList += ((o, a) => { _viewModel.ReloadInformationCommand.Execute(null); });
            _reloadSliderDetail = reloadSliderDetail;
        }

        void TransferButton_OnClicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // A zero amount stops here with an alert, and no confirmation view is shown.
                if (_viewModel.WithdrawalValue == 0)
                {
                    _dialogService.ShowFailedDisplayAlertView("Insufficient amount", false);
                    return;
                }

                if(Device.RuntimePlatform == Device.Android)
                {
                    // Shows the inline confirmation layout and rebinds it to the current amount,
                    // bank account and fee before wiring its handlers.
                    WageAdvancementTransferConfirmationViewLayout.IsVisible = true;

                    WageAdvancementTransferConfirmationView.SetBindingContext(_viewModel.WithdrawalValue,
                                                                              _viewModel.EmployeeAvailableFund.BankAccount,
                                                                              _viewModel.TransferFee);
                    // The same inline view is reused on every tap; its handlers are set, not
                    // added, so it keeps one of each.
                    SetWageAdvancementTransferConfirmationViewEventHandler(WageAdvancementTransferConfirmationView);
                    return;
                }

                _customPopUpService = DependencyService.Get<ICustomPopUpService>();

                // On other platforms a new confirmation view is built on each tap, so its handlers
                // are wired fresh before the pop-up service shows it.
                var wageAdvancementTransferConfirmationView = new WageAdvancementTransferConfirmationView(_viewModel.WithdrawalValue,
                                                                                                           _viewModel.EmployeeAvailableFund.BankAccount,
                                                                                                           _viewModel.TransferFee);
                SetWageAdvancementTransferConfirmationViewEventHandler(wageAdvancementTransferConfirmationView);
                _customPopUpService.ShowDialogView(wageAdvancementTransferConfirmationView);
            });
        }

        void DismissPublishOptionPopUp(){
            if(Device.RuntimePlatform == Device.Android){
                // Both Android layouts are hidden whichever one was open, so one call serves both
                // the edit view and the confirmation view.
                WageAdvancementTransferConfirmationViewLayout.IsVisible = false;
                WadgeAdvancementEditWithdrawAmountViewLayout.IsVisible = false;
                return;
            }

            _customPopUpService.DismissDialogView();
        }

        void SetWageAdvancementTransferConfirmationViewEventHandler(WageAdvancementTransferConfirmationView wageAdvancementTransferConfirmationView){
            wageAdvancementTransferConfirmationView.TransferTappedEventHandler = (o, args) => {

                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The confirmation view is closed before the request starts, so its Transfer
                    // button is no longer shown while the request runs.
                    DismissPublishOptionPopUp();

                    if (await _viewModel.RequestWageWithdrawal())
                    {
                        // On success the caller is told first. The success animation then runs for
                        // 2 × DEFAULT_SUCCESS_ANIMATION_DURATION milliseconds before the page pops
                        // modally.
                        _reloadSliderDetail?.Invoke(null, null);
                        _viewModel.IsSuccessAnimating = true;
                        await Task.Delay(Constants.DEFAULT_SUCCESS_ANIMATION_DURATION * 2);

                        await Navigation.PopModalAsync();
                        return;
                    }

                    // A failed request leaves the page open and resets the displayed information
                    // through the view model.
                    await _viewModel.ResetInformation();
                });
            };

            wageAdvancementTransferConfirmationView.CloseTappedEventHandler = (o, args) => {
                DismissPublishOptionPopUp();
            };
        }

        void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Same platform split as the transfer flow: Android reuses the inline edit view,
                // seeded with the current amount.
                if(Device.RuntimePlatform == Device.Android){
                    WadgeAdvancementEditWithdrawAmountViewLayout.IsVisible = true;
                    WadgeAdvancementEditWithdrawAmountView.SetBindingContext(_viewModel.WithdrawalValue);
                    SetWadgeAdvancementEditWithdrawAmountView(WadgeAdvancementEditWithdrawAmountView);
                    return;
                }

                _customPopUpService = DependencyService.Get<ICustomPopUpService>();

                var wadgeAdvancementEditWithdrawAmountView = new WadgeAdvancementEditWithdrawAmountView(_viewModel.WithdrawalValue);
                SetWadgeAdvancementEditWithdrawAmountView(wadgeAdvancementEditWithdrawAmountView);
                _customPopUpService.ShowDialogView(wadgeAdvancementEditWithdrawAmountView);
            });
        }

        void SetWadgeAdvancementEditWithdrawAmountView(WadgeAdvancementEditWithdrawAmountView wadgeAdvancementEditWithdrawAmountView){
            // The saved amount replaces WithdrawalValue before the view closes; Close leaves
            // WithdrawalValue unchanged.
            wadgeAdvancementEditWithdrawAmountView.SaveTappedEventHandler = (o, i) => {
                _viewModel.WithdrawalValue = i;
                DismissPublishOptionPopUp();
            };

            wadgeAdvancementEditWithdrawAmountView.CloseTappedEventHandler = (o, args) => {
                DismissPublishOptionPopUp();
            };
        }
    }
}
