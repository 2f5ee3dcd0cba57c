/*
 * Backs a compliance-form question whose answers are photo or PDF attachments, shown in Answers
 * with an add-icon entry kept at the end. The constructor starts GetDetails on a background task;
 * it loads stored answers through the base class when none are present and rebuilds the list on
 * the main thread. ProvideAttachmentPicker lets the user pick an image or a file and hands the
 * stream to AddAttachmentPhoto, which inserts a pending answer at the front and uploads it. A
 * failed upload keeps its stream so ReuploadFile can retry it. After each change, Question.Answers
 * is refreshed and ForceViewCellUpdateHandler is raised so the hosting cell redraws.
 */
namespace GalbeRio.Views.Common.ComplianceForm.Cell.CellViewModel
{
    using Client;
    using GalbeRio.Common;
    using GalbeRio.Common.DependencyService;
    using GalbeRio.Common.Models.ComplianceForm;
    using CustomControls.Control;
    using Newtonsoft.Json;
    using Plugin.Permissions.Abstractions;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;
    using System.Reactive;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Client.BaseHttpClient.APIVersion2;
    using GalbeRio.Common.Models.CommonRequest;
    using UtilityClass;
    using UtilityClass.CustomImagePicker;
    using Views.Common.MyProfile.View;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Client.Interfaces;

    public class PhotoCellViewModel : BaseIncidentReportQuestionViewModel
    {
        private readonly IFileService _fileService;

        private readonly IDialogService _dialogService;

        /// <summary>
        /// Width of one item in the horizontal photo row, used by PhotoViewerWidth.
        /// </summary>
        private readonly int ROW_ITEM_WIDTH = 130;

        /// <summary>
        /// One attachment plus the add-icon entry; RemovePhoto clears the whole list at or below
        /// this count.
        /// </summary>
        private readonly int ITEM_COUNT_WITH_ADD_ICON = 2;

        /// <summary>
        /// Allows one row width per answer plus one extra: 2 attachments and the add icon give 3
        /// answers, so 130 * 4 = 520.
        /// </summary>
        public int PhotoViewerWidth
        {
            get { return this.ROW_ITEM_WIDTH * (this.Answers.Count + 1); }
        }

        public PhotoCellViewModel(GalbeRio.Common.Models.ComplianceForm.Question question, EventHandler forceViewCellUpdateHandler, bool isAnswerIncludedOnFetch = true) : base(question, isAnswerIncludedOnFetch)
        {
            this._fileService = DependencyService.Get<IFileService>();
            this._dialogService = DependencyService.Get<IDialogService>();
            // The caller's handler is invoked with null sender and args, not with the values
            // raised here.
            ForceViewCellUpdateHandler += (o, e) =>
            {
                forceViewCellUpdateHandler?.Invoke(null, null);
            };

            // Any add, insert, remove or clear on Answers recomputes the bound width.
            this.Answers.CollectionChanged += (object o, NotifyCollectionChangedEventArgs e) =>
            {
                this.OnPropertyChanged(nameof(this.PhotoViewerWidth));
            };
            // Runs without being awaited, so the constructor returns before details load and
            // exceptions from GetDetails are not observed here.
            Task.Run(async () =>
            {
                await this.GetDetails();
            });

        }

        /// <summary>
        /// Stored details are fetched only when Answers is empty; otherwise the question as given
        /// is used. A null result stops early and leaves FailedMessage unchanged. Null Answers only
        /// refreshes the placeholder. FailedLoadCommand calls this again to retry.
        /// </summary>
        private async Task GetDetails()
        {
            var questionFilter = base.Question;
            if (!base.Answers.Any())
            {
                questionFilter = await base.CheckAvailableDetails();
            }

            if (questionFilter == null)
            {
                return;
            }

            if (questionFilter.Answers == null)
            {
                this.OnPropertyChanged(nameof(IsPlaceholderVisible));
                return;
            }

            this.UpdateAnswers(questionFilter.Answers);

            // UpdateAnswers posts its work to the main thread, so this can fire before Answers has
            // been rebuilt.
            ForceViewCellUpdateHandler?.Invoke(null, null);
            base.Question.ComplianceDetailID = questionFilter.ComplianceDetailID;
            base.FailedMessage = string.Empty;
        }

        /// <summary>
        /// Runs on the main thread because Answers is bound to the UI. The add-icon entry is
        /// appended last, which keeps it after items that AddAttachmentPhoto inserts at index 0.
        /// Question.Answers receives the incoming list without that entry.
        /// </summary>
        private void UpdateAnswers(List<Answer> answers)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                this.Answers.Clear();
                foreach (var answer in answers)
                {
                    this.Answers.Add(answer);
                }

