/*
 * Turns a stored question Answer into a toggle's bool and back. Convert keeps the last Answer it
 * saw in _answer, so ConvertBack can update that same object; if ConvertBack runs before any
 * successful Convert, it builds a fresh Answer instead.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common.Models.Question;
using GalbeRio.Helpers;

namespace GalbeRio.ValueConverter.GenericQuestion
{
	public class QuestionToggleAnswerValueConverter : IValueConverter
    {
		/// <summary>
		/// Set only by Convert and shared by every binding that uses this converter instance.
		/// </summary>
		Answer _answer;

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
				return false;

			var answer = value as Answer;
			if (answer == null)
				return false;

			_answer = answer;

			// Value must parse as a bool, e.g. "True" or "false". ConvertBack writes
			// value.ToString(), which for a bool gives "True" or "False", so the round trip parses
			// back.
			return bool.Parse(answer.Value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
            var toggleBool = value.ToString();
			Answer returned;
            if(_answer == null)
			{
                returned = new Answer
                {
                    AnsweredBy = UserDefaultsManager.CurrentUserEmployeeId,
                    Value = toggleBool,
                    CreateDateTime = DateTime.Now
                };
            } else {
                _answer.Value = toggleBool;
                returned = _answer;
            }
            return returned;
		}
    }
}
