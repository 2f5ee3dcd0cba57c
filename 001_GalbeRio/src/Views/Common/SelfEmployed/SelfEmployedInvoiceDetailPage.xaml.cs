/*
 * Page showing one invoice period, from which the user can generate its invoice. Generate first
 * shows a confirmation: on Android it shows the view embedded in this page, and on other platforms
 * it shows a new view through the pop-up service. Approving closes the confirmation and asks the
 * view model to generate the invoice. When generation succeeds, the caller's callback runs and
 * this page is popped.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.Interfaces;
using GalbeRio.Common.Models.SelfEmployed;
using GalbeRio.CustomViews;
using GalbeRio.Helpers;
using GalbeRio.Views.Common.SelfEmployed.ViewModel;
using Device = Xamarin.Forms.Device;

namespace GalbeRio.Views.Common.SelfEmployed
{
    public partial class SelfEmployedInvoiceDetailPage : ContentPage
    {
        private SelfEmployedInvoiceDetailViewModel _viewModel;
        /// <summary>
        /// Holds the pop-up instance on non-Android platforms only, and is cleared when it is
        /// dismissed.
        /// </summary>
        private InvoiceGenerationView _invoiceGenerationView;
        private ICustomPopUpService _customPopUpService;
        /// <summary>
        /// Stays true after the first Android tap so that later taps do not add a second set of
        /// handlers to the same embedded view.
        /// </summary>
        private bool _generationViewCallbacksProvided;

        public SelfEmployedInvoiceDetailPage(SelfEmployedInvoicePeriod selfEmployedInvoicePeriod, EventHandler successInvoiceGeneration)
        {
            InitializeComponent();
            Title = selfEmployedInvoicePeriod.SelectionListDisplayText;
            _customPopUpService = DependencyService.Get<ICustomPopUpService>();
            BindingContext =  _viewModel = new SelfEmployedInvoiceDetailViewModel(selfEmployedInvoicePeriod, DependencyService.Get<ISelfEmployedService>(), DependencyService.Get<GalbeRio.Common.DependencyService.IDialogService>());
            _viewModel.GetInvoiceDetails();
            // On success the caller's handler runs first, so it can react before this page is
            // removed from the navigation stack.
            _viewModel.SuccessGeneratingInvoiceHandler += (o, args) =>
            {
                successInvoiceGeneration?.Invoke(null, null);
                Navigation.PopAsync();
            };
        }

        public void GenerateInvoice_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                GenerationView.IsVisible = true;
                // The embedded view is reused, so its handlers are attached only on the first tap.
                if (!_generationViewCallbacksProvided)
                {
                    ProvideFilterCallback(InvoiceGenerationViewPopUp);
                    _generationViewCallbacksProvided = true;
                }
            }
            else
            {
                // A fresh view is built on every tap here, so each instance gets exactly one set
                // of handlers and no guard flag is needed.
                _invoiceGenerationView = new InvoiceGenerationView();
                ProvideFilterCallback(_invoiceGenerationView);
                _customPopUpService.ShowDialogView(_invoiceGenerationView);
            }
        }

        private void ProvideFilterCallback(InvoiceGenerationView generationView)
        {
            // Both Close and Approve lead to the same dismissal path, which picks the right way to
            // hide the view for the platform.
            generationView.CloseEventHandler += (o, args) => { DismissOvertimeOverride(); };
            generationView.ApproveEventHandler += (o, args) => { ApprovedInvoiceGeneration(); };

        }

        private void DismissOvertimeOverride()
        {
            // Android only hides the embedded view so it can be shown again, while other platforms
            // dismiss the pop-up and drop the instance.
            if (Device.RuntimePlatform == Device.Android)
            {
                GenerationView.IsVisible = false;
            }
            else
            {
                _customPopUpService.DismissDialogView();
                _invoiceGenerationView = null;
            }
        }

        private void ApprovedInvoiceGeneration()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // The confirmation is dismissed before generation starts, so it is already closed
                // when the success handler pops the page.
                DismissOvertimeOverride();
                _viewModel.GenerateInvoice();

            });
        }
    }
}
