using System;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.PolicyDocument;
using GalbeRio.CustomViews;
using GalbeRio.Views.Common.MobileTimeClockv2.ViewModel;
using GalbeRio.Views.Common.PolicyDocument.View;

namespace GalbeRio.Views.Common.MobileTimeClockv2.View
{
    /// <summary>
    /// The policy documents of a site that must be acknowledged before clocking in there.
    /// </summary>
    public partial class ShiftRequiredDocumentListPage : BaseContentPage
    {
        /// <summary>
        /// Raised when the clock in button is tapped and every document is acknowledged.
        /// </summary>
        public EventHandler ClockInHandler;

        readonly ShiftRequiredDocumentListViewModel _viewModel;
        readonly IDialogService _dialogService;

        public ShiftRequiredDocumentListPage(int siteId)
        {
            InitializeComponent();
            _dialogService = DependencyService.Get<IDialogService>();
            BindingContext = _viewModel = new ShiftRequiredDocumentListViewModel(siteId, DependencyService.Get<IPolicyDocumentService>(), _dialogService);
        }

        void PolicyDocumentTapped(object sender, ItemTappedEventArgs eventArgs)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var item = eventArgs.Item as EmployeePolicyDocument;
                var viewPolicyDocumentPage = new PolicyDocumentItemPage(item);
                // The tapped item keeps the returned acknowledgement, so the list shows it as done.
                viewPolicyDocumentPage.SigningSucesssEventhHandler += (object o, EmployeeAcknowledgedDocument args) =>
                {
                    item.EmployeeAcknowledgedDocument = args;
                    _viewModel.UpdateLocalList(item);
                };
                await Navigation.PushAsync(viewPolicyDocumentPage);
            });
        }

        async void ClockInButtonClicked(object sender, EventArgs e)
        {
            if (!_viewModel.HasAcknowledgeAllDocument())
            {
                await _dialogService.ShowFailedDisplayAlertView(Constants.POLICY_DOCUMENT_UNACKNOWLEDGEMENT_CHECKER);
                return;
            }

            ClockInHandler?.Invoke(this, EventArgs.Empty);
        }
    }
}
