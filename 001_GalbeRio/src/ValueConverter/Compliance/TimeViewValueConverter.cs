/*
 * Binds a time picker to a compliance answer list, reading the time of day from the first Answer's
 * stored value and saving picker changes back into that Answer as an "HH:mm" string.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using GalbeRio.Common.Models.ComplianceForm;

namespace GalbeRio.ValueConverter.Compliance {
	public class TimeViewValueConverter : IValueConverter {
		private Answer _selected;
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			Answer _answer = (value as ObservableCollection<Answer>)?.FirstOrDefault ();
			_selected = _answer;

			if (_answer == null){
				return DateTime.Now.TimeOfDay;
			}

			if (_answer.ComplianceQuestionValue == null) {
				return DateTime.Now.TimeOfDay;
			}

			// DateTime.Parse throws on text it cannot read, whereas the date converter falls back
			// to the current time.
			return DateTime.Parse (_answer.ComplianceQuestionValue).TimeOfDay;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			// For a TimeSpan such as 14:05:00, ToString gives "14:05:00", which parses as today at
			// 14:05 and is stored as "14:05", so seconds are dropped.
			DateTime dt = DateTime.Parse (value.ToString ());
			ObservableCollection<Answer> _answerCollection = new ObservableCollection<Answer> ();

			if (_selected == null) {
				Answer _answer = new Answer {
					ComplianceAnswerID = null,
					ComplianceQuestionValue = dt.ToString ("HH:mm")
				};
				_selected = _answer;
				_answerCollection.Add (_answer);
			} else {
				_selected.ComplianceQuestionValue = dt.ToString ("HH:mm");
				_answerCollection.Add (_selected);
			}

			return _answerCollection;
		}
	}
}
