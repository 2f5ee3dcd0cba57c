/*
 * Holds the full list in _allItems and publishes either that list or a filtered copy through
 * Items. Changing SearchText alone filters nothing until SearchCommand runs. Each setter raises
 * OnPropertyChanged, so bound views refresh. SearchCommand builds a new Command each time the
 * property is read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Common.Models;
using GalbeRio.ViewModels;

namespace GalbeRio.CustomViews.SelectionListView
{
    /// <summary>
    /// A fixed list to pick from, narrowed by the search text on each item's display text.
    /// </summary>
    public class SelectionListViewPageViewModel : BaseViewModel
    {
        readonly List<BaseSelectionModel> _allItems;

        string _searchText = string.Empty;
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                OnPropertyChanged(nameof(SearchText));
            }
        }

        string _title = string.Empty;
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        List<BaseSelectionModel> _items;
        public List<BaseSelectionModel> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        public SelectionListViewPageViewModel(List<BaseSelectionModel> predefinedInitialObjects, string title)
        {
            // A null list becomes an empty one, so the search never meets a null source.
            _allItems = predefinedInitialObjects ?? new List<BaseSelectionModel>();
            Items = _allItems;
            Title = title;
        }

        /// <summary>
        /// Shows the items whose display text contains the search text, ignoring case; an empty
        /// search shows them all.
        /// </summary>
        public ICommand SearchCommand => new Command(() =>
        {
            // Whitespace-only text counts as empty and restores the full list, the same instance
            // as _allItems.
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                Items = _allItems;
                return;
            }

            // The search text is trimmed and lowered once, and each display text is lowered per
            // item. For example, " Gua " matches "Main Guard Post". A null display text is treated
            // as empty, so it never matches a non-empty search.
            var searchText = SearchText.Trim().ToLower();
            Items = _allItems.Where(i => (i.SelectionListDisplayText ?? string.Empty).ToLower().Contains(searchText)).ToList();
        });
    }
}
