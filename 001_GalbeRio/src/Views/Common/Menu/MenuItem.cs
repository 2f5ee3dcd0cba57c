using System.ComponentModel;
using System.Runtime.CompilerServices;
using GalbeRio.Views.Common.Menu.Selector;

namespace GalbeRio.Views.Common.Menu
{
    /// <summary>
    /// One row of the main menu: what it shows, which template draws it and which menu entry it
    /// stands for.
    /// </summary>
    public class MenuItem : INotifyPropertyChanged
    {
        private string _title;
        private bool _isSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Picks the row template in MenuItemSelector.
        /// </summary>
        public RootPageMenuType RootPageMenuType { get; set; }

        public MenuItemEnum MenuItemEnum { get; set; }

        /// <summary>
        /// True for the entry whose page is open, which the row shows highlighted.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged();
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
