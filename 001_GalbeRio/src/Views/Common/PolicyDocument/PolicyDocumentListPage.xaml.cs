/*
 * Shows one type of policy document as a tab in a tabbed host, and hands loading, reloading and
 * searching to a view model built with services from DependencyService. The view model's tab-count
 * updates go on to the host, and a host refresh reloads the list only when it names this list's
 * type. Tapping an item pushes a detail page. A successful signing there updates the item and the
 * list and asks the host to lower a tab count by one.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.BaseUI;
using GalbeRio.Common.Models.PolicyDocument;
using GalbeRio.Views.GenericView.TabbedViewBase;
using GalbeRio.Views.Common.PolicyDocument.ViewModel;
using GalbeRio.Views.Common.PolicyDocument.View;
using GalbeRio.Common.Helpers;

namespace GalbeRio.Views.Common.PolicyDocument
{
    public partial class PolicyDocumentListPage : TabbedBaseContentView
    {
        private PolicyDocumentListViewModel _policyDocumentListViewModel;

        public EventHandler ClosePageEventHandler;
        public PolicyDocumentListPage(string policyDocumentType)
        {
            InitializeComponent();
            BindingContext = _policyDocumentListViewModel =
                new PolicyDocumentListViewModel(policyDocumentType, DependencyService.Get<IPolicyDocumentService>(),
                    DependencyService.Get<IDialogService>());

            _policyDocumentListViewModel.UpdateTabCountEventHandler += delegate (object e, EventDetail a)
            {
                // Passes the view model's EventDetail on unchanged, with a null sender.
                TriggerUpdateTabCount?.Invoke(null, a);
            };

            TriggerContentViewRefreshCallback += (object o, EventDetail eventDetail) =>
            {
                // Refresh requests can reach every tab, so comparing TabToRefresh with this list's
                // type makes only the matching list reload.
                if (eventDetail.TabToRefresh.Equals(_policyDocumentListViewModel.PolicyDocumentType))
                {
                    _policyDocumentListViewModel.ReloadPolicyDocuments.Execute(null);
                }
            };

            LoadList += (object o, System.EventArgs a) =>
            {
                _policyDocumentListViewModel.LoadPolicyDocumentsCommand.Execute(null);
            };

        }

        #region event handlers

        void Handle_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            _policyDocumentListViewModel.SearchCommand.Execute(null);
        }

        void OnCloseClicked(object sender, EventArgs e)
        {
            // Subscribers hear of the close before the modal pop starts, and the pop is not
            // awaited.
            ClosePageEventHandler?.Invoke(null, null);
            Navigation.PopModalAsync();
        }

        private void PolicyDocumentTapped(object sender, ItemTappedEventArgs eventArgs)
        {
            // Building and pushing the detail page is queued onto the main thread.
            Device.BeginInvokeOnMainThread(async delegate
            {
                EmployeePolicyDocument item = eventArgs.Item as EmployeePolicyDocument;

                PolicyDocumentItemPage policyDocumentItemPage = new PolicyDocumentItemPage(item);
                policyDocumentItemPage.SigningSucesssEventhHandler += (object o, EmployeeAcknowledgedDocument args) =>
                {
                    // The acknowledgement is set on the tapped item before UpdateLocalList runs,
                    // so that call sees the signed state.
                    item.EmployeeAcknowledgedDocument = args;
                    _policyDocumentListViewModel.UpdateLocalList();
                    // Sends the fixed tab name "Shift Docs" together with this list's type as
                    // TabCountToUpdate.
                    TriggerUpdateTabCountMinusOne?.Invoke(null,
                        new EventDetail
                        {
                            TabToRefresh = "Shift Docs",
                            TabCountToUpdate = _policyDocumentListViewModel.PolicyDocumentType
                        });
                };
                await Navigation.PushAsync(policyDocumentItemPage);
            });
        }

        #endregion
    }
}
