/*
 * Backs the full option page of one selection question. The constructor starts LoadOptions on a
 * background task. LoadOptions gets the raw options for the question's kind through
 * ProvideOptions, wraps each in a ComplianceOptionSelect, and marks it selected when FindAnswer
 * finds a matching answer on the question. The new list is then swapped in on the main thread. The
 * static GetComplianceID and GetComplianceDetailAnswerID let cells build answers that reuse the
 * ids of an answer already saved for the same option.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.ComplianceForm.ViewModel
{
    /// <summary>
    /// Full option list of one selection question, with the options already answered marked as
    /// selected.
    /// </summary>
    public class ComplianceSelectionViewModel : BaseViewModel
    {
        #region Fields
        /// <summary>
        /// Raised when the question turns out to have no options to choose from.
        /// </summary>
        public EventHandler EmptyOptionsHandler;

        /// <summary>
        /// The question object comes from the caller, and ProvideOptions writes fetched options
        /// back onto its Options.
        /// </summary>
        public readonly Question _question;

        readonly int? _positionId;
        readonly int _complianceId;
        readonly IIncidentReportFormService _incidentReportFormService;
        readonly IDialogService _dialogService;
        #endregion

        #region Properties
        public string Title
        {
            get { return _question.Title; }
        }

        ObservableCollection<ComplianceOptionSelect> _options = new ObservableCollection<ComplianceOptionSelect>();
        public ObservableCollection<ComplianceOptionSelect> Options
        {
            get { return _options; }
            set
            {
                _options = value;
                OnPropertyChanged(nameof(Options));
            }
        }
        #endregion

        #region Constructor
        public ComplianceSelectionViewModel(int? positionId, int complianceId, Question question, IIncidentReportFormService incidentReportFormService, IDialogService dialogService)
        {
            _positionId = positionId;
            _complianceId = complianceId;
            _question = question;
            _incidentReportFormService = incidentReportFormService;
            _dialogService = dialogService;

            // This task is not awaited, so the constructor returns before the options arrive.
            // Failures surface as dialogs inside LoadOptions and are not thrown to the caller.
            Task.Run(async () => await LoadOptions());
        }
        #endregion

        #region Methods
        /// <summary>
        /// An answer already given for the option keeps its compliance id; a new one takes the
        /// question's.
        /// </summary>
        public static int GetComplianceID(ComplianceOptionSelect item, Question question)
        {
            // For example, an option answered before with compliance id 12 returns 12 even when
            // the question's id is 15, while an unanswered option returns 15.
            return FindAnswer(item, question)?.ComplianceID ?? question.ComplianceId;
        }

        /// <summary>
        /// 0 for an option that was not answered before.
        /// </summary>
        public static int GetComplianceDetailAnswerID(ComplianceOptionSelect item, Question question)
        {
            return FindAnswer(item, question)?.ComplianceDetailAnswerID ?? 0;
        }

        /// <summary>
        /// Employee options match on EmployeeID, other options on ComplianceAnswerID.
        /// </summary>
        static Answer FindAnswer(ComplianceOptionSelect item, Question question)
        {
            // With no answers yet, no option counts as selected, and new answers get the default
            // ids.
            if (question.Answers == null)
                return null;

            if (question.IsAllEmployeeSelect)
                return question.Answers.FirstOrDefault(a => a.EmployeeID.HasValue && a.EmployeeID == item.EmployeeID);

            return question.Answers.FirstOrDefault(a => a.ComplianceAnswerID.HasValue && a.ComplianceAnswerID.Value == item.ComplianceAnswerID);
        }

        async Task LoadOptions()
        {
            try
            {
                IsBusy = true;
                var options = await ProvideOptions();
                // Only the fields the page shows or passes on are copied; IsSelected is filled in
                // by the loop below.
                var selectOptions = options.Select(o => new ComplianceOptionSelect
                {
                    ComplianceAnswerID = o.ComplianceAnswerID,
                    Answer = o.Answer,
                    EmployeeID = o.EmployeeID,
                    SubQuestions = o.SubQuestions,
                    OrderNumber = o.OrderNumber,
                }).ToList();

                foreach (var option in selectOptions)
                {
                    option.IsSelected = FindAnswer(option, _question) != null;
                }

                // Options is bound to the page, so it is replaced on the main thread. The empty
                // check runs there as well, after the new list is set.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Options = new ObservableCollection<ComplianceOptionSelect>(selectOptions);
                    if (!Options.Any())
                    {
                        EmptyOptionsHandler?.Invoke(null, null);
                    }
                });
            }
            catch (NoInternetException)
            {
                // On either failure Options keeps its previous contents and EmptyOptionsHandler is
                // not raised.
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Location questions list the checkpoints of the position and employee questions the staff
        /// clocked in when the report was made; other questions use the options they came with, or
        /// else those of the saved report or of its template.
        /// </summary>
        async Task<List<Option>> ProvideOptions()
        {
            if (_question.ComplianceAnswerTypeID == AnswerControl.Location)
            {
                // A missing position id becomes 0. Each checkpoint's Id goes into
                // ComplianceAnswerID, so location answers match checkpoints by that id.
                var locations = await _incidentReportFormService.GetCheckpointOptions(_positionId.GetValueOrDefault());
                return (locations ?? new List<Location>()).Select(l => new Option { ComplianceAnswerID = l.Id, Answer = l.Name }).ToList();
            }

            if (_question.IsAllEmployeeSelect)
            {
                var employees = _question.CompanyEmployees;
                // Employees already on the question are used first. The server is asked only when
                // there are none, for staff clocked in at the report's creation time, or at the
                // current time when it has none.
                if (employees == null || !employees.Any())
                {
                    employees = await _incidentReportFormService.GetClockedEmployeeOptions(UserDefaultsManager.CurrentUserCompanyId, _question.CreatedDateTime ?? DateTime.Now, _complianceId);
                }
                return (employees ?? new List<GalbeRio.Common.Models.EmployeeModel>()).Select(e => new Option { EmployeeID = e.EmployeeID, Answer = e.SelectionListDisplayText }).ToList();
            }

            // Options already on the question are returned as they are, so a later open of the
            // page skips the fetch.
            if (_question.Options != null && _question.Options.Any())
            {
                return _question.Options;
            }

            // A report being updated reads its options from the saved report; a new report reads
            // them from its template.
            var options = _question.IsFromUpdate
                ? await _incidentReportFormService.GetOptions(_complianceId, _question.ComplianceQuestionID, false)
                : await _incidentReportFormService.GetTemplateOptions(_question.ComplianceFormTemplateId, _question.ComplianceQuestionID, false);

            // An empty list is stored when the service returns none. Because the check above needs
            // at least one option, the next call fetches again.
            _question.Options = options ?? new List<Option>();
            return _question.Options;
        }
        #endregion
    }
}
