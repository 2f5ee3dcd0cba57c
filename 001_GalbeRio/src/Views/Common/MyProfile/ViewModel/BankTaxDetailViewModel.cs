/*
 * Loads an employee's account details when the view model is created and lets the user add device
 * photos or files and remove attachments, then saves all of it in one call. The Employee setter
 * and each add or remove step build a new LocalRemoteAttachments that reuses the same
 * AddedAttachments list, so picked files survive a reload. Server attachments the user removes are
 * taken out of Employee and collected in a separate list that goes with the save. In read-only
 * mode every command returns at once. RequestType chooses the loading or saving message shown
 * while IsBusy is set.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using GalbeRio.Client;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Helpers;
using GalbeRio.UtilityClass;
using GalbeRio.UtilityClass.CustomImagePicker;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.MyProfile.ViewModel
{
    /// <summary>
    /// An employee's bank and tax details with their supporting files: files picked on the device
    /// are uploaded and removed server files are deleted when the details are saved.
    /// </summary>
    public class BankTaxDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Sent both to fetch the details and with the save, instead of any id read from Employee.
        /// </summary>
        readonly int _employeeId;
        readonly IEmployeeService _employeeService;
        readonly IDialogService _dialogService;
        readonly EventHandler _popUpNavigationEventHandler;
        /// <summary>
        /// Collects every server attachment removed on this page, and the whole list is sent with
        /// each save.
        /// </summary>
        readonly List<Attachment> _attachmentsToBeRemoved = new List<Attachment>();

        EmployeeModel _employee;
        LocalRemoteAttachments _localRemoteAttachments = new LocalRemoteAttachments();
        /// <summary>
        /// Its value only chooses LoadingMessage.
        /// </summary>
        BankTaxDetailRequest _requestType;

        public bool IsReadOnly { get; }

        public bool IsEditable => !IsReadOnly;

        public EmployeeModel Employee
        {
            get { return _employee; }
            set
            {
                _employee = value;
                OnPropertyChanged(nameof(Employee));
                // Passing on the current AddedAttachments keeps files picked before Employee is
                // replaced, for example when the load finishes after a pick.
                LocalRemoteAttachments = new LocalRemoteAttachments { AddedAttachments = LocalRemoteAttachments.AddedAttachments, Employee = value };
            }
        }

        /// <summary>
        /// Replaced on every change, so the list bound through the attachments converter is built
        /// again.
        /// </summary>
        public LocalRemoteAttachments LocalRemoteAttachments
        {
            get { return _localRemoteAttachments; }
            set
            {
                _localRemoteAttachments = value;
                OnPropertyChanged(nameof(LocalRemoteAttachments));
            }
        }

        public BankTaxDetailRequest RequestType
        {
            get { return _requestType; }
            set
            {
                _requestType = value;
                OnPropertyChanged(nameof(RequestType));
                // LoadingMessage is worked out from RequestType, so it is notified here as well.
                OnPropertyChanged(nameof(LoadingMessage));
            }
        }

        /// <summary>
        /// GetInformation, or any value other than SaveInformation, gives the generic loading text.
        /// </summary>
        public string LoadingMessage => RequestType == BankTaxDetailRequest.SaveInformation ? Constants.SAVING_GENERIC_MESSAGE : Constants.LOADING_GENERIC_MESSAGE;

        /// <summary>
        /// UK banks use a sort code where others use a BSB number.
        /// </summary>
        public string BSBNumberLabel => UserDefaultsManager.Server == ServerEnum.Uk ? Constants.BankTaxDetail.SORT_CODE_LABEL : Constants.BankTaxDetail.BSB_NUMBER_LABEL;

        /// <summary>
        /// Chosen by the same server check as BSBNumberLabel.
        /// </summary>
        public string BSBNumberPlaceholder => UserDefaultsManager.Server == ServerEnum.Uk ? Constants.BankTaxDetail.SORT_CODE_PLACEHOLDER : Constants.BankTaxDetail.BSB_NUMBER_PLACEHOLDER;

        public BankTaxDetailViewModel(int employeeId, bool isReadOnly, IEmployeeService employeeService, IDialogService dialogService, EventHandler popUpNavigationEventHandler)
        {
            _employeeId = employeeId;
            IsReadOnly = isReadOnly;
            _employeeService = employeeService;
            _dialogService = dialogService;
            _popUpNavigationEventHandler = popUpNavigationEventHandler;

            // The load is queued and not awaited, so the constructor returns while Employee is
            // still null; SaveCommand checks for that.
            Device.BeginInvokeOnMainThread(async () => await GetBankTaxDetail());
        }

        #region Commands
        /// <summary>
        /// Each read of a command property creates a new Command instance.
        /// </summary>
        public ICommand AddPhotoAttachmentCommand => new Command(async () =>
        {
            if (IsReadOnly)
            {
                return;
            }
            var picture = await ImagePickerUtility.ProvidePicker(null, null);
            // A null result or a result without a stream adds nothing, which covers a cancelled
            // pick.
            if (picture?.Stream == null)
            {
                return;
            }
            // Id and FileName each get their own new GUID, so the file name does not match the Id.
            AddAttachment(new MultipartRequestFile
            {
                Id = Guid.NewGuid().ToString(),
                Stream = picture.Stream,
                FileName = Guid.NewGuid().ToString() + ".jpg",
                CompleteFilePath = picture.Path,
                MultiPartFileType = MultipartFileType.jpeg
            });
        });

        public ICommand AddFileAttachmentCommand => new Command(async () =>
        {
            if (IsReadOnly)
            {
                return;
            }
            var file = await FilePickerUtility.PickFile();
            // A cancelled pick returns null and nothing is added.
            if (file == null)
            {
                return;
            }
            AddAttachment(new MultipartRequestFile
            {
                Id = Guid.NewGuid().ToString(),
                Stream = await file.OpenReadAsync(),
                FileName = file.FileName,
                CompleteFilePath = file.FullPath,
                MultiPartFileType = MultipartFileType.pdf
            });
        });

        /// <summary>
        /// A picked file is just dropped; a server file is kept aside to be deleted on save.
        /// </summary>
        public ICommand RemoveAttachmentCommand => new Command<BaseAttachment>(attachment =>
        {
            if (IsReadOnly || attachment == null)
            {
                return;
            }
            // The check on MultipartRequestFile comes first. Any other attachment type is ignored,
            // but the list is still rebuilt.
            if (attachment is MultipartRequestFile addedFile)
            {
                LocalRemoteAttachments.AddedAttachments.Remove(addedFile);
            }
            else if (attachment is Attachment remoteFile)
            {
                // Recording the file before taking it out of Employee means it is deleted on save
                // even if the employee's bank tax details are null.
                _attachmentsToBeRemoved.Add(remoteFile);
                Employee?.BankTaxInformation?.Attachments?.Remove(remoteFile);
            }
            LocalRemoteAttachments = new LocalRemoteAttachments { AddedAttachments = LocalRemoteAttachments.AddedAttachments, Employee = Employee };
        });

        public ICommand SaveCommand => new Command(async () =>
        {
            if (IsReadOnly || Employee == null)
            {
                return;
            }
            await SaveBankTaxDetail();
        });
        #endregion

        /// <summary>
        /// Adding to the list alone keeps the same wrapper instance, so a new wrapper is assigned
        /// to make the bound list update.
        /// </summary>
        void AddAttachment(MultipartRequestFile multipartRequestFile)
        {
            LocalRemoteAttachments.AddedAttachments.Add(multipartRequestFile);
            LocalRemoteAttachments = new LocalRemoteAttachments { AddedAttachments = LocalRemoteAttachments.AddedAttachments, Employee = Employee };
        }

        async Task GetBankTaxDetail()
        {
            try
            {
                IsBusy = true;
                // Set before the await so the busy view shows the loading text and not the saving
                // text.
                RequestType = BankTaxDetailRequest.GetInformation;
                var employee = await _employeeService.GetEmployeeAccountInfoByEmployeeId(_employeeId);
                // An empty BankTaxInformation gives the bound fields and the later save a non-null
                // object. A null employee leaves Employee null, so SaveCommand does nothing.
                if (employee != null && employee.BankTaxInformation == null)
                {
                    employee.BankTaxInformation = new BankTaxInformation();
                }
                Employee = employee;
            }
            catch (NoInternetException)
            {
                // A missing connection, a server validation message and any other error each show
                // their own dialog. Only the last case is reported to App Center together with the
                // method name. In every case the finally block clears IsBusy.
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (ApiValidationException ex)
            {
                await _dialogService.ShowFailedDisplayAlertView(ex.Message, false);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, "BankTaxDetailViewModel.GetBankTaxDetail" } });
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task SaveBankTaxDetail()
        {
            try
            {
                IsBusy = true;
                RequestType = BankTaxDetailRequest.SaveInformation;
                // One request carries the picked files, the employee id, the edited bank tax
                // details and the server files to delete.
                var savedEmployee = await _employeeService.SaveBankDetailWithAttachment(LocalRemoteAttachments.AddedAttachments, _employeeId, Employee.BankTaxInformation, _attachmentsToBeRemoved);
                // A null result counts as a failure: the page stays open and the picked files and
                // removal list are kept, so the next save sends them again.
                if (savedEmployee == null)
                {
                    await _dialogService.ShowFailedDisplayAlertView(false);
                    return;
                }
                await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_SUCCESS_TITLE, Constants.ALERTVIEW_MYPROFILE_SAVE_BANK_DETAILS_SUCCESS_MESSAGE, Constants.ALERTVIEW_OK, false);
                // Called only after the success alert call has completed, so the page closes after
                // the message.
                _popUpNavigationEventHandler?.Invoke(this, EventArgs.Empty);
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (ApiValidationException ex)
            {
                await _dialogService.ShowFailedDisplayAlertView(ex.Message, false);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, "BankTaxDetailViewModel.SaveBankTaxDetail" } });
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
