/*
 * Shows the self-employed pay periods that InvoicePeriodViewModel loads and opens an invoice
 * detail page for a tapped period. The detail page receives the SuccessInvoiceGeneration handler.
 * When that handler is raised, this view asks its tabbed host, through TriggerContentViewRefresh,
 * to refresh the generated-invoices tab.
 */
using System;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.BaseUI;
using GalbeRio.Common.Models.SelfEmployed;
using GalbeRio.Views.Common.SelfEmployed.ViewModel;
using GalbeRio.Views.GenericView.TabbedViewBase;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Common;

namespace GalbeRio.Views.Common.SelfEmployed
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InvoicePeriodView : TabbedBaseContentView
    {
        readonly InvoicePeriodViewModel _viewModel;
        /// <summary>
        /// Public handler field passed to each detail page. The constructor adds the refresh
        /// forwarding to it, so raising it from a detail page reaches the tabbed host.
        /// </summary>
        public EventHandler SuccessInvoiceGeneration;

        public InvoicePeriodView()
        {
            InitializeComponent();

            BindingContext = _viewModel = new InvoicePeriodViewModel(DependencyService.Get<ISelfEmployedService>(), DependencyService.Get<IDialogService>());

            // The pay-cycle load starts as soon as the view is built.
            _viewModel.GetSelfEmployedPayCycle();

            SuccessInvoiceGeneration += (o, e) => { TriggerContentViewRefresh?.Invoke(null, new EventDetail { TabToRefresh = Constants.SelfEmployed.GENERATED_INVOICES_TITLE }); };
        }

        public void PayPeriod_Tapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item;
            var payPeriod = item as SelfEmployedInvoicePeriod;

            // Taps on rows that are not SelfEmployedInvoicePeriod items are ignored.
            if (payPeriod == null)
                return;

            // The selection is cleared and the detail page is pushed on the main thread, so the
            // row highlight is removed before navigation.
            Device.BeginInvokeOnMainThread(async () =>
            {
                ((ListView)sender).SelectedItem = null;
                await Navigation.PushAsync(new SelfEmployedInvoiceDetailPage(payPeriod, SuccessInvoiceGeneration));
            });
        }
    }
}
