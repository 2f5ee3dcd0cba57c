// Stand-in for Xamarin.Forms.Extended (not served here): a list that appends the next page the app's OnLoadMore returns.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Xamarin.Forms.Extended
{
    public class InfiniteScrollCollection<T> : ObservableCollection<T>
    {
        public InfiniteScrollCollection()
        {
        }

        public InfiniteScrollCollection(IEnumerable<T> items) : base(items)
        {
        }

        /// <summary>Fetches the next page; its items are appended in order (null adds nothing).</summary>
        public Func<Task<IEnumerable<T>>> OnLoadMore { get; set; }

        /// <summary>Whether a scroll to the end may load another page; unset means yes.</summary>
        public Func<bool> OnCanLoadMore { get; set; }

        /// <summary>Runs after each page has been appended.</summary>
        public Action OnAfterLoadMore { get; set; }

        /// <summary>
        /// Loads one page whatever OnCanLoadMore says, as the app does for its first page. An
        /// exception from OnLoadMore reaches the caller and nothing is added.
        /// </summary>
        public async Task LoadMoreAsync()
        {
            if (OnLoadMore == null)
            {
                return;
            }

            var items = await OnLoadMore();
            if (items != null)
            {
                foreach (var item in items)
                {
                    Add(item);
                }
            }

            OnAfterLoadMore?.Invoke();
        }

        /// <summary>
        /// What the list view does when the user scrolls to its last row: loads the next page
        /// only if OnCanLoadMore allows it. Returns whether a page was requested.
        /// </summary>
        public async Task<bool> ScrolledToEndAsync()
        {
            if (OnCanLoadMore != null && !OnCanLoadMore())
            {
                return false;
            }

            await LoadMoreAsync();
            return true;
        }
    }
}
