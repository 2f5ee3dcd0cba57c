using Xamarin.Forms;
using GalbeRio.CustomControls.Control;

namespace GalbeRio.Views.Common.Menu
{
    /// <summary>
    /// The main page after sign-in: the menu of RootPageMaster beside the page the chosen entry
    /// opens, which starts as RootPageDetail with the menu shown.
    /// </summary>
    public class RootPage : MasterDetailPage
    {
        private readonly RootPageMaster _masterPage;

        public RootPage()
        {
            // A menu still held by the main page of an earlier sign-in is dropped, so the menu is
            // built for the user now signed in.
            _masterPage = RootPageMaster.Instance;
            if (_masterPage.Parent != null)
            {
                _masterPage.ResetInstance();
                _masterPage = RootPageMaster.Instance;
            }

            Master = _masterPage;
            Detail = new CustomNavigationPage(new RootPageDetail());
            IsPresented = true;

            _masterPage.MenuItemsListView.ItemSelected += MenuItemsListView_ItemSelected;
            _masterPage.NavigatePageEventHandler += (sender, contentPage) => ShowPage(contentPage, null);
        }

        /// <summary>
        /// Grid and separator rows are not entries; a grid opens its pages from its own cells.
        /// </summary>
        async void MenuItemsListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (!(e.SelectedItem is RootPageMenuItem menuItem))
            {
                return;
            }

            _masterPage.MenuItemsListView.SelectedItem = null;
            _masterPage.ResetBadgeCount(menuItem);
            ShowPage(await _masterPage._rootPageViewModel.ProvidePage(menuItem), menuItem.Title);
        }

        /// <summary>
        /// Opens the page in the detail area and hides the menu. A null page is an entry that
        /// acted by itself, so the detail stays.
        /// </summary>
        void ShowPage(ContentPage contentPage, string title)
        {
            if (contentPage != null)
            {
                if (string.IsNullOrEmpty(contentPage.Title))
                {
                    contentPage.Title = title;
                }
                Detail = new CustomNavigationPage(contentPage);
            }
            IsPresented = false;
        }
    }
}
