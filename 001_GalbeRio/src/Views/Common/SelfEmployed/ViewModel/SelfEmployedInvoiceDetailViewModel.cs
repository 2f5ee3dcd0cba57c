/*
 * Shows the pay sheet for one self-employed invoice period and can generate an invoice from it.
 * GetInvoiceDetails requests the period's details by company, employee, pay calendar and period
 * bounds. Assigning the result to SelfEmployedPaySheet fills Shifts and refreshes HasData and
 * CurrencySign. GenerateInvoice posts the invoice and asks the user whether to open it. It may
 * call GeneratePDF with the new id, then raises SuccessGeneratingInvoiceHandler. Every request
 * reads the current employee from CachedData, and each method sets IsBusy while it runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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

namespace GalbeRio.Views.Common.SelfEmployed.ViewModel
{
    public class SelfEmployedInvoiceDetailViewModel : BaseViewModel
    {
        private ISelfEmployedService _selfEmployedService;
        private readonly IDialogService _dialogService;

        /// <summary>
        /// Raised with a null sender and null arguments after an invoice was created, whether or
        /// not its PDF was opened.
        /// </summary>
        public EventHandler SuccessGeneratingInvoiceHandler;

        SelfEmployedInvoicePeriod _payPeriod;
        SelfEmployedPaySheet _selfEmployedPaySheet;

        List<SelfEmployedPaysheetDetail> _shifts = new List<SelfEmployedPaysheetDetail>();

        /// <summary>
        /// False until details load, because _shifts starts as an empty list.
        /// </summary>
        public bool HasData => Shifts.Any();

        public string CurrencySign => SelfEmployedPaySheet == null ? string.Empty : SelfEmployedPaySheet.CompanyCurrencySign;

        public List<SelfEmployedPaysheetDetail> Shifts
        {
            get { return _shifts; }
            set
            {
                _shifts = value;
                OnPropertyChanged(nameof(Shifts));
            }
        }

        public SelfEmployedInvoicePeriod PayPeriod
        {
            get { return _payPeriod; }
            set
            {
                _payPeriod = value;
                OnPropertyChanged(nameof(PayPeriod));
            }
        }

        public SelfEmployedPaySheet SelfEmployedPaySheet
        {
            get { return _selfEmployedPaySheet; }
            set
            {
                _selfEmployedPaySheet = value;
                // The setter dereferences the new pay sheet, so assigning null throws. HasData and
                // CurrencySign are notified because both derive from this value.
                Shifts = SelfEmployedPaySheet.Details;
                OnPropertyChanged(nameof(SelfEmployedPaySheet));
                OnPropertyChanged(nameof(HasData));
                OnPropertyChanged(nameof(CurrencySign));
            }
        }

        public SelfEmployedInvoiceDetailViewModel(SelfEmployedInvoicePeriod selfEmployedInvoicePeriod, 
                                                  ISelfEmployedService selfEmployedService, 
                                                  IDialogService dialogService)
        {
            PayPeriod = selfEmployedInvoicePeriod;
            _dialogService = dialogService;
            _selfEmployedService = selfEmployedService;
        }

        public async Task GetInvoiceDetails()
        {
            try
            {
                IsBusy = true;
                // The pay calendar comes from the cached employee and the dates from PayPeriod. A
                // null PayCalendar throws here and ends in the generic alert.
                var request = new SelfEmployedInvoiceDetailsByPeriodRequest
                {
                    CompanyId = CachedData.Instance.CurrentEmployee.CompanyID,
                    EmployeeId = CachedData.Instance.CurrentEmployee.EmployeeID,
                    PayCalendarId = CachedData.Instance.CurrentEmployee.PayCalendar.PayCalendarId,
                    PeriodStart = PayPeriod.PeriodStart,
                    PeriodEnd = PayPeriod.PeriodEnd
                };

                SelfEmployedPaySheet = await _selfEmployedService.GetInvoicesByPeriod(request);

               
            }
            catch (ApiValidationException validationEx)
            {
                // Only validation failures are tracked in this method; other exceptions show a
                // generic alert without tracking.
                Crashes.TrackError(validationEx, new Dictionary<string, string>
                {
                    { Constants.ANALYTICS_METHOD_KEY, nameof(SelfEmployedInvoiceDetailViewModel) + "." + nameof(GetInvoiceDetails) }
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

        public async Task GenerateInvoice()
        {

            try
            {
                IsBusy = true;
                // GeneratedById repeats EmployeeID, so the invoice is recorded as created by the
                // employee it belongs to.
                var generatedInvoice = await _selfEmployedService.GenerateInvoice(new GenerateSelfEmployedInvoice
                {
                    CompanyId = CachedData.Instance.CurrentEmployee.CompanyID,
                    EmployeeId = CachedData.Instance.CurrentEmployee.EmployeeID,
                    GeneratedById = CachedData.Instance.CurrentEmployee.EmployeeID,
                    PeriodStart = PayPeriod.PeriodStart,
                    PeriodEnd = PayPeriod.PeriodEnd,
                    PayCalendarId = CachedData.Instance.CurrentEmployee.PayCalendar.PayCalendarId
                });

                // A null result or an Id of 0 counts as failure: the generic alert is shown, and
                // SuccessGeneratingInvoiceHandler is not raised.
                if (generatedInvoice == null || generatedInvoice.Id == 0)
                {
                    await _dialogService.ShowFailedDisplayAlertView();
                    return;

                }

                // The success alert also asks a question; a true answer leads to opening the PDF.
                var generatePdfResult = await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_SUCCESS_TITLE,
                                                      Constants.SelfEmployed.SUCCESS_INVOICE_GENERATION_MESSAGE, 
                                                      Constants.ALERTVIEW_OK,
                                                      Constants.ALERTVIEW_CANCEL,
                                                      isCancellable: false);
                

                if (generatePdfResult)
                {
                    // GeneratePDF catches its own errors and clears IsBusy in its finally. IsBusy
                    // is therefore already false when the handler below runs, and a failed PDF
                    // still counts as success here.
                    await GeneratePDF(generatedInvoice.Id);
                }

                // Reached after a true or a false answer alike.
                SuccessGeneratingInvoiceHandler?.Invoke(null, null);
            }
            catch (ApiValidationException validationEx)
            {
                await _dialogService.ShowFailedDisplayAlertView(validationEx.Message);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { Constants.ANALYTICS_METHOD_KEY, nameof(SelfEmployedInvoiceDetailViewModel) + "." + nameof(GenerateInvoice) }
                });
                await _dialogService.ShowFailedDisplayAlertView();
            }
            finally
            {
                IsBusy = false;
            }

        }

        /// <summary>
        /// Takes the invoice id as a parameter, which GenerateInvoice supplies from the new
        /// invoice; the file name still uses PayPeriod's display text.
        /// </summary>
        public async Task GeneratePDF(int employeeSelfEmployedInvoiceId)
        {
            try
            {
                IsBusy = true;

                System.IO.Stream stream = await _selfEmployedService.GetGeneratedInvoicePdf(CachedData.Instance.CurrentEmployee.EmployeeID,
                                                                              CachedData.Instance.CurrentEmployee.CompanyID,
                                                                              employeeSelfEmployedInvoiceId);

                // Empty content shows NO_GENERATED_REPORT_MESSAGE and returns without saving;
                // IsBusy is still cleared in finally.
                if (stream.Length == 0)
                {
                    await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE,
                                                              Constants.SelfEmployed.NO_GENERATED_REPORT_MESSAGE,
                                                              Constants.ALERTVIEW_OK,
                                                              isCancellable: false);
                    return;
                }

                // The response is copied into a MemoryStream, and only that copy is passed on.
                MemoryStream tempStream = new MemoryStream();
                stream.CopyTo(tempStream);

                var fileName = String.Format(Constants.SelfEmployed.REPORT_FILE_NAME, PayPeriod.SelectionListDisplayText);

                // The save service is resolved through DependencyService on each call and opened
                // with the ChooseApp context.
                await DependencyService.Get<IPDFSaveAndOpen>().SaveAndView(fileName, stream: tempStream, PDFOpenContext.ChooseApp);
            }
            catch (ApiValidationException validationEx)
            {
                Crashes.TrackError(validationEx, new Dictionary<string, string>
                {
                    { Constants.ANALYTICS_METHOD_KEY, nameof(SelfEmployedGeneratedInvoiceDetailViewModel) + "." + nameof(GeneratePDF) }
                });
                await _dialogService.ShowFailedDisplayAlertView(validationEx.Message);
            }
            catch (Exception ex)
            {
                // Any other exception, including a null stream at stream.Length, shows the generic
                // alert without tracking.
                await _dialogService.ShowFailedDisplayAlertView();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
