/*
 * Binds a single-line text field to a compliance answer list, showing the first Answer's value and
 * writing non-empty edits into that remembered Answer, or into a new Answer with no ID.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using GalbeRio.Common.Models.ComplianceForm;

namespace GalbeRio.ValueConverter.Compliance {
	public class TextViewValueConverter : IValueConverter {
		private Answer _selected;
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			Answer _answer = (value as ObservableCollection<Answer>)?.FirstOrDefault ();
			_selected = _answer;

			if (_answer == null){
				return "";
			}
				
			// A null value is passed on as null rather than turned into an empty string.
			return _answer.ComplianceQuestionValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			ObservableCollection<Answer> _answerCollection = new ObservableCollection<Answer> ();
			string _text = value as string;

			if (_text == null){
				// Clearing the field returns an empty List, and the remembered Answer keeps its
				// previous text.
				return new List<Answer>();
			}

			if (_text.Length == 0) {
				return new List<Answer>();
			}

			if (_selected == null) {
				Answer _answer = new Answer {
					ComplianceAnswerID = null,
					ComplianceQuestionValue = _text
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
