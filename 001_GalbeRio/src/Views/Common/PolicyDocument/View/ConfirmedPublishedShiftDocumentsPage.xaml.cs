/*
 * Shows confirmed shift documents through its view model and opens a tapped document in a
 * PolicyDocumentItemPage. When signing succeeds there, the confirmed list is fetched again and the
 * base view's tab-count decrement event is raised for the tapped document's type.
 */
using System;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.PolicyDocument;
using GalbeRio.Views.Common.PolicyDocument.ViewModel;
using GalbeRio.Views.GenericView.TabbedViewBase;

namespace GalbeRio.Views.Common.PolicyDocument.View
{
    public partial class ConfirmedPublishedShiftDocumentsPage : TabbedBaseContentView
    {
        readonly private ConfirmedPublishedShiftDocumentsViewModel _viewModel;
        public ConfirmedPublishedShiftDocumentsPage()
        {
            InitializeComponent();
            BindingContext = _viewModel = new ConfirmedPublishedShiftDocumentsViewModel(DependencyService.Get<IPolicyDocumentService>(), DependencyService.Get<IDialogService>());
        }

        void PolicyDocumentTapped(object sender,
                                  ItemTappedEventArgs eventArgs)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                EmployeePolicyDocument item = eventArgs.Item as EmployeePolicyDocument;
                var viewPolicyDocumentPage = new PolicyDocumentItemPage(item);
                // Subscribed before the push so the item page can report a signature. The list is
                // re-fetched rather than patched, and the count is decremented only after that
                // fetch completes.
                viewPolicyDocumentPage.SigningSucesssEventhHandler += async (object o, EmployeeAcknowledgedDocument args) => {
                    await _viewModel.GetConfirmedShiftDocuments();
                    // TabCountToUpdate is the fixed "Required" label, not the document type.
                    TriggerUpdateTabCountMinusOne?.Invoke(null, new GalbeRio.Common.Models.BaseUI.EventDetail { TabToRefresh = item.DocumentType, TabCountToUpdate = "Required" });
                };
                await Navigation.PushAsync(viewPolicyDocumentPage);
            });
        }
    }
}
