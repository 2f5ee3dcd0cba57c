/*
 * Models a question with its type, category, order and an optional single answer.
 */
using System;
using GalbeRio.Common.Models.Renewal;

namespace GalbeRio.Common.Models.Question
{
    public class Question
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public QuestionType QuestionTypeId { get; set; }
        public bool IsRequired { get; set; }
        public int? CompanyId { get; set; }
        public QuestionCategory QuestionCategoryId { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public Answer Answer { get; set; }
        public int? OrderId { get; set; }

        /// <summary>
        /// This is the only constructor, so the type has no parameterless one; the other fields
        /// keep their defaults until they are set.
        /// </summary>
        public Question(string title, string description, bool isRequired)
        {
            Title = title;
            Description = description;
            IsRequired = isRequired;
        }
    }
}
