/*
 * Loads the sites the current user manages and the live shift data for them, sorted by start time.
 * LoadContextCommand runs once from the constructor: it fetches the sites into Positions and then
 * calls LoadLiveOperations. LoadLiveOperationsCommand repeats only the second step, for example
 * after SelectedPosition changes. LoadLiveOperations picks the site ids to send from
 * SelectedPosition and Positions, so Positions must be loaded before a refresh covers all sites.
 * Both commands set IsBusy around their work and turn failures into alerts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Services;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.LiveOperations;
using GalbeRio.Helpers;
using GalbeRio.UtilityClass;

namespace GalbeRio.ViewModels.LiveOperations
{
    /// <summary>
    /// Today's shifts at the manager's sites with their clock-in, clock-out and welfare check
    /// state. One site may be picked; with none picked every managed site is shown.
    /// </summary>
    public class LiveOperationsViewModel : BaseViewModel
    {
        readonly IPositionService _positionService;
        readonly ICompanyService _companyService;
        readonly IDialogService _dialogService;

        List<PositionModel> _positions = new List<PositionModel>();
        public List<PositionModel> Positions
        {
            get { return _positions; }
            set
            {
                _positions = value;
                OnPropertyChanged(nameof(Positions));
            }
        }

        PositionModel _selectedPosition;
        public PositionModel SelectedPosition
        {
            get { return _selectedPosition; }
            set
            {
                _selectedPosition = value;
                OnPropertyChanged(nameof(SelectedPosition));
                // SelectedPositionName is derived from the selection, so it is raised too; setting
                // the selection does not reload the data by itself.
                OnPropertyChanged(nameof(SelectedPositionName));
            }
        }

        public string SelectedPositionName => SelectedPosition?.Name ?? "All Sites";

        List<MobileGPSTrackingInfo> _liveOperations = new List<MobileGPSTrackingInfo>();
        public List<MobileGPSTrackingInfo> LiveOperations
        {
            get { return _liveOperations; }
            set
            {
                _liveOperations = value;
                OnPropertyChanged(nameof(LiveOperations));
            }
        }

        public LiveOperationsViewModel()
        {
            _positionService = DependencyService.Get<IPositionService>();
            _companyService = DependencyService.Get<ICompanyService>();
            _dialogService = DependencyService.Get<IDialogService>();

            // The command's async body is not awaited, so the constructor returns before the data
            // arrives and the page fills in as the properties change.
            LoadContextCommand.Execute(null);
        }

        /// <summary>
        /// Loads the managed sites, then the live data for them.
        /// </summary>
        public ICommand LoadContextCommand => new Command(async () =>
        {
            IsBusy = true;
            try
            {
                // The user's role string is converted to RoleType for the request; a null answer
                // becomes an empty list so the id lookup in LoadLiveOperations never reads null.
                Positions = await _positionService.RequestEmployeeManagedLocations(UserDefaultsManager.CurrentUserRole.ToEnum<RoleType>()) ?? new List<PositionModel>();
                await LoadLiveOperations();
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }
        });

        public ICommand LoadLiveOperationsCommand => new Command(async () =>
        {
            // A refresh while another load is running is dropped.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            try
            {
                await LoadLiveOperations();
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }
        });

        async Task LoadLiveOperations()
        {
            // With site 7 picked only [7] is sent; with none picked and sites 3 and 7 loaded, [3,
            // 7] is sent.
            var positionIds = SelectedPosition != null ? new List<int> { SelectedPosition.Id } : Positions.Select(p => p.Id).ToList();
            // No sites means no request: the list is cleared instead.
            if (!positionIds.Any())
            {
                LiveOperations = new List<MobileGPSTrackingInfo>();
                return;
            }

            var liveOperations = await _companyService.GetDataLiveOperations(positionIds) ?? new List<MobileGPSTrackingInfo>();
            // A null answer from the service becomes an empty list; the rest are ordered by
            // StartTime ascending.
            LiveOperations = liveOperations.OrderBy(l => l.StartTime).ToList();
        }
    }
}
