/*
 * Shows one employee policy document and runs its sign-and-acknowledge flow. The checkbox feeds
 * the view model's acceptance flag. When the view model asks for a signature, a modal signature
 * page opens, and the bytes it returns go back to the view model through
 * AcknowledgeSignedDocument. When the view model reports success, the page raises
 * SigningSucesssEventhHandler with the acknowledged document and then pops itself.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.PolicyDocument;
using GalbeRio.CustomControls.Control;
using GalbeRio.CustomViews;
using GalbeRio.Views.Common.PolicyDocument.ViewModel;

namespace GalbeRio.Views.Common.PolicyDocument.View
{
    public partial class PolicyDocumentItemPage : BaseContentPage
    {
        public EventHandler<EmployeeAcknowledgedDocument> SigningSucesssEventhHandler;

        PolicyDocumentItemViewModel _viewModel;
       
        public PolicyDocumentItemPage(EmployeePolicyDocument employeePolicyDocument)
        {
            InitializeComponent();
            // The same instance serves as the binding source and as the target of the handlers
            // wired below, so bindings and events see one shared state.
            BindingContext = _viewModel = new PolicyDocumentItemViewModel(employeePolicyDocument
                                                                          , DependencyService.Get<IPolicyDocumentService>(),
                                                                          DependencyService.Get<IDialogService>());
            // This must run after InitializeComponent, because the XAML load is what assigns
            // checkBox.
            ProvideEvent();
        }

        void ProvideEvent()
        {
            checkBox.CheckedEvent += (sender, isChecked) =>
            {
                _viewModel.IsAgreementAccepted = isChecked;
            };

            _viewModel.NavigateSignaturePage += (o, args) => Device.BeginInvokeOnMainThread(async () =>
            {
                // Each navigation request builds a new signature page with its own subscription,
                // so earlier signature pages keep no link to the view model.
                var signaturePage = new PolicyDocumentSignaturePage();
                
                signaturePage.SuccessSignatureHandler += (obj, signatureByteArray) =>
                {
                    _viewModel.AcknowledgeSignedDocument(signatureByteArray);
                };

                await Navigation.PushModalAsync(new CustomNavigationPage(signaturePage));
            });

            _viewModel.SuccessStatusHandler += (obj, eventArgs) =>
            {
                SuccessSigningDocument(eventArgs);
            };
        }

        void SuccessSigningDocument(EmployeeAcknowledgedDocument employeeAcknowledged)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Subscribers are told before the page pops, and the sender is always null.
                SigningSucesssEventhHandler?.Invoke(null, employeeAcknowledged);
                await Navigation.PopAsync();
            });
        }
    }
}
