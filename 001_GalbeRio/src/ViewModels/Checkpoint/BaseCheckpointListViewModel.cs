/*
 * Base for paged checkpoint lists. It holds the bound collection and the loading and empty-view
 * flags that subclasses set while pages arrive, and it records which entity and list type the list
 * belongs to. Its constructor runs before any subclass constructor, so the location listener below
 * is already running when a subclass starts loading.
 */
using Xamarin.Forms.Extended;
using GalbeRio.Common.Interfaces;
using GalbeRio.Common.Models;
using GalbeRio.Common.DependencyService;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Common;
using Microsoft.AppCenter.Crashes;

namespace GalbeRio.ViewModels.Checkpoint
{
    public abstract class BaseCheckpointListViewModel : BaseViewModel
    {
        /// <summary>
        /// Subclasses replace the collection on each reload, and the setter raises the change so
        /// bindings pick up the new instance.
        /// </summary>
        private InfiniteScrollCollection<BaseCheckpoint> _checkpoints = new InfiniteScrollCollection<BaseCheckpoint>();

        public InfiniteScrollCollection<BaseCheckpoint> Checkpoints
        {
            get => _checkpoints;
            set
            {
                _checkpoints = value;
                OnPropertyChanged(nameof(Checkpoints));
            }
        }

        private bool _isLoadingMore = false;

        public bool IsLoadingMore
        {
            get => _isLoadingMore;
            set
            {
                _isLoadingMore = value;
                OnPropertyChanged(nameof(IsLoadingMore));
            }
        }

        /// <summary>
        /// Set true by subclasses only when nothing has loaded yet and the first page comes back
        /// empty.
        /// </summary>
        private bool _isEmptyViewVisible = false;

        public bool IsEmptyViewVisible
        {
            get => _isEmptyViewVisible;
            set
            {
                _isEmptyViewVisible = value;
                OnPropertyChanged(nameof(IsEmptyViewVisible));
            }
        }

        /// <summary>
        /// Id of the entity whose checkpoints are listed, for example the patrol site id when the
        /// list type is PatrolSite.
        /// </summary>
        public int ReferenceId { get; set; }

        public CheckpointListType CheckpointListType { get; set; }

        protected readonly IDialogService _dialogService;

        protected BaseCheckpointListViewModel(int referenceId, CheckpointListType checkpointListType, IDialogService dialogService)
        {
            ReferenceId = referenceId;

            _dialogService = dialogService;

            this.CheckpointListType = checkpointListType;

            // Adding and updating a checkpoint place it at the cached GPS reading, which only a
            // running location listener keeps; it is started here if nothing has started it.
            if (!Plugin.Geolocator.CrossGeolocator.Current.IsListening)
            {
                Xamarin.Forms.DependencyService.Get<GalbeRio.IBackgroundTasks>().StartLocationListening();
            }
        }

        /// <summary>
        /// Implementations reset the list and start loading its first page.
        /// </summary>
        public abstract void GetCheckpoints();
    }
}
