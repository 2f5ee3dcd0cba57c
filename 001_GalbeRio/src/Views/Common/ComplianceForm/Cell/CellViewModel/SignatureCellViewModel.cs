/*
 * Drives a signature question cell that switches between a drawing pad, a stored signature image
 * and a placeholder. The constructor runs GetDetails on a background task. CheckSignatureDetail
 * then sets the visibility flags from the first answer, the IsForViewingOnly and IsFromUpdate
 * flags, and any locally drawn bytes. UpdateButton toggles editing and, through OnSignatureImaged,
 * either captures the pad drawing into an answer or restores the answer saved at load.
 * Question.Answers is replaced with a copy of Answers whenever the answer changes.
 */
namespace GalbeRio.Views.Common.ComplianceForm.Cell.CellViewModel
{
    using Client;
    using GalbeRio.Common.Models.ComplianceForm;
    using SignaturePad.Forms;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using UtilityClass;
    using Xamarin.Forms;

    public class SignatureCellViewModel : BaseIncidentReportQuestionViewModel
    {
        /// <summary>
        /// Value of the first answer, appended to BaseBlobEndpoint to build the image URL.
        /// </summary>
        private string _currentSignature = string.Empty;

        /// <summary>
        /// True while the pad should capture a new signature; set to true when no answer exists.
        /// </summary>
        private bool _isUpdateEnabled;

        private readonly string UPDATE_BUTTON = "Update";

        private readonly string CANCEL_UPDATE_BUTTON = "Cancel Update";

        /// <summary>
        /// Marker stored in ComplianceQuestionValue for a newly drawn signature that exists only as
        /// bytes.
        /// </summary>
        private readonly string SIGNATURE_FLAG = "Signature";

        /// <summary>
        /// Answer found at load, restored by OnSignatureImaged when editing is turned off.
        /// </summary>
        private Answer _temporaryAnswer;

        /// <summary>
        /// Backed by _hasAvailableResource, but set to true when the first answer's value is null
        /// or empty.
        /// </summary>
        public bool HasEmptyResource
        {
            get => this._hasAvailableResource;
            set
            {
                this._hasAvailableResource = value;
                this.OnPropertyChanged(nameof(this.HasEmptyResource));
            }
        }

        public bool IsUpdateButtonVisible
        {
            get => _isUpdateButtonVisible;
            set
            {
                _isUpdateButtonVisible = value;
                this.OnPropertyChanged(nameof(IsUpdateButtonVisible));
                
            }
        }

        public string UpdateButtonText
        {
            get => _updateButtonText;
            set
            {
                _updateButtonText = value;
                this.OnPropertyChanged(nameof(UpdateButtonText));
            }
        }

        public bool IsSignaturePadVisible
        {
            get => _isSignaturePadVisible;
            set
            {
                _isSignaturePadVisible = value;
                this.OnPropertyChanged(nameof(IsSignaturePadVisible));

            }
        }

        public bool IsSignatureImageVisible
        {
            get => _isSignatureImageVisible;
            set
            {
                _isSignatureImageVisible = value;
                this.OnPropertyChanged(nameof(IsSignatureImageVisible));
            }
        }

        public bool IsSignaturePlaceholderVisible
        {
            get => _isSignaturePlaceholderVisible;
            set
            {
                _isSignaturePlaceholderVisible = value;
                this.OnPropertyChanged(nameof(IsSignaturePlaceholderVisible));
            }
        }

        /// <summary>
        /// Holds a URL string, an ImageSource built from bytes, or an empty string.
        /// </summary>
        public object SignatureImageSource
        {

            get => _signatureImageSource;
            set
            {
                _signatureImageSource = value;
                OnPropertyChanged(nameof(SignatureImageSource));
            }
        }

        private bool _hasAvailableResource;

        private bool _isUpdateButtonVisible;

        private string _updateButtonText;

        private bool _isSignaturePadVisible;

        private bool _isSignatureImageVisible;

        private bool _isSignaturePlaceholderVisible;

        private object _signatureImageSource;

        public SignatureCellViewModel(GalbeRio.Common.Models.ComplianceForm.Question question, EventHandler forceViewCellUpdateHandler, bool isAnswerIncludedOnFetch = true) : base(question, isAnswerIncludedOnFetch)
        {
            ForceViewCellUpdateHandler += (o, e) =>
            {
                forceViewCellUpdateHandler?.Invoke(null, null);
            };

            // Not awaited, so the visibility flags keep their default false values until the load
            // completes.
            Task.Run(async () =>
            {
                await this.GetDetails();
            });
        }

        /// <summary>
        /// Unlike the photo cell, a question with null Answers still goes on to
        /// CheckSignatureDetail.
        /// </summary>
        private async Task GetDetails()
        {
            var questionFilter = base.Question;
            if (!Answers.Any())
            {
                questionFilter = await base.CheckAvailableDetails();
            }

            if (questionFilter == null)
            {
                return;
            }

            this.CheckSignatureDetail();
            base.Question.ComplianceDetailID = questionFilter.ComplianceDetailID;

            base.FailedMessage = string.Empty;

            ForceViewCellUpdateHandler?.Invoke(null, null);
        }

