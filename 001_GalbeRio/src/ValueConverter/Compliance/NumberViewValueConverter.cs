/*
 * Binds a numeric entry to a compliance answer list, showing "0" when there is no answer or value,
 * and storing edits as whole-number strings in the Answer that Convert remembered.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using GalbeRio.Common.Models.ComplianceForm;

namespace GalbeRio.ValueConverter.Compliance {
	public class NumberViewValueConverter : IValueConverter {
		private Answer _selected;
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			Answer _answer = (value as ObservableCollection<Answer>)?.FirstOrDefault ();
			_selected = _answer;

			if (_answer == null){
				return "0";
			}

			return _answer.ComplianceQuestionValue ?? "0";
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			ObservableCollection<Answer> _answerCollection = new ObservableCollection<Answer> ();

			int _result;
			// A failed parse leaves _result at 0, so "abc", "12.5" and null are all stored as "0",
			// while "42" is stored as "42".
			int.TryParse (value as string, out _result);

			if (_selected == null) {
				Answer _answer = new Answer {
					ComplianceAnswerID = null,
					ComplianceQuestionValue = string.Format("{0}", _result)
				};
				_selected = _answer;
				_answerCollection.Add (_answer);
			} else {
				_selected.ComplianceQuestionValue = string.Format ("{0}", _result);
				_answerCollection.Add (_selected);
			}

			return _answerCollection;
		}
	}
}
