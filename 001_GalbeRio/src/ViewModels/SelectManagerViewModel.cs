using System.Collections.Generic;
using System.Linq;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;

namespace GalbeRio.ViewModels
{
    /// <summary>
    /// Lists the company's managers for the manager picker, ticking those already chosen, and
    /// filters them by the search text.
    /// </summary>
    public class SelectManagerViewModel : BaseViewModel
    {
        string _searchKey = string.Empty;
        List<ManagerDataTemplateViewModel> _filteredManagers;

        /// <summary>
        /// Every manager, whether or not the current search shows it.
        /// </summary>
        public List<ManagerDataTemplateViewModel> Managers { get; private set; }

        public List<ManagerDataTemplateViewModel> FilteredManagers
        {
            get { return _filteredManagers; }
            set
            {
                _filteredManagers = value;
                OnPropertyChanged();
            }
        }

        public string SearchKey
        {
            get { return _searchKey; }
            set
            {
                _searchKey = value;
                OnPropertyChanged();
            }
        }

        public SelectManagerViewModel(List<EmployeeDto> preselectedManagers)
        {
            var selectedIds = (preselectedManagers ?? new List<EmployeeDto>()).Select(m => m.ID).ToList();
            Managers = CachedData.Instance.ManagerList.Select(m => new ManagerDataTemplateViewModel
            {
                ID = m.ID,
                ManagerName = m.Name,
                IsSelected = selectedIds.Contains(m.ID)
            }).ToList();
            FilteredManagers = Managers;
        }

        /// <summary>
        /// Shows the managers whose name contains the search text, ignoring case; an empty search
        /// shows them all.
        /// </summary>
        public void filterManager()
        {
            if (string.IsNullOrWhiteSpace(SearchKey))
            {
                FilteredManagers = Managers;
                return;
            }
            FilteredManagers = Managers.Where(m => m.ManagerName != null && m.ManagerName.ToLower().Contains(SearchKey.ToLower())).ToList();
        }
    }
}
