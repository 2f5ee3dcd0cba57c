using System.Collections.Generic;
using System.ComponentModel;
using GalbeRio.Common.Models;

namespace GalbeRio.ViewModels.ManagerSchedule
{
    /// <summary>
    /// The shifts to share that belong to one staff member or subcontractor, selected or not as a
    /// whole.
    /// </summary>
    public class GroupedSubbySharingShifts : List<SubbySharingShift>, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        public GroupedSubbySharingShifts(IEnumerable<SubbySharingShift> shifts) : base(shifts)
        {
        }
    }
}
