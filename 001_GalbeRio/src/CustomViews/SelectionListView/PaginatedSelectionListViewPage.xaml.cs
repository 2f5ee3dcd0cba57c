using System;
using Xamarin.Forms;
using GalbeRio.Common;

namespace GalbeRio.CustomViews.SelectionListView
{
    /// <summary>
    /// A list to pick from that is loaded page by page from the server, by PaginatedSelectionType.
    /// Callers handle the tapped item through MyListView; when shown as a modal without a
    /// navigation bar, its Close button raises PopNavigation for the caller to close it.
    /// </summary>
    public partial class PaginatedSelectionListViewPage : BaseContentPage
    {
        readonly PaginatedSelectionListViewPageViewModel _viewModel;

        public event EventHandler PopNavigation;

        public PaginatedSelectionListViewPage(PaginatedSelectionType type, string title, int? key1 = null, int? key2 = null, bool isCloseButtonVisible = true)
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, Constants.BACK_BUTTON_TITLE);

            Title = title;
            CloseButton.IsVisible = isCloseButtonVisible;
            BindingContext = _viewModel = new PaginatedSelectionListViewPageViewModel(type, title, key1, key2);
            _viewModel.RefreshCommand.Execute(null);
        }

        void CloseButton_Clicked(object sender, EventArgs e)
        {
            PopNavigation?.Invoke(this, EventArgs.Empty);
        }

        public ListView MyListView
        {
            get
            {
                return ListView;
            }
        }
    }
}