        /// <summary>
        /// Resets to non-edit mode first, then overrides the flags for one case: no answer,
        /// view-only, an existing form or locally drawn bytes, or an answer awaiting a signature.
        /// </summary>
        private void CheckSignatureDetail()
        {
            this._isUpdateEnabled = false;
            this.UpdateButtonText = this._isUpdateEnabled ? this.CANCEL_UPDATE_BUTTON : this.UPDATE_BUTTON;
            this.IsSignaturePadVisible = this._isUpdateEnabled;
            this.IsSignatureImageVisible = !this._isUpdateEnabled;

            var answer = this.Answers.FirstOrDefault();
            this._temporaryAnswer = answer;

            // With no answer the pad is editable, unless the cell is view-only, where the
            // placeholder shows instead.
            if (answer == null)
            {
                this._isUpdateEnabled = true;
                this.IsSignaturePadVisible = !base.IsForViewingOnly;
                this.IsSignatureImageVisible = false;
                IsSignaturePlaceholderVisible = base.IsForViewingOnly;
                this.IsUpdateButtonVisible = base.IsFromUpdate && !base.IsForViewingOnly;
                return;
            }

            this._currentSignature = answer.ComplianceQuestionValue;
            base.Question.Answers = new List<Answer>(this.Answers);
            this.HasEmptyResource = string.IsNullOrEmpty(answer.ComplianceQuestionValue);
            this.IsUpdateButtonVisible = base.IsFromUpdate && !base.IsForViewingOnly;

            // View-only shows BaseBlobEndpoint plus the stored value, so 'sig/1.png' loads from
            // the endpoint followed by 'sig/1.png'; an empty value shows the placeholder.
            if (base.IsForViewingOnly)
            {
                this.IsSignaturePadVisible = false;
                this.IsSignatureImageVisible = !HasEmptyResource;
                this.IsSignaturePlaceholderVisible = this.HasEmptyResource;
                this.SignatureImageSource = (this.IsSignatureImageVisible) ?
                    AppSettingsManager.Instance.AppSettings.BaseBlobEndpoint +
                    this._currentSignature
                    : string.Empty;
                return;
            }

            // An existing form or locally drawn bytes shows the image with an Update button; the
            // bytes take precedence over the blob URL.
            if (base.IsFromUpdate || answer.StreamByteArray != null)
            {
                this.IsUpdateButtonVisible = true;
                this.IsSignaturePadVisible = false;
                this.IsSignatureImageVisible = true;
                this.IsSignaturePlaceholderVisible = false;

                this.SignatureImageSource = (HasEmptyResource) ? string.Empty :
                    (answer.StreamByteArray != null)? this.ByteArrayToImage(answer.StreamByteArray) : AppSettingsManager.Instance.AppSettings.BaseBlobEndpoint + answer.ComplianceQuestionValue;

                return;
            }

            // _isUpdateEnabled stays false here, so OnSignatureImaged restores _temporaryAnswer
            // instead of reading the pad.
            this.IsSignaturePadVisible = true;
            this.IsSignatureImageVisible = false;
            this.IsSignaturePlaceholderVisible = false;




        }

        /// <summary>
        /// Declared async void, so callers such as UpdateButton cannot await it and do not receive
        /// its exceptions. When editing, the pad is read into a copy of the first answer; otherwise
        /// the loaded answer is restored. A null result leaves Answers empty.
        /// </summary>
        public async void OnSignatureImaged(SignaturePadView signaturePad)
        {
            var answer = new Answer(this.Answers.FirstOrDefault())
            {
                ComplianceDetailID = base.Question.ComplianceDetailID,
                Description = string.Empty
            };

            if (this._isUpdateEnabled)
            {
                answer = await this.GetNewSignature(answer, signaturePad);
            }
            else
            {
                answer = this._temporaryAnswer;
            }


            this.Answers.Clear();

            if (answer != null)
            {
                this.Answers.Add(answer);    
            }

            base.Question.Answers = new List<Answer>(this.Answers);
        }

        /// <summary>
        /// Returns null when the pad gives no bytes. Otherwise the bytes are stored on the answer
        /// and its value is set to SIGNATURE_FLAG.
        /// </summary>
        private async Task<Answer> GetNewSignature(Answer answer, SignaturePadView signaturePad)
        {
            var byteArray = await SignaturePadUtility.SignatureStream(signaturePad);

            if (byteArray == null)
            {
                return null;
            }

            answer.StreamByteArray = byteArray;
            answer.ComplianceQuestionValue = SIGNATURE_FLAG;
            answer.Description = string.Empty;
            return answer;
        }


        /// <summary>
        /// Entering edit mode calls OnSignatureImaged at once, so Answers reflects whatever the pad
        /// holds at that moment. Leaving edit mode restores _temporaryAnswer.
        /// </summary>
        public void UpdateButton(SignaturePadView signaturePad)
        {
            this._isUpdateEnabled = !this._isUpdateEnabled;
            this.UpdateButtonText = this._isUpdateEnabled ? this.CANCEL_UPDATE_BUTTON : this.UPDATE_BUTTON;
            this.IsSignaturePadVisible = this._isUpdateEnabled;
            this.IsSignatureImageVisible = !this._isUpdateEnabled;
            this.OnSignatureImaged(signaturePad);
        }


        /// <summary>
        /// The factory makes a new MemoryStream each time the source is read, so the image can load
        /// more than once. Null input gives null.
        /// </summary>
        public ImageSource ByteArrayToImage(byte[] byteArrayIn)
        {
            ImageSource image = null;
            if (byteArrayIn != null)
            {
                var imageAsBytes = byteArrayIn;
                image = ImageSource.FromStream(() => new MemoryStream(imageAsBytes));
            }

            return image;
        }

        /// <summary>
        /// A new Command is built on each get; it clears the message and runs GetDetails again.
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
    }
}
