/*
 * Lists shift documents through a ShiftDocumentViewModel. It loads them when the base view raises
 * LoadList and reloads them when a refresh event names the "Shift Docs" tab. Tapping a document
 * pushes its detail page. A successful signature is written into the tapped item and the view
 * model's local list without another fetch, and the tab count is decremented.
 */
using System;

using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.BaseUI;
using GalbeRio.Common.Models.PolicyDocument;
using GalbeRio.Views.Common.PolicyDocument.ViewModel;
using GalbeRio.Views.GenericView.TabbedViewBase;

namespace GalbeRio.Views.Common.PolicyDocument.View {
    public partial class ShiftDocumentListContentView : TabbedBaseContentView {
        private ShiftDocumentViewModel _policyDocumentListViewModel;
        public EventHandler ClosePageEventHandler;

        public ShiftDocumentListContentView() {
            InitializeComponent();
            BindingContext = _policyDocumentListViewModel = new ShiftDocumentViewModel(DependencyService.Get<IPolicyDocumentService>(), DependencyService.Get<IDialogService>());

            TriggerContentViewRefreshCallback += (object o, EventDetail eventDetail) =>
            {
                // Refresh events for other tabs are ignored; TabToRefresh has to be non-null
                // because Equals is called on it.
                if (eventDetail.TabToRefresh.Equals("Shift Docs"))
                {
                    _policyDocumentListViewModel.ReloadPolicyDocument.Execute(null);
                }
            };

            LoadList += (object o, EventArgs e) =>
            {
               _policyDocumentListViewModel.LoadPolicyDocument.Execute(null);
            };

        }

        void OnCloseClicked(object sender, EventArgs e) {
            // Listeners are told before the modal is popped, with null sender and arguments.
            ClosePageEventHandler?.Invoke(null, null);
            Navigation.PopModalAsync();
        }
        void PolicyDocumentTapped(object sender,
            ItemTappedEventArgs eventArgs) {
            Device.BeginInvokeOnMainThread(async () => {
                EmployeePolicyDocument item = eventArgs.Item as EmployeePolicyDocument;
                var viewPolicyDocumentPage = new PolicyDocumentItemPage(item);
                viewPolicyDocumentPage.SigningSucesssEventhHandler += (object o, EmployeeAcknowledgedDocument args) =>
                {
                    // The acknowledgement returned by the item page is stored on the tapped item
                    // so the view model can update that entry in place.
                    item.EmployeeAcknowledgedDocument = args;
                    _policyDocumentListViewModel.UpdateLocalList(item);
                    // Unlike the confirmed-documents page, both the tab and the count key here are
                    // the document's own type.
                    TriggerUpdateTabCountMinusOne?.Invoke(null, new GalbeRio.Common.Models.BaseUI.EventDetail { TabToRefresh = item.DocumentType, TabCountToUpdate = item.DocumentType });
                };
                await Navigation.PushAsync(viewPolicyDocumentPage);
            });
        }
    }
}
