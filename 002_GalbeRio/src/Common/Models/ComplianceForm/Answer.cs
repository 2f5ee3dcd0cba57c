/*
 * Holds one answer to a compliance question: its identifiers, its text value, the file bytes and
 * the state of an upload. IsImageHolderVisible is derived from IsBusy and ComplianceQuestionValue,
 * so the setters of both also raise a notification for it. The copy constructor carries over only
 * the stored answer data and leaves the upload state at its defaults.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace GalbeRio.Common.Models.ComplianceForm
{
    public class Answer : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// When called with no argument, CallerMemberName fills in the calling property's name. The
        /// call returns quietly when no handler is attached.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged == null)
                return;

            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// With IsBusy false and a value of "x" this is true. While busy, or when the value is null
        /// or empty, it is false. It never notifies by itself.
        /// </summary>
        public bool IsImageHolderVisible => !IsBusy && !string.IsNullOrEmpty(ComplianceQuestionValue);

        private bool _isBusy = false;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
                OnPropertyChanged(nameof(IsImageHolderVisible));
            }
        }
        /// <summary>
        /// These are plain auto-properties, so changes to IsUploadSuccess and FilePath do not
        /// update bound views.
        /// </summary>
        public bool? IsUploadSuccess { get; set; }
        public string FilePath { get; set; }


        private string _uploadFailedMessage = null;
        public string UploadFailedMessage
        {
            get { return _uploadFailedMessage; }
            set
            {
                _uploadFailedMessage = value;
                OnPropertyChanged();
            }
        }

        private bool _isReuploadVisible = false;
        public bool IsReuploadVisible
        {
            get { return _isReuploadVisible; }
            set
            {
                _isReuploadVisible = value;
                OnPropertyChanged();
            }
        }

        private string _complianceQuestionValue;
        public string ComplianceQuestionValue {
            get { return _complianceQuestionValue; }
            set {
                _complianceQuestionValue = value;
                OnPropertyChanged(nameof(ComplianceQuestionValue));
                OnPropertyChanged(nameof(IsImageHolderVisible));
            }
        }

        public int? ComplianceDetailID { get; set; }
        public int ComplianceID { get; set; }
        public int ComplianceDetailAnswerID { get; set; }
        public int ComplianceQuestionID { get; set; }
        public int? ComplianceAnswerID { get; set; }
        public byte[] StreamByteArray { get; set; }
        public string Description { get; set; }
        public string FileName { get; set; }
        public int? EmployeeID { get; set; }
        public List<Question> SubQuestions { get; set; }
        /// <summary>
        /// JsonIgnore keeps the Stream out of Json.NET output, so in JSON the file content appears
        /// only through StreamByteArray.
        /// </summary>
        [JsonIgnore]
        public Stream Stream { get; set; }

        /// <summary>
        /// The byte array is stored as given. Setting the value goes through the notifying setter,
        /// but no handler can be attached yet during construction.
        /// </summary>
        public Answer(string complianceQuestionValue, byte[] base64)
        {
            ComplianceQuestionValue = complianceQuestionValue;
            StreamByteArray = base64;
        }

        public Answer()
        {

        }

        /// <summary>
        /// A null source gives an empty Answer. StreamByteArray and SubQuestions are copied by
        /// reference, so both answers share the same array and list. IsBusy, IsUploadSuccess,
        /// FilePath, UploadFailedMessage, IsReuploadVisible and Stream are not copied and keep
        /// their defaults.
        /// </summary>
        public Answer(Answer answer)
        {
            if (answer == null)
                return;
            ComplianceDetailID = answer.ComplianceDetailID;
            ComplianceID = answer.ComplianceID;
            ComplianceDetailAnswerID = answer.ComplianceDetailAnswerID;
            ComplianceQuestionID = answer.ComplianceQuestionID;
            ComplianceAnswerID = answer.ComplianceAnswerID;
            ComplianceQuestionValue = answer.ComplianceQuestionValue;
            StreamByteArray = answer.StreamByteArray;
            Description = answer.Description;
            FileName = answer.FileName;
            EmployeeID = answer.EmployeeID;
            SubQuestions = answer.SubQuestions;
        }
    }
}
