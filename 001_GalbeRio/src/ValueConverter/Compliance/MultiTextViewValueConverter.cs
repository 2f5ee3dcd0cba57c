/*
 * Binds a multi-line text field to a compliance answer list: Convert shows the first Answer's
 * value and remembers that Answer, and ConvertBack writes edited text into it and returns it in a
 * new collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using GalbeRio.Common.Models.ComplianceForm;

namespace GalbeRio.ValueConverter.Compliance {
	public class MultiTextViewValueConverter : IValueConverter {
		private Answer _selected;
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			Answer _answer = (value as ObservableCollection<Answer>)?.FirstOrDefault ();
			_selected = _answer;

			if (_answer == null){
				return "";
			}
				
			// string.Format turns a null value into an empty string.
			return string.Format ("{0}", _answer.ComplianceQuestionValue);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			ObservableCollection<Answer> _answerCollection = new ObservableCollection<Answer> ();
			string _text = value as string;
			if (_text == null) {
				// Null or empty text yields an empty List rather than an ObservableCollection, and
				// the remembered Answer is left unchanged.
				return new List<Answer>();
			}
			if (_text.Length == 0) {
				return new List<Answer>();
			}

			if (_selected == null) {
				Answer _answer = new Answer {
					ComplianceQuestionValue = _text,
				};
				_selected = _answer;
				_answerCollection.Add (_answer);
			} else {
				_selected.ComplianceQuestionValue = _text;
				_answerCollection.Add (_selected);
			}

			return _answerCollection;
		}
	}
}
