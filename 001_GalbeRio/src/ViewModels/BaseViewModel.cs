using System.ComponentModel;
using System.Runtime.CompilerServices;
using GalbeRio.Common;

namespace GalbeRio.ViewModels
{
    /// <summary>
    /// Base of the view models: property change notification and the busy flag pages bind to.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        bool _isBusy;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Text shown while IsBusy is set; view models override it to name the request that runs.
        /// </summary>
        public virtual string LoadingMessage => Constants.LOADING_GENERIC_MESSAGE;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
