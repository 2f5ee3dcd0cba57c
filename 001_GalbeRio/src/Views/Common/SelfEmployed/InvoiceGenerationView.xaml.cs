/*
 * Confirmation view shown before an invoice is generated: the constructor resolves the dialog
 * service, builds the view model with it and asks the view model for the latest invoice number.
 * The host page subscribes to the two public handlers, and the button methods raise them. Approval
 * goes through only when the confirmation box is ticked.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Common;
using GalbeRio.CustomViews;
using GalbeRio.Views.Common.SelfEmployed.ViewModel;

namespace GalbeRio.Views.Common.SelfEmployed
{
    public partial class InvoiceGenerationView : ContentView
    {
        private readonly GalbeRio.Common.DependencyService.IDialogService _dialogService;
        /// <summary>
        /// The host attaches these handlers, and this view raises them with a null sender and null
        /// arguments.
        /// </summary>
        public EventHandler ApproveEventHandler, CloseEventHandler;
        public InvoiceGenerationView()
        {
            // The dialog service is resolved before the view model is built because it is passed
            // into the view model and also used for the approval error alert.
            _dialogService = DependencyService.Get<GalbeRio.Common.DependencyService.IDialogService>();
            InitializeComponent();
            BindingContext = _viewModel = new InvoiceGenerationViewModel(
                DependencyService.Get<Client.Interfaces.ISelfEmployedService>(), _dialogService);
            _viewModel.GetLatestInvoiceNumber();
        }

        private InvoiceGenerationViewModel _viewModel;

        public void ApproveButton_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // A null Checked value counts the same as false, so the user must tick the box
                // explicitly before approval is raised.
                if (ConfirmationCheckBox.Checked != null && ConfirmationCheckBox.Checked.Value)
                {
                    ApproveEventHandler?.Invoke(null, null);
                }
                else
                {
                    await _dialogService.ShowFailedDisplayAlertView(Constants.SelfEmployed.CONFIRMATION_ACCEPTANCE_ERROR_MESSAGE, false);
                }
            });
        }

        public void CloseButton_Clicked(object sender, EventArgs e)
        {
            CloseEventHandler?.Invoke(null, null);
        }
    }
}
