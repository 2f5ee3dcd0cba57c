/*
 * Models a compliance form and its parts. The full form adds the submitter, a draft flag,
 * questions, a geo stamp and a build number to the submitted-report fields it inherits. Small
 * classes hold picker values, template questions, answer types and answers.
 */
using System;
using System.Collections.Generic;

namespace GalbeRio.Common.Models.ComplianceForm
{
    public class Compliance: ComplianceSubmitted
    {
        public int? EmployeeId { get; set; }
        public DateTime? SubmittedDate { get; set; }
        public bool IsDraft { get; set; }
        public bool IsCustomer { get; set; }
        public List<Question> Questions { get; set; }
        public bool IsGuardHouseTemplate { get; set; }
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
        public int GeoStampAccuracy { get; set; }
        public int ApplicationBuildNumber { get; set; }
    }
    public class ComplianceDatePicker
    {
        public DateTime DateTime { get; set; }
    }

    public class ComplianceGPSPicker
    {
        public float Latitue { get; set; }
        public float Longitude { get; set; }
    }

    public class ComplianceTimePicker
    {
        public DateTime Date { get; set; }
    }

    /// <summary>
    /// Declares no members, so it serializes as an empty JSON object.
    /// </summary>
    public class Result
    {

    }

    public class ComplianceQuestion
    {
        public int ComplianceQuestionID { get; set; }
        public int ComplianceFormTemplateID { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// This id is typed as object, so any JSON value deserializes into it unchecked;
        /// ComplianceAnswerType below carries the id typed as AnswerControl.
        /// </summary>
        public object ComplianceAnswerTypeID { get; set; }
        public bool IsRequired { get; set; }
        public object OrderNumber { get; set; }
        public List<ComplianceAnswer> ComplianceAnswers { get; set; }
        public ComplianceAnswerType ComplianceAnswerType { get; set; }
        public object ComplianceDetails { get; set; }
        public object ComplianceFormTemplate { get; set; }
    }

    public class ComplianceAnswerType
    {
        public AnswerControl ComplianceAnswerTypeID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public object ComplianceQuestions { get; set; }
    }

    public class ComplianceAnswer
    {
        /// <summary>
        /// This id is typed as AnswerControl, the same type as the answer type id, and the
        /// constructor's first argument sets it.
        /// </summary>
        public AnswerControl ComplianceAnswerID { get; set; }
        public int ComplianceQuestionID { get; set; }
        public string Answer { get; set; }
        public object ComplianceQuestion { get; set; }
        public object ComplianceDetails { get; set; }

        /// <summary>
        /// Lets an instance be created with no arguments, for example by a JSON deserializer.
        /// </summary>
        public ComplianceAnswer()
        {
        }

        /// <summary>
        /// Sets only the id, the question id and the answer text; the linked question and the
        /// details stay null.
        /// </summary>
        public ComplianceAnswer(AnswerControl answerControl, int complianceQuestionID, string answer)
        {
            ComplianceAnswerID = answerControl;
            ComplianceQuestionID = complianceQuestionID;
            Answer = answer;
        }
    }

    /// <summary>
    /// Adds a selection flag to the Answer fields.
    /// </summary>
    public class ComplianceAnswerSelect : Answer
    {
        public bool IsSelected { get; set; }
    }
}