                this.Answers.Add(new Answer(Constants.ADD_ICON,null));
                base.Question.Answers = answers;
                this.OnPropertyChanged(nameof(IsPlaceholderVisible));
            });
        }

        public void ProvideAttachmentPicker()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The count includes the add-icon entry when it is present.
                if (this.Answers.Count() >= Constants.ATTACHMENT_LIMIT_COUNT)
                {
                    await this._dialogService.ShowFailedDisplayAlertView(Constants.INCIDENT_REPORT_ATTACHMENT_MAX_LIMIT_MESSAGE, false);
                    return;
                }

                var selectedOption = await base.DialogService.ShowDisplayAcionSheetView(Constants.LOADING_INCIDENT_PICK_ATTACHMENT_MESSAGE, Constants.ALERTVIEW_CANCEL, null ,new[] {Constants.ACTIONSHEETVIEW_PHOTO_OPTION_IMAGE, Constants.ACTIONSHEETVIEW_PHOTO_OPTION_FILE});
                // A null choice ends the flow with no change.
                if (selectedOption == null)
                {
                    return;
                }

                Stream streamedImage = null;
                string filePath = string.Empty;
                string type = string.Empty;

                if (selectedOption.Equals(Constants.ACTIONSHEETVIEW_PHOTO_OPTION_IMAGE))
                {
                    var mediaFile = await ImagePickerUtility.ProvidePicker(null, null);
                    if (mediaFile == null)
                    {
                        return;
                    }

                    streamedImage = mediaFile.Stream;
                    filePath = mediaFile.Path;
                    type = Constants.ACTIONSHEETVIEW_PHOTO_OPTION_IMAGE;
                }

                if (selectedOption.Equals(Constants.ACTIONSHEETVIEW_PHOTO_OPTION_FILE))
                {
                    var fileResult = await ProvideFilePicker();
                    if (fileResult == null)
                    {
                        return;
                    }

                    streamedImage = await fileResult.OpenReadAsync();
                    // A picked file is always given a fresh GUID name with a .pdf extension,
                    // whatever its own name.
                    filePath = Guid.NewGuid() + ".pdf";
                    type = Constants.ACTIONSHEETVIEW_PHOTO_OPTION_FILE;
                }



                // If neither option matched, streamedImage is still null and AddAttachmentPhoto
                // returns at once.
                await this.AddAttachmentPhoto(streamedImage,filePath, type);
            });
        }

        /// <summary>
        /// Any exception from the picker is swallowed and reported as null, the same as a cancelled
        /// pick.
        /// </summary>
        private async Task<FileResult> ProvideFilePicker()
        {
            try
            {
                var file = await FilePickerUtility.PickFile();
                if (file == null)
                {
                    return null;
                }

                return file;
            }
            catch (Exception)
            {
            }

            return null;
        }


        /// <summary>
        /// The answer is added before the upload so it shows at once with its busy state. A null
        /// stream, or a count equal to the limit, drops the request silently. On an empty list the
        /// add-icon entry is created first so it stays after the inserted item.
        /// </summary>
        public async Task AddAttachmentPhoto(Stream streamedImage, string filePath, string type)
        {
            if (streamedImage == null || this.Answers.Count() == Constants.ATTACHMENT_LIMIT_COUNT)
            {
                return;
            }

            if (!this.Answers.Any())
            {
                this.Answers.Add(new Answer(Constants.ADD_ICON,null));
            }

            var answer = new Answer
            {
                Description = type,
                ComplianceDetailID = base.Question.ComplianceDetailID,
                ComplianceID = base.Question.ComplianceId,
                FilePath = filePath
            };

            this.Answers.Insert(0, answer);

            this.OnPropertyChanged(nameof(IsPlaceholderVisible));

            ForceViewCellUpdateHandler?.Invoke(null, null);

            // The upload name is a new GUID plus .jpg for images or .pdf otherwise, and does not
            // use filePath.
            var fileExtension = (type.Equals(Constants.ACTIONSHEETVIEW_PHOTO_OPTION_IMAGE)) ? ".jpg" :  ".pdf";

            // UploadAttachment sets Position to 0, which needs a seekable stream, so a
            // non-seekable one is first buffered into memory.
            if (!streamedImage.CanSeek)
            {
                streamedImage = new MemoryStream(ReadFully(streamedImage));
            }

            var isSuccess = await this.UploadAttachment(answer, streamedImage ,Guid.NewGuid() +fileExtension);
            answer.IsUploadSuccess = isSuccess;
            answer.IsReuploadVisible = !isSuccess;

            // The stream is kept only on failure, for ReuploadFile.
            if (!isSuccess)
            {
                answer.Stream = streamedImage;
            }

            this.OnPropertyChanged(nameof(IsPlaceholderVisible));

            // Entries whose value equals the add-icon marker are left out. A null value counts as
            // a real answer, so items whose upload failed are still included.
            base.Question.Answers = this.Answers.Where(a => a.ComplianceQuestionValue == null ||  !a.ComplianceQuestionValue.Equals(Constants.ADD_ICON)).ToList();
            ForceViewCellUpdateHandler?.Invoke(null, null);
        }


        /// <summary>
        /// Opens a modal previewer on the answer's stored server path.
        /// </summary>
        public async Task PreviewImage(Answer answer)
        {
            await NavigationService.PushModalAsync(
                new CustomNavigationPage(
                    new FilePreviewerPage(answer.ComplianceQuestionValue, false, true, "fileattachments")));
        }

        /// <summary>
        /// Copies from the current position to the end into a new array; the input stream is not
        /// disposed.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }


        public void RemovePhoto(Answer answer)
        {
            // Server-side deletion runs in the background only for uploaded answers and only when
            // not editing an existing form; its outcome is neither awaited nor reported. The local
            // removal happens either way.
            if (answer?.ComplianceQuestionValue != null && !base.IsFromUpdate)
            {
                Task.Run(async () =>
                {
                    // The file id is the last path segment: 'a/b/123.jpg' gives '123.jpg'.
                    var fileId = this.GetFileId(answer.ComplianceQuestionValue);
                    await this._fileService.RemoveAttachment(fileId);
                });
            }

            // With one attachment plus the add icon, removing the attachment clears both,
            // returning the cell to its empty state.
            if (this.Answers.Count <= this.ITEM_COUNT_WITH_ADD_ICON)
            {
                this.Answers.Clear();
            }
            else
            {
                this.Answers.Remove(answer);
            }

            base.Question.Answers = this.Answers.Where(a => a.ComplianceQuestionValue == null || !a.ComplianceQuestionValue.Equals(Constants.ADD_ICON)).ToList();


            this.OnPropertyChanged(nameof(IsPlaceholderVisible));

            ForceViewCellUpdateHandler?.Invoke(null, null);
        }

        /// <summary>
        /// A new Command is built on each get. Executing it clears the message and runs GetDetails
        /// again.
        /// </summary>
        public ICommand FailedLoadCommand
        {
            get
            {
                return new Xamarin.Forms.Command(async (item) =>
                {
                    base.FailedMessage = string.Empty;
                    await this.GetDetails();
                });
            }
        }


        /// <summary>
        /// Relies on the Stream kept by AddAttachmentPhoto after a failed upload and on Description
        /// holding the picked option. Each retry uses a new GUID file name.
        /// </summary>
        public async Task ReuploadFile(Answer answer)
        {
            var fileExtension = (answer.Description.Equals(Constants.ACTIONSHEETVIEW_PHOTO_OPTION_IMAGE)) ? ".jpg" :  ".pdf";
            var isSuccess = await this.UploadAttachment(answer, answer.Stream ,Guid.NewGuid() +fileExtension);
            
            answer.IsUploadSuccess = isSuccess;
            answer.IsReuploadVisible = !isSuccess;

            this.OnPropertyChanged(nameof(IsPlaceholderVisible));

            base.Question.Answers = this.Answers.Where(a => a.ComplianceQuestionValue == null ||  !a.ComplianceQuestionValue.Equals(Constants.ADD_ICON)).ToList();
            ForceViewCellUpdateHandler?.Invoke(null, null);
        }


        /// <summary>
        /// Returns true only when the response has a FilePath; the answer then gets the server path
        /// and file id. A null response or path gives false with an empty UploadFailedMessage.
        /// Exceptions become a message on the answer: no internet, the first API validation error,
        /// or a generic failure. IsBusy is always cleared in finally.
        /// </summary>
        private async Task<bool> UploadAttachment(Answer answer, Stream fileStream, string fileName)
        {
            bool isSuccess = false;

            try
            {
                answer.UploadFailedMessage = string.Empty;
                answer.IsBusy = true;

                fileStream.Position = 0;

                var response = await this._fileService.UploadAttachment(fileStream, fileName,
                    base.Question.ComplianceFormTemplateId);

                if (response?.FilePath != null)
                {
                    answer.ComplianceQuestionValue = this.ProcessFilePathFromUpload(response.FilePath);
                    answer.FileName = response.FileId;
                    isSuccess = true;
                }
            }
            catch (NoInternetException)
            {
                answer.UploadFailedMessage = Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE;
                isSuccess = false;
            }
            catch (ApiValidationException e)
            {
                answer.UploadFailedMessage = e.GetFirstErrorMessage();
                isSuccess = false;
            }
            catch (Exception)
            {
                answer.UploadFailedMessage = Constants.ALERTVIEW_FAILED_MESSAGE;
                isSuccess = false;
            }
            finally
            {
                answer.IsBusy = false;
            }

            return isSuccess;
        }


        private string ProcessFilePathFromUpload(string filePath)
        {
            // Drops one leading slash: '/files/x.pdf' becomes 'files/x.pdf'.
            return filePath.Substring(0, 1).Equals("/") ? filePath.Remove(0,1) : filePath;
        }


        /// <summary>
        /// Returns the text after the last '/', or the whole string when it has none.
        /// </summary>
        private string GetFileId(string fileUrlPath)
        {
            var file = fileUrlPath.Split('/');

            if (!file.Any())
            {
                return string.Empty;
            }

            return file.LastOrDefault();
        }
    }
}
