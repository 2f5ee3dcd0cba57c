/*
 * Holds a whole-number withdrawal amount and raises a change notification on every set, including
 * the one in the constructor.
 */
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.WadgeAdvancement
{
    public class WadgeAdvancementEditWithdrawAmountViewModel : BaseViewModel
    {
        private int _withdrawalAmount;
        public int WithdrawalAmount
        {
            get { return _withdrawalAmount; }
            set
            {
                _withdrawalAmount = value;
                OnPropertyChanged(nameof(WithdrawalAmount));
            }
        }

        public WadgeAdvancementEditWithdrawAmountViewModel(int withdrawalAmount)
        {
            WithdrawalAmount = withdrawalAmount;
        }
    }
}
