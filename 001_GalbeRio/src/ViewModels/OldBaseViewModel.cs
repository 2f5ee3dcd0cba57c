/*
 * Base view model that raises PropertyChanged only when a property's value actually changes. The
 * property name is passed in explicitly, as the IsBusy and Title setters do with their constants,
 * or else taken from the calling member.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GalbeRio.ViewModels
{
    /// <summary>
    /// Base of the older view models, which set their properties through SetProperty with the
    /// property's name.
    /// </summary>
    public class OldBaseViewModel : INotifyPropertyChanged
    {
        bool _isBusy;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Must match the property's name exactly, because bindings listen for this string.
        /// </summary>
        public const string IsBusyPropertyName = "IsBusy";

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value, IsBusyPropertyName); }
        }

        string _title = string.Empty;

        public const string TitlePropertyName = "Title";

        /// <summary>
        /// The title the view model gives its page.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value, TitlePropertyName); }
        }

        protected void SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = null)
        {
            // Compares with the type's default comparer, so setting IsBusy to true twice raises
            // the event only once.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
            {
                return;
            }
            backingStore = value;
            OnPropertyChanged(propertyName);
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
