/*
 * Shows licence statuses as toggleable chips in a two-column grid and reports the chosen status
 * ids to subscribers. The view builds its own SecurityLicenseFilterViewModel and uses
 * UserDefaultsManager.Server to choose between the AU and UK status lists. It rebuilds the chips
 * whenever ActiveStatuses is assigned. Each tap on a chip goes to CheckSelectionStatus, which
 * keeps the id-1 "All" option exclusive with the others. Apply sends the selected ids through
 * ApplyStatusFilter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalbeRio.CustomViews;
using GalbeRio.Helpers;
using GalbeRio.UtilityClass;
using GalbeRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalbeRio.Views.Manager.SecurityLicense
{
    public partial class SecurityLicenseStatusFilterContentView : ContentView
    {
        /// <summary>
        /// The default is an empty list, so no chip starts selected until a caller assigns one.
        /// Only assigning a different list runs IsSelectedPropertyChanged and rebuilds the chips;
        /// changing the items of the current list does not.
        /// </summary>
        public static readonly BindableProperty ActiveStatusesProperty = BindableProperty.Create("ActiveStatuses", typeof(List<int>), typeof(SecurityLicenseStatusFilterContentView), new List<int>(), BindingMode.TwoWay, null, IsSelectedPropertyChanged);
        /// <summary>
        /// IsSelectedPropertyChanged reads the status lists from this field, so it must be set
        /// before ActiveStatuses is assigned.
        /// </summary>
        public SecurityLicenseFilterViewModel viewModel;
        public List<int> ActiveStatuses
        {
            get
            {
                return (List<int>)GetValue(ActiveStatusesProperty);
            }
            set
            {
                SetValue(ActiveStatusesProperty, value);
            }
        }

        /// <summary>
        /// Apply_Clicked raises this with a null sender and the selected ids.
        /// </summary>
        public EventHandler<List<int>> ApplyStatusFilter;
        public EventHandler CloseStatusFilter;

        /// <summary>
        /// Ignores oldValue and newValue and reads ActiveStatuses again, which already holds the
        /// new list when this callback runs.
        /// </summary>
        private static void IsSelectedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var _this = (SecurityLicenseStatusFilterContentView)bindable;
            if (UserDefaultsManager.Server == Client.ServerEnum.Au)
            {
                _this.ProvideStatus(_this.ActiveStatuses, _this.viewModel.FilterStatusesAU);
            }
            else
            {
                _this.ProvideStatus(_this.ActiveStatuses, _this.viewModel.FilterStatusesUK);
            }
        }

        public SecurityLicenseStatusFilterContentView()
        {
            InitializeComponent();
            BindingContext = viewModel = new SecurityLicenseFilterViewModel();
            if (UserDefaultsManager.Server == Client.ServerEnum.Au)
            {
                ProvideStatus(ActiveStatuses, viewModel.FilterStatusesAU);
            }
            else
            {
                ProvideStatus(ActiveStatuses, viewModel.FilterStatusesUK);
            }
        }

        /// <summary>
        /// Creates one chip per filter, in list order, and selects a chip when statusFilter
        /// contains its SelectionId. x is the row, y the column and i the number of chips placed so
        /// far. After each chip the column switches between 0 and 1, and the row moves on only when
        /// the column returns to 0. So chips 0, 1 and 2 land at (0,0), (0,1) and (1,0).
        /// </summary>
        public void ProvideStatus(List<int> statusFilter, List<FilterStatus> filters)
        {
            int x = 0;
            int y = 0;
            int i = 0;
            var colorResource = new ColorResourceDictionary();

            // Views are rebuilt on every call. Clearing first keeps CheckSelectionStatus and
            // GetAllSelectedStatus working only on the current set, and the grid showing only it.
            viewModel.SelectionViews.Clear();
            TabGrid.Children.Clear();
            foreach (var filter in filters)
            {
                var selectionView = new SelectionContentView();
                selectionView.IsSelected = statusFilter.Contains(filter.SelectionId);
                selectionView.UnSelectedBackgroundColor = Color.DarkGray;
                selectionView.SelectedBackgroundColor = (Color)colorResource[ColorResourceDictionary.NavigationBackgroundColorProperty];
                selectionView.Text = filter.SelectionName;
                selectionView.SelectionId = filter.SelectionId;
                // Only the "All" chip (id 1) hides its remove mark.
                selectionView.IsRemoveMarkVisible = filter.SelectionId != 1;
                selectionView.SelectedEventHandler += SelectionView_SelectedEventHandler;
                viewModel.SelectionViews.Add(selectionView);

                TabGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                TabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                Grid.SetColumn(selectionView, y);
                Grid.SetRow(selectionView, x);
                TabGrid.Children.Add(selectionView);
                i++;
                y = (i % 2 == 0) ? 0 : 1;
                x = (y == 1) ? x : x + 1;
            }
        }

        void SelectionView_SelectedEventHandler(object sender, SelectionResult e)
        {
            viewModel.CheckSelectionStatus(e);
        }

        public void Apply_Clicked(object sender, EventArgs e)
        {
            // Reads the selection from the current chips, so the result includes every tap since
            // the last rebuild rather than ActiveStatuses.
            var statuses = viewModel.GetAllSelectedStatus();
            ApplyStatusFilter?.Invoke(null, statuses);
        }

        public void Close_Clicked(object sender, EventArgs e)
        {
            CloseStatusFilter?.Invoke(null, null);
        }
    }

    public class SecurityLicenseFilterViewModel : BaseViewModel
    {
        /// <summary>
        /// Id 1 is "All" in both lists and the other ids do not overlap. A selection made under one
        /// server therefore matches only "All" under the other.
        /// </summary>
        public List<FilterStatus> FilterStatusesAU = new List<FilterStatus> {
            new FilterStatus(){SelectionName="All",SelectionId=1},
            new FilterStatus(){SelectionName="No Licence Record",SelectionId=2},
            new FilterStatus(){SelectionName="Invalid",SelectionId=3},
            new FilterStatus(){SelectionName="Current",SelectionId=4},
            new FilterStatus(){SelectionName="Critical",SelectionId=5},
            new FilterStatus(){SelectionName="Cancelled",SelectionId=6},
            new FilterStatus(){SelectionName="Surrendered",SelectionId=7},
            new FilterStatus(){SelectionName="Expired",SelectionId=8}
        };
        public List<FilterStatus> FilterStatusesUK = new List<FilterStatus> {
            new FilterStatus(){SelectionName="All",SelectionId=1},
            new FilterStatus(){SelectionName="Suspended",SelectionId=9},
            new FilterStatus(){SelectionName="Revoked",SelectionId=10},
            new FilterStatus(){SelectionName="Active",SelectionId=11}
        };

        public List<SelectionContentView> SelectionViews = new List<SelectionContentView>();
        
        public SecurityLicenseFilterViewModel()
        {

        }
        /// <summary>
        /// Selecting "All" unselects every other chip. Selecting another chip unselects "All",
        /// unless every non-All chip is now selected; then the selection collapses back to "All"
        /// alone. If nothing is left selected after an unselect, "All" is selected again. Example
        /// with the four UK chips: with Suspended and Revoked selected, selecting Active gives 3 ==
        /// 4 - 1, so only "All" stays selected.
        /// </summary>
        public void CheckSelectionStatus(SelectionResult e)
        {
            if (e.SelectionId == 1 && e.IsSelected)
            {
                DeselectAllStatus();
            }
            if (e.SelectionId != 1 && e.IsSelected)
            {
                var selectedSelection = SelectionViews.Where(sv => sv.SelectionId != 1 && sv.IsSelected).ToList();
                // if select all status
                if (selectedSelection != null && selectedSelection.Count == (SelectionViews.Count - 1))
                {
                    // Both status lists contain id 1, so this finds the chip.
                    SelectionViews.Where(sv => sv.SelectionId == 1).FirstOrDefault().IsSelected = true;
                    DeselectAllStatus();
                }
                // if select single status uncheck select all option
                else
                {
                    var selectAllOption = SelectionViews.Where(sv => sv.SelectionId == 1).FirstOrDefault();
                    if (selectAllOption == null) return;
                    selectAllOption.IsSelected = false;
                }
            }
            if (e.IsSelected == false)
            {
                // if all status unchecked select alloption
                if (SelectionViews.Any(sv => sv.IsSelected) == false)
                {
                    var selectAllOption = SelectionViews.Where(sv => sv.SelectionId == 1).FirstOrDefault();
                    if (selectAllOption == null) return;
                    selectAllOption.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Ids come back in chip order. When "All" was chosen through CheckSelectionStatus the
        /// result is just [1].
        /// </summary>
        public List<int> GetAllSelectedStatus()
        {
            return SelectionViews.Where(sv => sv.IsSelected).Select(sv => sv.SelectionId).ToList();
        }

        /// <summary>
        /// Selects the id-1 "All" chip and unselects every other chip.
        /// </summary>
        public void DeselectAllStatus()
        {
            foreach (var selectionView in SelectionViews)
            {
                selectionView.IsSelected = selectionView.SelectionId == 1;
            }
        }
    }

    public class FilterStatus
    {
        public string SelectionName { get; set; }

        public int SelectionId { get; set; }
    }
}
