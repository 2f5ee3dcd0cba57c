/*
 * A titled group of questions that is itself a List<Question>, so it can be enumerated as a
 * grouped collection. Only Title raises PropertyChanged. Adding or removing items notifies
 * nothing, because List<T> raises no change events.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GalbeRio.Common.Models.ComplianceForm
{
    public class NumberSetQuestionGroup : List<Question>, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Implementation
        private string _title = string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged == null)
                return;

            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged();
            }
        }

        public bool IsPersonDescriptionType { get; set; }

        public int index { get; set; }

        public List<Question> Questions
        {
            // This returns the group itself, not a copy, so changes made through Questions alter
            // this same list.
            get { return this; }
        }

        public bool HasAnswer { get; set; }
    }
}
