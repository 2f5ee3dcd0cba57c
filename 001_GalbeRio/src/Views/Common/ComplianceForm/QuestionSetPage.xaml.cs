/*
 * Shows the questions of one numbered set in a list and closes back to the caller when its single
 * toolbar item is pressed. The constructor builds QuestionSetViewModel from the set and form
 * identifiers and binds it. It also gives the view model a handler that forces the native list to
 * recompute cell heights. On close, an editable page refuses to leave while any answer is still
 * busy or has a failed upload. Otherwise it raises UpdateBaseOptionsSetQuestion, marks the set as
 * answered and pops the modal, while a view-only page just pops.
 */
using System.Linq;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.CustomViews;
using GalbeRio.Views.Common.ComplianceForm.Cell.CellViewModel;
using GalbeRio.Views.Common.ComplianceForm.ViewModel;
using System.Collections.Generic;
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalbeRio.Views.Common.ComplianceForm
{
    public partial class QuestionSetPage : BaseContentPage
    {
        IDialogService _dialogService;

        /// <summary>
        /// The view model receives this handler so it can ask the list to re-measure cells after
        /// their bound data has changed height.
        /// </summary>
        public EventHandler ForceViewCellUpdateHandler;
        public EventHandler<BaseIncidentReportQuestionViewModel> UpdateLinkedQuestionHandler;
        /// <summary>
        /// Raised with a null sender and null args just before an editable page closes, so
        /// subscribers cannot read anything from the arguments.
        /// </summary>
        public EventHandler UpdateBaseOptionsSetQuestion;
        public EventHandler UpdateHandler;

        public QuestionSetViewModel _viewModel;

        public QuestionSetPage(NumberSetQuestionGroup setQuestion, int complianceId, bool isViewingOnly, int positionId, bool isPersonDescription, bool isFromUpdate, int formtemplateId, string title, int? patrolSiteId, DateTime? createDateTime)
        {
            InitializeComponent();
            _dialogService = DependencyService.Get<IDialogService>();
            Title = title;

            // HACK: Fix for not updating UI height of cell AFTER viewmodel already updated
            // USAGE: https://tinyurl.com/y9ojscee
            ForceViewCellUpdateHandler += (o, e) =>
            {
                questionListView.ForceNativeTableUpdate();
            };

            BindingContext = _viewModel = new QuestionSetViewModel(complianceId, isViewingOnly, positionId, setQuestion, isPersonDescription, ForceViewCellUpdateHandler, isFromUpdate, formtemplateId, patrolSiteId, createDateTime);
            ProvideToolbarItem(isViewingOnly);
        }

        private void ProvideToolbarItem(bool isViewingOnly)
        {
            var toolbarItem = new ToolbarItem
            {
                Order = ToolbarItemOrder.Primary
            };
            // Both labels share the ClosePage handler; only the text differs between view-only and
            // editable modes.
            if (isViewingOnly) toolbarItem.Text = Constants.BACK_BUTTON_TITLE;
            else toolbarItem.Text = Constants.SAVE_BUTTON_TITLE;
            toolbarItem.Clicked += ClosePage;

            ToolbarItems.Add(toolbarItem);
        }

        void ClosePage(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (!_viewModel.IsViewingOnly)
                {
                    // Error Handling, prevent save whenever answer isBusy or uploading is Failed
                    if (HasLoadingAnswer(_viewModel.QuestionViewModels))
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await _dialogService.ShowFailedDisplayAlertView(Constants.INCIDENT_REPORT_ATTACHMENT_STILL_UPLOADING_MESSAGE, false);
                        });
                        return;
                    }

                    // Checked after the busy test, so an answer that is still uploading shows the
                    // uploading message rather than the failure message.
                    if (HasFailedAnswer(_viewModel.QuestionViewModels))
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await _dialogService.ShowFailedDisplayAlertView(Constants.INCIDENT_REPORT_ATTACHMENT_FAILED_UPLOAD_MESSAGE, false);
                        });
                        return;
                    }

                    UpdateBaseOptionsSetQuestion?.Invoke(null, null);
                    // Set only on the save path, never when the page is view-only.
                    _viewModel.setQuestion.HasAnswer = true;
                }
                await Navigation.PopModalAsync();
            });
        }

        bool HasLoadingAnswer(List<BaseIncidentReportQuestionViewModel> questionViewModels)
        {
            if (questionViewModels == null)
            {
                return false;
            }

            // Flattens every question's answers, so a single busy answer anywhere in the set
            // blocks closing.
            return questionViewModels.SelectMany(q => q.Answers).ToList().Any(a => a.IsBusy);
        }

        bool HasFailedAnswer(List<BaseIncidentReportQuestionViewModel> questionViewModels)
        {
            if (questionViewModels == null)
            {
                return false;
            }

            // A null IsUploadSuccess means no upload result yet and does not count; for answers
            // holding null, true and false, this returns true because of the false one.
            return questionViewModels.SelectMany(q => q.Answers).ToList().Any(a => a.IsUploadSuccess.HasValue
                                                                              && a.IsUploadSuccess.Value == false);
        }
    }
}
