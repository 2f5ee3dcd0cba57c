/*
 * Records one answer value for a question, with who gave it and when.
 */
using System;

namespace GalbeRio.Common.Models.Question
{
    public class Answer
    {
        public int Id { get; set; }
        public int QuestionId { get; set; }
        public int AnsweredBy { get; set; }
        public string Value { get; set; }
        public DateTime CreateDateTime { get; set; }
    }
}
