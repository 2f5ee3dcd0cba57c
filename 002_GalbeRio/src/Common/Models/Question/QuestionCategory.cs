/*
 * Question type and category for clock-in questions, each numbered from 1.
 */
namespace GalbeRio.Common.Models.Question
{
    public enum QuestionType
    {
        Toggle = 1
    }

    public enum QuestionCategory
    {
        CovidClockInQuestion = 1,
        CustomClockInQuestions = 2
    }
}
