/*
 * Code-behind for a view that edits a withdrawal amount. A constructor or SetBindingContext wraps
 * the starting amount in a view model, and the save and close buttons pass the result to public
 * handlers that a host assigns.
 */
using System;
using Xamarin.Forms;

namespace GalbeRio.Views.Common.WadgeAdvancement
{
    public partial class WadgeAdvancementEditWithdrawAmountView : ContentView
    {
        private WadgeAdvancementEditWithdrawAmountViewModel _viewModel;

        public EventHandler<int> SaveTappedEventHandler;

        public EventHandler CloseTappedEventHandler;

        public WadgeAdvancementEditWithdrawAmountView()
        {
            InitializeComponent();
        }

        public WadgeAdvancementEditWithdrawAmountView(int withdrawalAmount)
        {
            InitializeComponent();
            SetBindingContext(withdrawalAmount);
        }

        public void SetBindingContext(int withdrawalAmount)
        {
            // Stores the view model in _viewModel as well as in BindingContext, so the save
            // handler can read the edited amount.
            this.BindingContext = _viewModel = new WadgeAdvancementEditWithdrawAmountViewModel(withdrawalAmount);
        }

        private void SaveButton_OnClicked(object sender, EventArgs e)
        {
            // Sends a null sender and the amount from the view model; SetBindingContext must have
            // run first, because the parameterless constructor leaves _viewModel unset.
            SaveTappedEventHandler?.Invoke(null, _viewModel.WithdrawalAmount);
        }

        private void CloseButton_OnClicked(object sender, EventArgs e)
        {
            CloseTappedEventHandler?.Invoke(null, null);
        }
    }
}
