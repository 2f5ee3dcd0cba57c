using System;
using System.ComponentModel;

namespace GalbeRio.Common.Models
{
    /// <summary>
    /// A staff member a broadcast message can be sent to; entries with a CustomerID are customer
    /// accounts.
    /// </summary>
    public class BroadCastEmployeeModel : INotifyPropertyChanged
    {
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int? CustomerID { get; set; }

        bool _isSelected;

        /// <summary>
        /// Whether the writer picked this staff member as a recipient; raised so the row's tick
        /// follows.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
