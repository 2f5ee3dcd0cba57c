using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace GalbeRio.Views.GenericView.TabbedViewBase
{
    /// <summary>
    /// One tab of a tabbed page: its name, its content, its badge count and its toolbar buttons.
    /// The tab header binds to RequiredCount, IsCounterVisible, TextColor and BackgroundColor.
    /// </summary>
    public class TabbedView : INotifyPropertyChanged
    {
        bool _isActive;
        int _requiredCount;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; set; }

        public View ContentView { get; set; }

        public TabbedToolbarItem PrimaryToolbarItem { get; set; }

        public TabbedToolbarItem SecondaryToolbarItem { get; set; }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(TextColor));
                OnPropertyChanged(nameof(BackgroundColor));
            }
        }

        public int RequiredCount
        {
            get { return _requiredCount; }
            set
            {
                _requiredCount = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsCounterVisible));
            }
        }

        public bool IsCounterVisible => RequiredCount > 0;

        public Color TextColor => IsActive ? Color.White : App.BlueGreenBgColor;

        public Color BackgroundColor => IsActive ? App.BlueGreenBgColor : Color.White;

        void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// A toolbar button a tab shows while it is selected: its label, or its icon's name.
    /// </summary>
    public class TabbedToolbarItem
    {
        public string ToolbarCustomButton { get; set; }
        public bool IsIconToolbarButton { get; set; }
    }
}
