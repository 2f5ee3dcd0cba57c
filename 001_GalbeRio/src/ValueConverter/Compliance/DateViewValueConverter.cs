/*
 * Binds a date picker to a compliance answer list in both directions, remembering the first Answer
 * seen by Convert so that ConvertBack can rewrite its value in place.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using GalbeRio.Common;
using GalbeRio.Common.Models.ComplianceForm;

namespace GalbeRio.ValueConverter.Compliance {
	public class DateViewValueConverter : IValueConverter {
		/// <summary>
		/// Every Convert call sets this and ConvertBack reads it, so one instance serves one
		/// binding; a shared instance would let one field write into another field's answer.
		/// </summary>
		private Answer _selected;
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			Answer _answer = (value as ObservableCollection<Answer>)?.FirstOrDefault ();
			_selected = _answer;

			if (_answer == null){
				return DateTime.Now;
			}

			if (_answer.ComplianceQuestionValue == null) {
				return DateTime.Now;
			}

			DateTime _result;
			if (DateTime.TryParse (_answer.ComplianceQuestionValue, out _result)) {
				return _result;
			}

			// A missing answer, a null value and unparseable text all fall back to the current
			// time, so the picker always has a date.
			return DateTime.Now;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			// The picker value goes through ToString and back through Parse in the current
			// culture; if Convert has not run yet, a new Answer with no ID is created.
			DateTime dt = DateTime.Parse (value.ToString ());
			ObservableCollection<Answer> _answerCollection = new ObservableCollection<Answer> ();

			if (_selected == null) {
				Answer _answer = new Answer {
					ComplianceAnswerID = null,
					ComplianceQuestionValue = dt.ToString (Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)
				};
				_selected = _answer;
				_answerCollection.Add (_answer);
			} else {
				_selected.ComplianceQuestionValue = dt.ToString (Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT);
				_answerCollection.Add (_selected);
			}

			return _answerCollection;
		}
	}
}
