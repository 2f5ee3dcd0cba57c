/*
 * Models a compliance form question with its options, employees, locations, number-set groups and
 * answers, and gives it a copy constructor. It also defines options that can nest sub-questions, a
 * generic wrapper bound to a JSON field named Result, and an employee's clock-in position and
 * location.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using GalbeRio.Client.Models.PatrolSites;

namespace GalbeRio.Common.Models.ComplianceForm
{
    public class Question
    {
        public Question()
        {
        }

        /// <summary>
        /// Makes a shallow copy. Lists are shared with the source, and Answers becomes a new list
        /// of the same Answer objects. The template, compliance, position and patrol site ids,
        /// IsViewingOnly, IsFromUpdate, SetNumber, LinkComplianceQuestionID and HasAnswer are not
        /// copied.
        /// </summary>
        public Question(Question question)
        {
            ComplianceQuestionID = question.ComplianceQuestionID;
            ComplianceAnswerTypeID = question.ComplianceAnswerTypeID;
            Title = question.Title;
            IsRequired = question.IsRequired;
            OrderNumber = question.OrderNumber;
            ComplianceDetailID = question.ComplianceDetailID;
            Options = question.Options;
            TopOptions = question.TopOptions;
            IsAllEmployeeSelect = question.IsAllEmployeeSelect;
            // Goes through the setter, so a null source collection becomes a new empty one.
            NumberTypeSetAnswers = question.NumberTypeSetAnswers;
            NumberTypeSetQuestions = question.NumberTypeSetQuestions;
            CompanyEmployees = question.CompanyEmployees;
            Status = question.Status;
            Locations = question.Locations;
            CreatedDateTime = question.CreatedDateTime;

            Answers = new List<Answer>();
            // Iterates over a snapshot list built from the source Answers, so a null source list
            // throws here.
            foreach (var tempAnswer in new List<Answer>(question.Answers))
            {
                Answers.Add(tempAnswer);
            }
        }

        public int ComplianceFormTemplateId { get; set; }
        public int ComplianceId { get; set; }
        public bool IsViewingOnly { get; set; }
        public bool IsFromUpdate { get; set; }
        public int PositionId { get; set; }
        public int? PatrolSiteId { get; set; }
        public int ComplianceQuestionID { get; set; }
        public AnswerControl ComplianceAnswerTypeID { get; set; }

        public string Title { get; set; }

        public bool IsRequired { get; set; }
        public object OrderNumber { get; set; }
        public int? ComplianceDetailID { get; set; }
        public List<Option> Options { get; set; }
        public List<Option> TopOptions { get; set; }
        public bool IsAllEmployeeSelect { get; set; }
        public int? SetNumber { get; set; }
        public int? LinkComplianceQuestionID { get; set; }
        public List<EmployeeModel> CompanyEmployees { get; set; }
        public string Status { get; set; }
        public List<Location> Locations { get; set; }
        public DateTime? CreatedDateTime { get; set; }

        /// <summary>
        /// This collection is never null: it starts empty, and the setter replaces a null
        /// assignment with a new empty collection, so callers can add to it without checking.
        /// </summary>
        private ObservableCollection<NumberSetQuestionGroup> _numberTypeSetAnswers = new ObservableCollection<NumberSetQuestionGroup>();
        public ObservableCollection<NumberSetQuestionGroup> NumberTypeSetAnswers 
        { 
            get 
            { 
                return _numberTypeSetAnswers; 
            } 
            set 
            { 
                if (value == null) 
                    _numberTypeSetAnswers = new ObservableCollection<NumberSetQuestionGroup>(); 
                else 
                    _numberTypeSetAnswers = value; 
            } 
        }

        public List<Question> NumberTypeSetQuestions { get; set; }

        public bool HasAnswer { get; set; }
        /// <summary>
        /// Starts as an empty list, but unlike NumberTypeSetAnswers it accepts null.
        /// </summary>
        public List<Answer> Answers { get; set; } = new List<Answer>();
    }

    public class Option
    {
        public int ComplianceAnswerID { get; set; }
        public string Answer { get; set; }
        public int? EmployeeID { get; set; }
        /// <summary>
        /// Options carry their own questions, so questions can nest through Options and
        /// SubQuestions.
        /// </summary>
        public List<Question> SubQuestions { get; set; }
        public int? OrderNumber { get; set; }
    }

    public class GeneralResult<T>
    {
        /// <summary>
        /// Binds the JSON field named Result to the payload of type T.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "Result")]
        public T Result { get; set; }
    }

    public class EmployeeClockIn
    {
        public int? EmployeeID { get; set; }
        public int? PositionID { get; set; }
        public int? LocationID { get; set; }
        public string PositionName { get; set; }
        public string LocationName { get; set; }
        public bool IsClockedIn { get; set; }
    }
}
