/*
 * Shows pay cycles with their generated invoices from InvoicesViewModel and opens a detail page
 * for a tapped cycle. Invoices load when the view is built. The view model's RefreshCommand runs
 * again whenever the tabbed host raises TriggerContentViewRefreshCallback.
 */
using System;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.SelfEmployed;
using GalbeRio.Views.Common.SelfEmployed.ViewModel;
using GalbeRio.Views.GenericView.TabbedViewBase;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalbeRio.Views.Common.SelfEmployed
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InvoicesView : TabbedBaseContentView
    {
        InvoicesViewModel _viewModel;

        public InvoicesView()
        {
            InitializeComponent();

            BindingContext = _viewModel = new InvoicesViewModel(DependencyService.Get<ISelfEmployedService>(), DependencyService.Get<IDialogService>());
      
            _viewModel.GetInvoices();

            // Refresh requests from the host reload the data through the view model instead of
            // rebuilding the view. The command is run with a null parameter.
            TriggerContentViewRefreshCallback += (o, e) =>
            {
                _viewModel.RefreshCommand.Execute(null);
            };
        }

        public void PayPeriod_Tapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item;
            var payPeriod = item as PayCycleWithInvoice;

            // Taps on rows that are not PayCycleWithInvoice items are ignored.
            if (payPeriod == null)
                return;

            // Clears the row selection and pushes the generated-invoice detail page, both on the
            // main thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                ((ListView)sender).SelectedItem = null;
                await Navigation.PushAsync(new SelfEmployedGeneratedInvoiceDetailPage(payPeriod));
            });
        }
    }
}
