/*
 * Read-only page for an invoice that has already been generated for a pay cycle: the constructor
 * builds the view model from the given pay period and services and asks it for the invoice
 * details. Tapping the view asks the view model to produce the PDF.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Common;
using GalbeRio.Common.Models.SelfEmployed;
using GalbeRio.Views.Common.SelfEmployed.ViewModel;

namespace GalbeRio.Views.Common.SelfEmployed
{
    public partial class SelfEmployedGeneratedInvoiceDetailPage : ContentPage
    {
        private SelfEmployedGeneratedInvoiceDetailViewModel _viewModel;
        public SelfEmployedGeneratedInvoiceDetailPage(PayCycleWithInvoice payPeriod)
        {
            InitializeComponent();
            BindingContext = _viewModel = new SelfEmployedGeneratedInvoiceDetailViewModel(
                payPeriod, DependencyService.Get<Client.Interfaces.ISelfEmployedService>(),
                DependencyService.Get<GalbeRio.Common.DependencyService.IDialogService>());
            _viewModel.GetInvoiceDetails();
        }

        /// <summary>
        /// The view model holds the loaded details, so the PDF is built from whatever it already
        /// has.
        /// </summary>
        void ViewHandleTapped(object sender, EventArgs args)
        {
            _viewModel.GeneratePDF();
        }
    }
}
