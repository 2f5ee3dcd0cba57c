/*
 * Shows one already generated invoice, chosen by the PayCycleWithInvoice given to the constructor,
 * and lets the user open it as a PDF. GetInvoiceDetails fetches the detail by that item's
 * EmployeeSelfEmployedInvoiceId. Assigning the result to SelfEmployedPaySheet also replaces Shifts
 * and refreshes CurrencySign. GeneratePDF fetches the PDF for the same id, copies it into memory
 * and hands it to the IPDFSaveAndOpen service. Both methods read the current employee and company
 * from CachedData and keep IsBusy set while they run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.SelfEmployed;
using GalbeRio.Helpers;
using GalbeRio.Interfaces;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.SelfEmployed
{
    public class SelfEmployedGeneratedInvoiceDetailViewModel : BaseViewModel
    {
        ISelfEmployedService _selfEmployedService;
        private readonly IDialogService _dialogService;

        /// <summary>
        /// Set by the constructor; both requests take the invoice id from it, so it must be
        /// non-null before either runs.
        /// </summary>
        PayCycleWithInvoice _payPeriod;
        SelfEmployedGeneratedInvoice _selfEmployedPaySheet;

        List<EmployeeSelfEmployedInvoiceShift> _shifts = new List<EmployeeSelfEmployedInvoiceShift>();

        public string AcknowledgementMessage => Constants.SelfEmployed.ACKNOWLEDGEMENT_MESSAGE;
        /// <summary>
        /// Empty until details are loaded, then the company currency sign carried on the pay sheet.
        /// </summary>
        public string CurrencySign => SelfEmployedPaySheet == null ? string.Empty : SelfEmployedPaySheet.CompanyCurrencySign;

        public PayCycleWithInvoice PayPeriod
        {
            get { return _payPeriod; }
            set
            {
                _payPeriod = value;
                OnPropertyChanged(nameof(PayPeriod));
            }
        }

        public SelfEmployedGeneratedInvoice SelfEmployedPaySheet
        {
            get { return _selfEmployedPaySheet; }
            set
            {
                _selfEmployedPaySheet = value;
                // The setter reads the new value, so assigning null throws NullReferenceException;
                // Shifts is replaced by the pay sheet's own list.
                Shifts = SelfEmployedPaySheet.EmployeeSelfEmployedInvoiceShifts;
                OnPropertyChanged(nameof(SelfEmployedPaySheet));
                OnPropertyChanged(nameof(CurrencySign));
            }
        }

        public List<EmployeeSelfEmployedInvoiceShift> Shifts
        {
            get { return _shifts; }
            set
            {
                _shifts = value;
                OnPropertyChanged(nameof(Shifts));
            }
        }

        public SelfEmployedGeneratedInvoiceDetailViewModel(PayCycleWithInvoice payCycleWithInvoice, 
                                                           ISelfEmployedService selfEmployedService, 
                                                           IDialogService dialogService)
        {
            _dialogService = dialogService;
            _selfEmployedService = selfEmployedService;
            PayPeriod = payCycleWithInvoice;
        }

        public async Task GetInvoiceDetails()
        {
            try
            {
                IsBusy = true;
                // If the service returns null, the setter throws and the general catch below shows
                // the generic alert.
                SelfEmployedPaySheet = await _selfEmployedService.GetGeneratedInvoiceDetail(CachedData.Instance.CurrentEmployee.EmployeeID,
                                                                                            CachedData.Instance.CurrentEmployee.CompanyID,
                                                                                            PayPeriod.EmployeeSelfEmployedInvoiceId);
            }
            catch (ApiValidationException validationEx)
            {
                // Validation failures are tracked and their server message is shown; other
                // exceptions only show a generic alert, without tracking.
                Crashes.TrackError(validationEx, new Dictionary<string, string>
                {
                    { Constants.ANALYTICS_METHOD_KEY, nameof(SelfEmployedGeneratedInvoiceDetailViewModel) + "." + nameof(GetInvoiceDetails) }
                });
                await _dialogService.ShowFailedDisplayAlertView(validationEx.Message);
            }
            catch (Exception ex)
            {
                await _dialogService.ShowFailedDisplayAlertView();
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task GeneratePDF()
        {
            try
            {
                IsBusy = true;

                System.IO.Stream stream = await _selfEmployedService.GetGeneratedInvoicePdf(CachedData.Instance.CurrentEmployee.EmployeeID,
                                                                                            CachedData.Instance.CurrentEmployee.CompanyID,
                                                                                            PayPeriod.EmployeeSelfEmployedInvoiceId);

                // An empty response ends the method with an alert, and nothing is saved or opened;
                // IsBusy is still cleared in finally.
                if (stream.Length == 0)
                {
                    await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE,
                                                              "No report data available.",
                                                              Constants.ALERTVIEW_OK,
                                                              isCancellable: false);
                    return;
                }

                // The response is copied into a MemoryStream, and only that copy is passed to the
                // save service.
                MemoryStream tempStream = new MemoryStream();
                stream.CopyTo(tempStream);
                // The file name is REPORT_FILE_NAME formatted with the pay period's display text,
                // so two calls for the same period produce the same name.
                var fileName = String.Format(Constants.SelfEmployed.REPORT_FILE_NAME, PayPeriod.SelectionListDisplayText);

                // The service is resolved through DependencyService on each call and opened with
                // the ChooseApp context.
                await DependencyService.Get<IPDFSaveAndOpen>().SaveAndView(fileName, stream: tempStream, PDFOpenContext.ChooseApp);
            }
            catch (ApiValidationException validationEx)
            {
                await _dialogService.ShowFailedDisplayAlertView(validationEx.Message);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { Constants.ANALYTICS_METHOD_KEY, nameof(SelfEmployedGeneratedInvoiceDetailViewModel) + "." + nameof(GeneratePDF) }
                });
                await _dialogService.ShowFailedDisplayAlertView();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
