/*
 * Holds the amount, transfer fee and bank account shown when confirming a transfer. Each setter
 * raises a change notification so bound views update.
 */
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.WadgeAdvancement
{
    public class WageAdvancementTransferConfirmationViewModel : BaseViewModel
    {

        private int _amountValue;
        public int AmountValue
        {
            get
            {
                return _amountValue;
            }

            set
            {
                _amountValue = value;
                OnPropertyChanged(nameof(AmountValue));
            }
        }
        /// <summary>
        /// The fee is a double while the amount is an int, so fractional fees can be held. The two
        /// values are stored separately and never combined here.
        /// </summary>
        private double _transferFee;
        public double TransferFee
        {
            get
            {
                return _transferFee;
            }

            set
            {
                _transferFee = value;
                OnPropertyChanged(nameof(TransferFee));
            }
        }

        private string _bankAccount;
        public string BankAccount
        {
            get
            {
                return _bankAccount;
            }

            set
            {
                _bankAccount = value;
                OnPropertyChanged(nameof(BankAccount));
            }
        }

        /// <summary>
        /// Each assignment goes through its setter, so every property raises its notification
        /// during construction.
        /// </summary>
        public WageAdvancementTransferConfirmationViewModel(int amountValue, string bankAccount, double transferFee)
        {
            AmountValue = amountValue;
            TransferFee = transferFee;
            BankAccount = bankAccount;
        }
    }
}
