/*
 * Holds one employee policy document for display, builds its preview URL whenever the document is
 * assigned, and submits the employee's acknowledgement of it. SubmitReadStatus requires
 * IsAgreementAccepted to be true. It then either raises NavigateSignaturePage, when the document
 * requires a signature, or posts an unsigned acknowledgement. AcknowledgeSignedDocument posts the
 * same acknowledgement with a signature image attached. Both submission paths set IsBusy while
 * working and pass the server's returned record to SuccessStatusHandler with a null sender. They
 * show failures as dialogs and also log unexpected exceptions to App Center Crashes.
 */
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Client;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Helpers;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.PolicyDocument;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.PolicyDocument.ViewModel
{
    public class PolicyDocumentItemViewModel : BaseViewModel
    {
        private EmployeePolicyDocument _employeePolicyDocument;
        private readonly IDialogService _dialogService;
        private readonly IPolicyDocumentService _policyDocumentService;
        /// <summary>
        /// Raised with a null sender and null arguments; it carries no data, so handlers must read
        /// the document from this view model.
        /// </summary>
        public EventHandler NavigateSignaturePage;
        /// <summary>
        /// Receives the acknowledgement returned by the service, not the request object built here.
        /// </summary>
        public EventHandler<EmployeeAcknowledgedDocument> SuccessStatusHandler;
        private bool _isAgreementAccepted;
        private string _loadingMessage = string.Empty;
        private string _filefData;

        public EmployeePolicyDocument EmployeePolicyDocument
        {
            get => _employeePolicyDocument;
            // The value must not be null: AgreeButtonText and ProvideSourceUrl both dereference
            // it, so a null here throws inside the setter.
            set
            {
                _employeePolicyDocument = value;
                OnPropertyChanged(nameof(EmployeePolicyDocument));
                // AgreeButtonText is computed from RequiresSignature, so it has to be re-announced
                // whenever the document changes.
                OnPropertyChanged(nameof(AgreeButtonText));
                // Recomputes FileData on every assignment, keeping the preview URL in step with
                // the current document.
                ProvideSourceUrl();
            }
        }

        public string LoadingMessage
        {
            get => _loadingMessage;

            set
            {
                _loadingMessage = value;
                OnPropertyChanged(nameof(LoadingMessage));
            }
        }


        public bool IsAgreementAccepted
        {
            get => _isAgreementAccepted;

            set
            {
                _isAgreementAccepted = value;
                OnPropertyChanged(nameof(IsAgreementAccepted));
            }
        }


        public string AgreeButtonText
        {
            get
            {
                // Chooses the label from the same flag that SubmitReadStatus uses to decide
                // between the signature page and a direct submission.
                return EmployeePolicyDocument.RequiresSignature ? "Sign This Document" : "Done";
            }
        }

        /// <summary>
        /// Holds the formatted preview URL that the viewer loads, not the file's contents.
        /// </summary>
        public string FileData
        {
            get => _filefData;

            set
            {
                _filefData = value;
                OnPropertyChanged(nameof(FileData));
            }
        }

       
        public PolicyDocumentItemViewModel(EmployeePolicyDocument employeePolicyDocument, IPolicyDocumentService policyDocumentService, IDialogService dialogService)
        {
            // Assigned through the property, so the preview URL is built during construction; this
            // works before the services are stored because ProvideSourceUrl reads only the
            // document and static caches.
            this.EmployeePolicyDocument = employeePolicyDocument;
            _dialogService = dialogService;
            _policyDocumentService = policyDocumentService;
        }

        //Defined the new URL source for FileLoading
        private void ProvideSourceUrl()
        {
            // Requires AppSettingsManager and CachedData.Instance.CurrentEmployee to be populated
            // before any document is assigned, otherwise this throws.
            var baseEndpoint = AppSettingsManager.Instance.AppSettings.BaseEndpoint;
            var currentEmpId = CachedData.Instance.CurrentEmployee.EmployeeID;
            var fileAttachmentType = Constants.ATTACHMENT_TYPE_POLICY_DOCUMENT;
            var folderName = Constants.FILE_ATTACHMENT_POLICY_DOCUMENT_FOLDER_NAME;
            var isGift = false;
            var azureFileName = EmployeePolicyDocument.AzureFileName;
            var employeeEmail = CachedData.Instance.CurrentEmployee.Email;
            // The key is produced by FileViewerKeyUtility from the current employee's PersonID and
            // is passed as the last URL argument.
            var licKey = FileViewerKeyUtility.Create(CachedData.Instance.CurrentEmployee.PersonID);
            // The arguments fill Constants.PREVIEW_URL's placeholders by position, so their order
            // here must match that format string; isGift.ToString() yields "False".
            string fileDataURL = string.Format(Constants.PREVIEW_URL,
                                      baseEndpoint,
                                      currentEmpId,
                                      fileAttachmentType,
                                      folderName,
                                      isGift.ToString(),
                                      azureFileName,
                                      employeeEmail, licKey);

            FileData = fileDataURL;
        }

        // Submit agreement with no signature
        private async Task SubmitAgreementStatus()
        {
            // Declared outside the try block so the catch can attach it to the crash report; if
            // the failure happens before it is assigned, the serialized attachment is just null.
            EmployeeAcknowledgedDocument acknowledgement = null;
            try
            {
                IsBusy = true;
                // Shown to the user while IsBusy is true.
                LoadingMessage = Constants.SAVING_GENERIC_MESSAGE;
                 // The device time is rebuilt from its parts, which drops milliseconds, e.g.
                 // 14:05:09.734 becomes 14:05:09 with DateTimeKind.Unspecified.
                 acknowledgement = new EmployeeAcknowledgedDocument
                 {
                     EmployeeDocumentId = EmployeePolicyDocument.EmployeeDocumentId,
                     EmployeeId = UserDefaultsManager.CurrentUserEmployeeId,
                     DocumentType = EmployeePolicyDocument.DocumentType,
                     RequiresSignOffBeforeShift = EmployeePolicyDocument.RequiresAcknowledgementBeforeNextShift,
                     HasPreviousAcknowledgement = EmployeePolicyDocument.EmployeeAcknowledgedDocument != null,
                     PolicyDocumentId = EmployeePolicyDocument.PolicyDocumentID,
                     IsShared = EmployeePolicyDocument.IsShared,
                     DateAcknowledgedDeviceTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second), //Device Local time
                 };
                EmployeeAcknowledgedDocument employeeAcknowledgedDocument = await _policyDocumentService.SubmitAgreement(acknowledgement);
                // Handlers run only after the server accepts the acknowledgement; none of the
                // failure paths raise it.
                SuccessStatusHandler?.Invoke(null, employeeAcknowledgedDocument);
            }
            catch (NoInternetException ex)
            {
                // Connectivity failures get a generic alert and are not logged.
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (ApiValidationException ex)
            {
                // Validation errors from the API show their own message text to the user.
                await _dialogService.ShowFailedDisplayAlertView(ex.Message, false);
            }
            catch (Exception exc)
            {
                // Logs the method name under the analytics key, with the request serialized as
                // JSON and attached as a text file.
                Crashes.TrackError(exc, new Dictionary<string, string>() { { Constants.ANALYTICS_METHOD_KEY, "PolicyDocumentItemViewModel.SubmitAgreementStatus" } }, ErrorAttachmentLog.AttachmentWithText(JsonConvert.SerializeObject(acknowledgement), "acknowledgement.txt"));
                await _dialogService.ShowFailedDisplayAlertView(false);
      

            }
            finally
            {
                // Runs on every path, so the busy indicator clears after success, handled errors
                // and logged errors alike.
                IsBusy = false;
            }
        }

        /// <summary>
        ///  Submit agreement with signature
        /// </summary>
        public void AcknowledgeSignedDocument(byte[] signatureByteArray)
        { Task.Run(async () =>
            {
                 // The whole submission runs on a thread-pool task and the method returns at once,
                 // so callers cannot await it or see its exceptions; IsBusy and the success event
                 // are raised from that background thread.
                 EmployeeAcknowledgedDocument acknowledgement = null;
                 try
                {
                     IsBusy = true;
                     acknowledgement = new EmployeeAcknowledgedDocument
                     {
                         EmployeeDocumentId = EmployeePolicyDocument.EmployeeDocumentId,
                         EmployeeId = UserDefaultsManager.CurrentUserEmployeeId,
                         DocumentType = EmployeePolicyDocument.DocumentType,
                         RequiresSignOffBeforeShift = EmployeePolicyDocument.RequiresAcknowledgementBeforeNextShift,
                         HasPreviousAcknowledgement = EmployeePolicyDocument.EmployeeAcknowledgedDocument != null,
                         PolicyDocumentId = EmployeePolicyDocument.PolicyDocumentID,
                         IsShared = EmployeePolicyDocument.IsShared,
                         DateAcknowledgedDeviceTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second), //Device Local time
                     };
                    // The signature bytes are sent as a multipart file with a fresh GUID name, so
                    // each upload gets a distinct file name.
                    MultipartRequestFile multipartRequestFile = new MultipartRequestFile { ImageByteArray = signatureByteArray, FileName = Guid.NewGuid().ToString() + ".jpeg", MultiPartFileType = MultipartFileType.SignatureFile };
                    EmployeeAcknowledgedDocument employeeAcknowledgedDocument = await _policyDocumentService.SubmitAgreementwithSignature(acknowledgement, multipartRequestFile);
                    SuccessStatusHandler?.Invoke(null, employeeAcknowledgedDocument);
                }
                catch (NoInternetException ex)
                {
                    await _dialogService.ShowNoInternetExceptionAlertView();
                }
                catch (ApiValidationException ex)
                {
                    await _dialogService.ShowFailedDisplayAlertView(ex.Message, false);
                }
                catch (Exception exc)
                {
                    Crashes.TrackError(exc, new Dictionary<string, string>() { { Constants.ANALYTIC_POLICY_DOCUMENT_TEMPLATE, "PolicyDocumentItemViewModel.SubmitAgreementStatus" } }, ErrorAttachmentLog.AttachmentWithText(JsonConvert.SerializeObject(acknowledgement), "acknowledgement.txt"));
                    await _dialogService.ShowFailedDisplayAlertView(false);
                }
                finally
                {
                    // Clears the busy state whether the signed submission succeeds or fails.
                    IsBusy = false;
                }
            });
        }

        public ICommand SubmitReadStatus => new Command(async () =>
            {
                // The checkbox gates both paths; without it the user gets an alert and nothing is
                // submitted or raised.
                if (!IsAgreementAccepted)
                {
                    await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, "Please tap the checkbox to agree.", Constants.ALERTVIEW_OK, false);
                    return;
                }

                // If document needs to be signed by employee
                if (EmployeePolicyDocument.RequiresSignature)
                {
                    // Nothing is submitted here; the signed acknowledgement is sent only when
                    // AcknowledgeSignedDocument is later called with the signature bytes.
                    NavigateSignaturePage?.Invoke(null, null);
                }
                else
                {
                    // Awaited so the command's body finishes only after the submission and its
                    // dialogs complete.
                    await SubmitAgreementStatus();
                }
            });
       
    }
}
