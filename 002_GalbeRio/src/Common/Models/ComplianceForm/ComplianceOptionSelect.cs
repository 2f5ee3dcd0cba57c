/*
 * Wraps an Option as a selectable item with an IsSelected flag. Each assignment to the flag raises
 * PropertyChanged through this type's own event and raiser.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GalbeRio.Common.Models.ComplianceForm
{
    public class ComplianceOptionSelect : Option, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Implementation
        /// <summary>
        /// Because these members are declared with new, only handlers attached through a
        /// ComplianceOptionSelect reference see the IsSelected changes raised here.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;
        public new void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged == null)
                return;

            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        private bool _isSelected = false;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged();
            }
        }

        public ComplianceOptionSelect() { }
    }
}
