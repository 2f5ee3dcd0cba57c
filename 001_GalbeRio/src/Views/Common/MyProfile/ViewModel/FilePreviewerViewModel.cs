/*
 * Builds the state a file preview screen binds to, choosing between an image viewer and a web view
 * from the file's type. Each constructor sets FileType first and then the matching source: an
 * image source in ImageData, or a URL in PDFResource. Two constructors always preview a remote
 * document through a URL built by FileViewerUtility from the current employee's cached identity.
 * The third classifies a path or relative URL and, for local PDFs on Android, hands the file to a
 * platform service and asks the caller to close the preview.
 */
using System;
using Xamarin.Forms;
using GalbeRio.Client;
using GalbeRio.Client.Helpers;
using GalbeRio.Client.Models.FilePreviewer;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Helpers;
using GalbeRio.Interfaces;
using GalbeRio.ViewModels;


namespace GalbeRio.Views.Common.MyProfile.ViewModel
{
    public class FilePreviewerViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds whatever ImageData was given: a full remote URL string or a local path string.
        /// </summary>
        private object _urlString;
        private string _pdfResource;
        private FilePreviewerFileType _fileType;
        private bool _hasShare;
        private bool _hasNoPreviewAvailable;

        public object ImageData
        {
            get { return _urlString; }
            set
            {
                _urlString = value;
                OnPropertyChanged("ImageData");
            }
        }

        /// <summary>
        /// Also raises both visibility notifications, so bindings reread them whenever the web view
        /// source changes.
        /// </summary>
        public string PDFResource
        {
            get { return _pdfResource; }
            set
            {
                _pdfResource = value;
                OnPropertyChanged("PDFResource");
                OnPropertyChanged("IsFileWebViewVisible");
                OnPropertyChanged("IsImageViewerVisible");
            }
        }
        /// <summary>
        /// The two visibility properties are computed from this value, so the setter must raise
        /// their notifications or the views would keep stale visibility.
        /// </summary>
        public FilePreviewerFileType FileType
        {
            get { return _fileType; }
            set
            {
                _fileType = value;
                OnPropertyChanged("FileType");
                OnPropertyChanged("IsFileWebViewVisible");
                OnPropertyChanged("IsImageViewerVisible");
            }
        }

        public bool HasShare
        {
            get { return _hasShare; }
            set
            {
                _hasShare = value;
                OnPropertyChanged("HasShare");
            }
        }

        public bool HasNoPreviewAvailable
        {
            get { return _hasNoPreviewAvailable; }
            set
            {
                _hasNoPreviewAvailable = value;
                OnPropertyChanged("HasNoPreviewAvailable");
            }
        }

        /// <summary>
        /// LocalPDFAndroid is left out because that file is opened outside this view, and any type
        /// not listed here or in IsImageViewerVisible shows neither viewer.
        /// </summary>
        public bool IsFileWebViewVisible => FileType == FilePreviewerFileType.LocalPDFiOS
                                        || FileType == FilePreviewerFileType.RemotePDF
                                        || FileType == FilePreviewerFileType.RemoteDocument;

        public bool IsImageViewerVisible => FileType == FilePreviewerFileType.LocalImage || FileType == FilePreviewerFileType.RemoteImage;

        /// <summary>
        /// The source URL is built from the file name, the previewer type, the document identifier
        /// and the cached employee's EmployeeID, PersonID and Email, so CachedData must already
        /// hold a current employee.
        /// </summary>
        public FilePreviewerViewModel(int documentIdentifier, string azureFileName, GhFilePreviewerType filePreviewerType, bool hasShare)
        {
            FileType = FilePreviewerFileType.RemoteDocument;
            HasShare = hasShare;
            HasNoPreviewAvailable = false;
            PDFResource = FileViewerUtility.GetSourceUrl(azureFileName,
                                                            filePreviewerType,
                                                            CachedData.Instance.CurrentEmployee.EmployeeID,
                                                            CachedData.Instance.CurrentEmployee.PersonID,
                                                            CachedData.Instance.CurrentEmployee.Email,
                                                            documentIdentifier);
        }

        /// <summary>
        /// Like the constructor above, but the URL is built from a source folder instead of a
        /// previewer type and document identifier, and sharing is always off.
        /// </summary>
        public FilePreviewerViewModel(string documentAzureFileName, string sourceFolder)
        {
            FileType = FilePreviewerFileType.RemoteDocument;
            HasShare = false;
            HasNoPreviewAvailable = false;
            PDFResource = FileViewerUtility.GetSourceUrl(documentAzureFileName, sourceFolder, CachedData.Instance.CurrentEmployee.EmployeeID, CachedData.Instance.CurrentEmployee.PersonID, CachedData.Instance.CurrentEmployee.Email);
        }

        public FilePreviewerViewModel(EventHandler closeFilePreview, string urlString, bool hasShare, string attachmentFolder = "fileattachments")
        {
            // A name with a space is rejected with an alert, and the early return leaves FileType
            // at its default with neither image nor PDF source set.
            if (urlString.Contains(" "))
            {
                DependencyService.Get<IDialogService>().ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_FILEPREVIEWER_INVALID_FILE_NAME_MESSAGE, Constants.ALERTVIEW_OK, false);
                return;
            }

            // attachmentFolder is passed to FileHelper.GetFileType along with the path; it
            // defaults to "fileattachments".
            FileType = FileHelper.GetFileType(urlString, attachmentFolder);
            HasShare = hasShare;
            HasNoPreviewAvailable = false;

            switch (FileType)
            {
                case FilePreviewerFileType.RemoteImage:
                    ImageData = AppSettingsManager.Instance.AppSettings.BaseBlobEndpoint + urlString;
                    break;
                case FilePreviewerFileType.RemotePDF:
                    string urlToPdf = AppSettingsManager.Instance.AppSettings.BaseBlobEndpoint + urlString;
                    // The full blob URL is appended to a previewer prefix, so the web view loads
                    // the previewer page rather than the raw file.
                    PDFResource = ($"{Constants.GOOGLE_PREVIEWER_URL}{urlToPdf}");
                    break;
                case FilePreviewerFileType.LocalImage:
                    ImageData = urlString;
                    break;
                case FilePreviewerFileType.LocalPDFiOS:
                    PDFResource = urlString;
                    break;
                case FilePreviewerFileType.LocalPDFAndroid:
                    DependencyService.Get<IPDFSaveAndOpen>().Open(urlString);
                    // The handler gets a null sender and null arguments, and a null handler is
                    // skipped, so no preview page is left open.
                    closeFilePreview?.Invoke(null, null);
                    break;
                case FilePreviewerFileType.RemoteDocument:
                    string urlToDoc = AppSettingsManager.Instance.AppSettings.BaseBlobEndpoint + urlString;
                    PDFResource = ($"{Constants.OFFICE_PREVIEWER_URL}{urlToDoc}");
                    break;
                // Types not handled here set no source, leaving both viewers hidden unless
                // FileType matches one of the visibility checks.
                default:
                    break;
            }
        }
    }
}
