/*
 * Code-behind for a view that shows a transfer amount, bank account and fee through a view model
 * built by a constructor or SetBindingContext. Its transfer and close buttons only raise public
 * handlers with a null sender and null arguments, so the transfer itself is left to the
 * subscriber.
 */
using System;
using Xamarin.Forms;

namespace GalbeRio.Views.Common.WadgeAdvancement
{
    public partial class WageAdvancementTransferConfirmationView : ContentView
    {
        public EventHandler TransferTappedEventHandler;
        public EventHandler CloseTappedEventHandler;

        public WageAdvancementTransferConfirmationView()
        {
            InitializeComponent();
        }

        public WageAdvancementTransferConfirmationView(int amountValue, string bankAccount, double transferFee)
        {
            InitializeComponent();
            SetBindingContext(amountValue, bankAccount, transferFee);
        }

        public void SetBindingContext(int amountValue, string bankAccount, double transferFee)
        {
            // Each call replaces the binding context with a new view model, so one instance can be
            // reused for another transfer.
            this.BindingContext = new WageAdvancementTransferConfirmationViewModel(amountValue, bankAccount, transferFee);
        }

        private void TransferButton_OnClicked(object sender, EventArgs e)
        {
            TransferTappedEventHandler?.Invoke(null, null);
        }

        private void CloseButton_OnClicked(object sender, EventArgs e)
        {
            CloseTappedEventHandler?.Invoke(null, null);
        }
    }
}
