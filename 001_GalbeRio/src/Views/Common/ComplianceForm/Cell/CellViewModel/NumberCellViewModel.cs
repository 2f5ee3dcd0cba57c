/*
 * Drives a form cell whose numeric counter decides how many repeated sets of sub-questions the
 * question holds. The constructor queues a load on the main thread that reads the set template and
 * any saved sets, either from the question itself or from the service, and fills AnswerSet and the
 * counter answer. Changing the counter through AddedAnswerSubSets grows or shrinks AnswerSet to
 * match. Tapping a set fills it with copies of the template questions and opens a modal page for
 * it. ForceViewCellUpdateHandler is raised after loads and resizes so the view cell redraws.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Common;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.CustomControls.Control;
using GalbeRio.Client.BaseHttpClient.APIVersion1;

namespace GalbeRio.Views.Common.ComplianceForm.Cell.CellViewModel
{
	public class NumberCellViewModel : BaseIncidentReportQuestionViewModel
	{

		#region Variables
		/// <summary>
		/// Template questions for one set, assigned by GetNumberSetDetails and copied into each set
		/// by QuestionSetTapped; GetNewSubSetAnswers does nothing while it is null or empty.
		/// </summary>
		List<Question> _numberTypeSetQuestions;
		bool _isPersonDecriptionType;

		ObservableCollection<NumberSetQuestionGroup> _answerSet = new ObservableCollection<NumberSetQuestionGroup>();
		public ObservableCollection<NumberSetQuestionGroup> AnswerSet
		{
			get => _answerSet;
			set
			{
				_answerSet = value;
				OnPropertyChanged(nameof(AnswerSet));
			}
		}

		readonly string PERSON_DESCRIPTION_TITLE = "Person Description";
		readonly string DETAIL_TITLE = "Detail";
		readonly string TITLE_SOURCE_TAG = "name";
		#endregion

		#region Constructor

		public NumberCellViewModel(Question question, EventHandler forceViewCellUpdateHandler, bool isAnswerIncludedOnFetch = true) : base(question, isAnswerIncludedOnFetch)
		{
			_isPersonDecriptionType = question.ComplianceAnswerTypeID == AnswerControl.Person_decription;
			ForceViewCellUpdateHandler += (o, e) =>
			{
				forceViewCellUpdateHandler?.Invoke(null, null);
			};

			// Any add or remove reassigns Question.NumberTypeSetAnswers to AnswerSet, so the
			// question always carries the displayed sets.
			AnswerSet.CollectionChanged += (o, e) =>
			{
				Question.NumberTypeSetAnswers = AnswerSet;
			};

			// The load is only queued, so the constructor returns before data arrives; the cell
			// update is raised once the load finishes.
			Device.BeginInvokeOnMainThread(async () =>
			{
				await GetSetDetails();
				ForceViewCellUpdateHandler?.Invoke(null, null);
			});
		}

		public async Task GetSetDetails()
		{
			try
			{
				// A call made while a load is running returns without loading again, which also
				// covers a retry from FailedLoadCommand during the first load.
				if (IsBusy)
				{
					return;
				}
				IsBusy = true;
				if (Question == null)
				{
					IsBusy = false;
					return;
				}
				await GetNumberSetDetails();
				FailedMessage = string.Empty;
			}
			catch (NoInternetException)
			{
				FailedMessage = Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE;
			}
			catch (ApiValidationException e)
			{
				FailedMessage = e.Message;
			}
			catch (Exception ex)
			{
				FailedMessage = ex.Message;
			}
			finally
			{
				IsBusy = false;
			}
		}

		#endregion

		#region Respective Logic

		/// <summary>
		/// Text that fails to parse counts as 0: "3" with -1 gives "2", and "abc" with 1 gives "1".
		/// </summary>
		public string ParseCounter(string counter, int valueUpdate)
		{
			double.TryParse(counter, out double counterConv);
			counterConv += valueUpdate;
			return counterConv.ToString();
		}

		public void QuestionSetTapped(NumberSetQuestionGroup setAnswer)
		{
			try
			{
				//Add all options on empty form set
				if (!setAnswer.HasAnswer)
				{
					var setQuestions = new List<Question>();
					setQuestions.AddRange(_numberTypeSetQuestions.Select(q => new Question(q) { SetNumber = setAnswer.index }).ToList());
					var questions = new ObservableCollection<Question>(setQuestions);
					setAnswer.Clear();
					setAnswer.AddRange(questions);
				}
				else
				{
					// Ids of the questions already in the set, used to find the template questions
					// it still lacks.
					var answerIds = setAnswer.Select(sq => sq.ComplianceQuestionID);
					foreach (var q in _numberTypeSetQuestions)
					{
						// Adds only template questions the set lacks, as copies tagged with the
						// set number.
						if (!answerIds.Contains(q.ComplianceQuestionID))
							setAnswer.Add(new Question(q) { SetNumber = setAnswer.index });
					}
				}

				Device.BeginInvokeOnMainThread(async () =>
				{
					var isPersonDecriptionType = (Question.ComplianceAnswerTypeID == AnswerControl.Person_decription);

					var questionSetPage = new QuestionSetPage(setAnswer, Question.ComplianceId, Question.IsViewingOnly,
						Question.PositionId,
						isPersonDecriptionType,
						IsFromUpdate, FormtemplateId, setAnswer.Title,
						Question.PatrolSiteId,
						Question.CreatedDateTime);

					// When the page reports a change, the set title is refreshed (for example from
					// a newly entered name), and choice questions in the template that have no
					// options take them from the matching question in this set, so sets copied
					// later start with those options.
					questionSetPage.UpdateBaseOptionsSetQuestion += (o, e) =>
					{
						//Update General options first
						setAnswer.Title = GetDetailTitle(setAnswer);
						foreach (var question in _numberTypeSetQuestions)
						{
							if (question.ComplianceAnswerTypeID == AnswerControl.SingleChoice ||
								question.ComplianceAnswerTypeID == AnswerControl.MultipleChoice)
							{
								if (!question.Options.Any())
								{
									var setGeneralQuestion = setAnswer.Where(sq => sq.ComplianceQuestionID == question.ComplianceQuestionID)
									.FirstOrDefault();
									if (question != null)
									{
										question.Options = setGeneralQuestion.Options;
										question.TopOptions = setGeneralQuestion.TopOptions;
									}
								}
							}
						}
					};

					await NavigationService.PushModalAsync(new CustomNavigationPage(questionSetPage));
				});
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Writes the counter text into the first answer, or creates one, mirrors the answers into
		/// Question.Answers, then resizes AnswerSet to the new count.
		/// </summary>
		public void AddedAnswerSubSets(string newTextValue)
		{
			if (Answers.Any())
			{
				Answers.FirstOrDefault().ComplianceQuestionValue = newTextValue;
			}
			else
			{
				var counter = new Answer() { ComplianceAnswerID = null, ComplianceQuestionValue = newTextValue };
				Answers.Add(counter);
			}
			Question.Answers = new List<Answer>(Answers);
			GetNewSubSetAnswers();
		}

		void GetNewSubSetAnswers()
		{
			if (_numberTypeSetQuestions == null || !_numberTypeSetQuestions.Any())
				return;

			var answer = Answers.FirstOrDefault();

			if (answer == null)
				return;

			// Non-numeric text gives 0. Growing appends every missing set: 2 sets and counter 5
			// adds sets 3, 4 and 5. Shrinking removes only the last set per call: 5 sets and
			// counter 2 leaves 4.
			int.TryParse(answer.ComplianceQuestionValue, out int counterValue);
			if (AnswerSet.Count < counterValue)
			{
				var notDisplyedSetCoung = counterValue - AnswerSet.Count;
				for (int i = 1; i <= notDisplyedSetCoung; i++)
				{
					var newAnserSet = AddNewAnswer();
					AnswerSet.Add(newAnserSet);
				}
				ForceViewCellUpdateHandler?.Invoke(null, null);
			}
			else if (AnswerSet.Count > counterValue)
			{
				AnswerSet.RemoveAt(AnswerSet.Count - 1);
				ForceViewCellUpdateHandler?.Invoke(null, null);
			}
		}

		async Task GetNumberSetDetails()
		{
			var question = new Question();
			var answer = Answers.FirstOrDefault();
			// A nonzero counter means the question already carries its data; no answer or "0"
			// triggers a fetch, from the saved compliance when IsFromUpdate is set, otherwise from
			// the form template.
			if (answer != null && !answer.ComplianceQuestionValue.Equals("0"))
			{
				question = Question;
			}
			else
			{
				question = IsFromUpdate ? await IncidenReportService.GetNumberTypeDetails(Question.ComplianceId, Question.ComplianceQuestionID) : await IncidenReportService.GetTemplateNumberTypeDetails(FormtemplateId, Question.ComplianceQuestionID);
			}

			if (question == null)
				return;

			_numberTypeSetQuestions = question.NumberTypeSetQuestions;
			Question.NumberTypeSetQuestions = question.NumberTypeSetQuestions;
			if (question.NumberTypeSetAnswers != null)
			{
				//Fill Answer Set UI
				Question.NumberTypeSetAnswers = question.NumberTypeSetAnswers;
				foreach (var numberSetQuestion in question.NumberTypeSetAnswers)
				{
					int index;
					var firstQuestion = numberSetQuestion.Questions.FirstOrDefault();
					if (firstQuestion != null)
					{
						// The set number comes from the first question's SetNumber, falling back
						// to the fetched question's; a set with no questions keeps its existing
						// index.
						index = firstQuestion.SetNumber ?? question.SetNumber.Value;
						numberSetQuestion.index = index;
					}
					numberSetQuestion.IsPersonDescriptionType = _isPersonDecriptionType;
					numberSetQuestion.Title = GetDetailTitle(numberSetQuestion);
					numberSetQuestion.HasAnswer = true;
					// Each add fires CollectionChanged, which points Question.NumberTypeSetAnswers
					// back at AnswerSet in place of the fetched list assigned above.
					AnswerSet.Add(numberSetQuestion);
				}
			}

			//Fill Counter
			if (question.Answers != null)
			{
				Answers = new ObservableCollection<Answer>(question.Answers);
				Question.Answers = question.Answers;
			}
			else
			{
				// With no saved answers the counter starts at "0".
				Answers = new ObservableCollection<Answer>(new List<Answer>
						   { new Answer { ComplianceAnswerID = null, ComplianceQuestionValue = "0" } });
				Question.Answers = Answers.ToList();
			}
			Question.ComplianceDetailID = question.ComplianceDetailID;
		}

		public NumberSetQuestionGroup AddNewAnswer()
		{
			var newAnswerSet = new NumberSetQuestionGroup();
			// The 1-based index is Count + 1, so numbering holds only while sets are added and
			// removed at the end.
			newAnswerSet.index = AnswerSet.Count + 1;
			newAnswerSet.HasAnswer = false;
			newAnswerSet.Title = GetDetailTitle(newAnswerSet);
			return newAnswerSet;
		}

		/// <summary>
		/// Removes the last set; an empty AnswerSet is left unchanged.
		/// </summary>
		public void RemoveAnswer()
		{
			if (AnswerSet.Any())
			{
				AnswerSet.RemoveAt(AnswerSet.Count - 1);
			}
		}

		/// <summary>
		/// For person-description cells the title is the answer to the question titled "name" (any
		/// case), otherwise "Person Description" and the index; other cells get "Detail" and the
		/// index, so index 2 gives "Detail 2".
		/// </summary>
		string GetDetailTitle(NumberSetQuestionGroup numberSetQuestion)
		{
			if (_isPersonDecriptionType)
			{
				var nameQuestion = numberSetQuestion?.Where(q => q.Title != null && q.Title.ToLower().Equals(TITLE_SOURCE_TAG)).FirstOrDefault();
				if (nameQuestion == null)
					return $"{PERSON_DESCRIPTION_TITLE} {numberSetQuestion.index}";

				if (!string.IsNullOrWhiteSpace(nameQuestion.Answers?.FirstOrDefault()?.ComplianceQuestionValue))
					return nameQuestion.Answers.FirstOrDefault().ComplianceQuestionValue;
				else
					return $"{PERSON_DESCRIPTION_TITLE} {numberSetQuestion.index}";
			}
			return $"{DETAIL_TITLE} {numberSetQuestion.index}";
		}
		#endregion
		/// <summary>
		/// Each read builds a new command that clears the message, retries the load and redraws the
		/// cell.
		/// </summary>
		public ICommand FailedLoadCommand
		{
			get
			{
				return new Command(async (item) =>
				{
					FailedMessage = string.Empty;
					await GetSetDetails();
					ForceViewCellUpdateHandler?.Invoke(null, null);
				});
			}
		}

	}
}
