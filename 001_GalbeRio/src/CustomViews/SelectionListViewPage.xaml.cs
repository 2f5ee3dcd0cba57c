/*
 * Page code-behind that shows a list for selection and passes the starting items and title to
 * SelectionListViewPageViewModel. That view model becomes the page's BindingContext and handles
 * the searching.
 */
using System.Collections.Generic;
using Xamarin.Forms.Xaml;
using GalbeRio.Common.Models;
using GalbeRio.CustomViews.SelectionListView;

namespace GalbeRio.CustomViews
{
    public partial class SelectionListViewPage : BaseContentPage
	{
		/// <summary>
		/// Plain int property that this page does not read itself.
		/// </summary>
		public int Tag { get; set; }
		SelectionListViewPageViewModel viewModel;

        public SelectionListViewPage(List<BaseSelectionModel> predefinedInitialObjects, string title = "Select")
		{
		    // InitializeComponent must run first, because it creates the XAML elements such as the
		    // ListView that MyListView returns.
		    InitializeComponent ();
		    Title = title;
		    BindingContext = viewModel = new SelectionListViewPageViewModel(predefinedInitialObjects, title);
		}

		void Handle_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
		{
			// Runs the search on every keystroke and passes null as the command parameter.
			viewModel.SearchCommand.Execute(null);
		}

        public global::Xamarin.Forms.ListView MyListView
        {
            get
            {
                // Returns the ListView element that the XAML markup defines.
                return ListView;
            }
        }
    }
}
