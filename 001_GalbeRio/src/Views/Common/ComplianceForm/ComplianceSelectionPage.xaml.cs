/*
 * Shows the options for one compliance question as a modal list and hands the chosen answers to
 * whoever subscribed to OnSaveSelectedAnswersHandler. The question's answer type steers the flow.
 * Single-choice and location questions record an answer and close on one tap. Multiple-choice
 * questions toggle options and commit them through a Save toolbar item. Every exit is a modal pop,
 * including the one triggered when the view model reports no options. Both commit paths build
 * answers with the view model's GetComplianceID and GetComplianceDetailAnswerID helpers, so the
 * identifiers are filled the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.CustomViews;
using GalbeRio.Views.Common.ComplianceForm.ViewModel;

namespace GalbeRio.Views.Common.ComplianceForm
{
    public partial class ComplianceSelectionPage : BaseContentPage
    {
        /// <summary>
        /// Receives a new list of answers each time a choice is committed.
        /// </summary>
        public EventHandler<List<Answer>> OnSaveSelectedAnswersHandler;

        ComplianceSelectionViewModel _complianceSelectionViewModel;
        IDialogService _dialogService;
        /// <summary>
        /// Copied from the question at construction; decides whether a tap commits at once or only
        /// toggles the option.
        /// </summary>
        AnswerControl _complianceAnswerTypeID;

        public ComplianceSelectionPage(int? positionId, int complianceId, Question question)
        {
            _dialogService = DependencyService.Get<IDialogService>();
            InitializeComponent();
            BindingContext = _complianceSelectionViewModel = new ComplianceSelectionViewModel(positionId,
                                                                                              complianceId,
                                                                                              question,
                                                                                              DependencyService.Get<IIncidentReportFormService>(),
                                                                                              _dialogService);

            // If the question has no options, the page leaves at once with a modal pop.
            _complianceSelectionViewModel.EmptyOptionsHandler += (o ,e) => {
                // Runs the pop on the UI thread, whichever thread raised the event.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopModalAsync();
                });
            };

            _complianceAnswerTypeID = question.ComplianceAnswerTypeID;
			ProvideToolbarItem (question.ComplianceAnswerTypeID);
        }

		/// <summary>
		/// Multiple choice gets Save, which commits the toggled options. Every other type, Location
		/// included, gets Back, because those types already commit on tap.
		/// </summary>
		void ProvideToolbarItem(AnswerControl complianceAnswerTypeID){
			
			var toolBarItem = new ToolbarItem (){
				Order = ToolbarItemOrder.Secondary,
			};

			if (complianceAnswerTypeID == AnswerControl.MultipleChoice) {
				toolBarItem.Text = Constants.SAVE_BUTTON_TITLE;
				toolBarItem.Clicked += Handle_Clicked_Save;
			} else {
				toolBarItem.Text = Constants.BACK_BUTTON_TITLE;
				toolBarItem.Clicked += Handle_Clicked_Back;
			}
			ToolbarItems.Add (toolBarItem);
		}
        
        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as ComplianceOptionSelect;

            // Location questions follow single-select rules: a tap replaces all earlier answers
            // with one.
            if (AnswerControl.SingleChoice == _complianceAnswerTypeID ||
                _complianceSelectionViewModel._question.ComplianceAnswerTypeID == AnswerControl.Location)
			{
                // Clearing first keeps at most one answer on the question, so tapping a different
                // option replaces the answer instead of adding to it.
                _complianceSelectionViewModel._question.Answers.Clear();

				// For single select (single option)
                _complianceSelectionViewModel._question.Answers.Add(new Answer()
                {
                    ComplianceDetailID = _complianceSelectionViewModel._question.ComplianceDetailID,
                    ComplianceID = ComplianceSelectionViewModel.GetComplianceID(item, _complianceSelectionViewModel._question),
                    ComplianceDetailAnswerID = ComplianceSelectionViewModel.GetComplianceDetailAnswerID(item, _complianceSelectionViewModel._question),
                    ComplianceQuestionID = _complianceSelectionViewModel._question.ComplianceQuestionID,
                    ComplianceAnswerID = item.ComplianceAnswerID,
                    ComplianceQuestionValue = item.Answer,
                    SubQuestions = item.SubQuestions,
                });

                // The subscriber gets a copy of the list, so later changes to the question's own
                // Answers list do not alter what was handed over.
                OnSaveSelectedAnswersHandler?.Invoke(null, new List<Answer>(_complianceSelectionViewModel._question.Answers));
                Navigation.PopModalAsync();
                return;
            }

            // For multi select (multiple options)
            item.IsSelected = !item.IsSelected;
        }

        void Handle_Clicked_Save(object sender, EventArgs e)
        {
			var answers = new List<Answer>();
			// Only options marked IsSelected become answers. If none are marked, an empty list is
			// still sent and the page still closes. This path also copies each option's
			// EmployeeID.
			answers = _complianceSelectionViewModel.Options.Where (item => item.IsSelected).Select (item => new Answer () {
				ComplianceDetailID = _complianceSelectionViewModel._question.ComplianceDetailID,
				ComplianceID = ComplianceSelectionViewModel.GetComplianceID(item, _complianceSelectionViewModel._question),
                ComplianceDetailAnswerID = ComplianceSelectionViewModel.GetComplianceDetailAnswerID(item, _complianceSelectionViewModel._question),
				ComplianceQuestionID = _complianceSelectionViewModel._question.ComplianceQuestionID,
				ComplianceAnswerID = item.ComplianceAnswerID,
				ComplianceQuestionValue = item.Answer,
                EmployeeID = item.EmployeeID,
				SubQuestions = item.SubQuestions,
            }).ToList();

            OnSaveSelectedAnswersHandler?.Invoke(null, new List<Answer>(answers));
            Navigation.PopModalAsync();
        }

		/// <summary>
		/// Closes without raising OnSaveSelectedAnswersHandler, so the caller's answers stay as
		/// they were.
		/// </summary>
		void Handle_Clicked_Back(object sender, EventArgs e){
            Navigation.PopModalAsync();
        }
    }
}
