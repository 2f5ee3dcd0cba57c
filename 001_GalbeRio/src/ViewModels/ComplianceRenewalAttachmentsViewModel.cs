using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.ComplianceRenewal;
using GalbeRio.UtilityClass;
using GalbeRio.UtilityClass.CustomImagePicker;

namespace GalbeRio.ViewModels
{
    /// <summary>
    /// The attachments of a licence or renewal being edited: photos and files picked on the device
    /// are added as local files, and a removed server file is remembered for deletion.
    /// </summary>
    public class ComplianceRenewalAttachmentsViewModel : BaseViewModel
    {
        protected Attachment _attachmentToBeDeleted;
        ICommand _viewAttachmentButtonTapped;

        public ObservableCollection<ComplianceRenewalAttachment> Attachments { get; } = new ObservableCollection<ComplianceRenewalAttachment>();

        /// <summary>
        /// Set by the page, which opens the tapped attachment.
        /// </summary>
        public ICommand ViewAttachmentButtonTapped
        {
            get { return _viewAttachmentButtonTapped; }
            set
            {
                _viewAttachmentButtonTapped = value;
                OnPropertyChanged(nameof(ViewAttachmentButtonTapped));
            }
        }

        #region Commands
        public ICommand AddPhotoCommand => new Command(async () =>
        {
            var picture = await ImagePickerUtility.ProvidePicker(null, null);
            if (picture?.Stream == null)
            {
                return;
            }
            Attachments.Add(new ComplianceRenewalAttachment
            {
                IsLocalFile = true,
                LocalFile = new MultipartRequestFile
                {
                    Id = Guid.NewGuid().ToString(),
                    Stream = picture.Stream,
                    FileName = Guid.NewGuid().ToString() + ".jpg",
                    CompleteFilePath = picture.Path,
                    MultiPartFileType = MultipartFileType.jpeg
                }
            });
        });

        public ICommand AddFileCommand => new Command(async () =>
        {
            var file = await FilePickerUtility.PickFile();
            if (file == null)
            {
                return;
            }
            // The upload and the preview rewind the stream, so a picker stream that cannot seek is
            // copied into memory first.
            var stream = await file.OpenReadAsync();
            if (!stream.CanSeek)
            {
                stream = new System.IO.MemoryStream(await Helpers.ImageConverter.ReadFully(stream));
            }
            Attachments.Add(new ComplianceRenewalAttachment
            {
                IsLocalFile = true,
                LocalFile = new MultipartRequestFile
                {
                    Id = Guid.NewGuid().ToString(),
                    Stream = stream,
                    FileName = file.FileName,
                    CompleteFilePath = file.FullPath,
                    MultiPartFileType = MultipartFileType.pdf
                }
            });
        });

        public ICommand RemoveAttachmentCommand => new Command<ComplianceRenewalAttachment>(attachment =>
        {
            if (attachment == null)
            {
                return;
            }
            if (!attachment.IsLocalFile)
            {
                _attachmentToBeDeleted = attachment.RemoteAttachment;
            }
            Attachments.Remove(attachment);
        });
        #endregion
    }
}
