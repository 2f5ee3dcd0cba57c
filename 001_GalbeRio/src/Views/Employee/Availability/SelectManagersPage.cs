/*
 * Shows a modal checklist of managers that the user filters with a search bar and toggles by
 * tapping, then reports the checked ones back to the caller. The view model is built from the
 * preselected list and supplies Managers, FilteredManagers and the SearchKey bound to the search
 * bar. Each change to the search text asks it to refilter. Tapping a row flips that row's
 * IsSelected, which the converter shows as a checked or unchecked image. Done collects the
 * selected entries, hands them to the ISelectManagersPage callback, then pops the modal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using GalbeRio.Common.Models;
using GalbeRio.CustomControls;
using GalbeRio.CustomNavigationService;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Employee.Availability
{
    public class SelectManagersPage : CustomModalContentPage
    {
        SelectManagerViewModel sendManagerViewModel;
        ISelectManagersPage page;
        INavigationService _navigationService;

        public SelectManagersPage(ISelectManagersPage page, List<EmployeeDto> preselectedManagers)
        {
            Title = "Select Managers";
            BindingContext = sendManagerViewModel = new SelectManagerViewModel(preselectedManagers);
            this.page = page;
            _navigationService = DependencyService.Get<INavigationService>();

            if (Device.RuntimePlatform == "iOS")
            {
                // Cancel is added only on iOS; it closes the page without calling back, so the
                // caller keeps its previous selection.
                ToolbarItems.Add(new ToolbarItem("Cancel", null, async () =>
                {
                    await _navigationService.PopModalAsync();
                }, 0, 0));
            }

            ToolbarItems.Add(new ToolbarItem("Done", null, async () =>
            {
                // Reads Managers rather than FilteredManagers, so checked managers hidden by the
                // current search still count. Each one is copied into a new EmployeeDto that
                // carries only ID and Name.
                var selectedManagers = sendManagerViewModel.Managers.Where(m => m.IsSelected).Select(e => new EmployeeDto
                {
                    ID = e.ID,
                    Name = e.ManagerName
                }).ToList();

                // The callback runs before the pop, so the caller's state is updated while this
                // page is still on the modal stack.
                page.SelectManagersDoneButtonTapped(selectedManagers);
                await _navigationService.PopModalAsync();
            }, 0, 0));

            Content = new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    InitializeSearchBar(),
                    InitializeListView()
                }
            };
        }

        private ListView InitializeListView()
        {
            ListView listView = new ListView();
            listView.SetBinding(ListView.ItemsSourceProperty, "FilteredManagers");
            listView.ItemTemplate = InitializeManagerListDataTemplate();
            listView.ItemSelected += (sender, e) =>
            {
                // Clearing the selection stops the native row highlight from staying on; whether a
                // row is chosen is kept in IsSelected instead, which ItemTapped toggles.
                listView.SelectedItem = null;
            };
            listView.ItemTapped += (sender, e) =>
            {
                // The cast assumes every item in FilteredManagers is a
                // ManagerDataTemplateViewModel. Tapping the same row twice returns it to its first
                // state.
                ManagerDataTemplateViewModel item = e.Item as ManagerDataTemplateViewModel;
                item.IsSelected = !item.IsSelected;
            };

            return listView;
        }

        private SearchBar InitializeSearchBar()
        {
            SearchBar searchBar = new SearchBar()
            {
                Placeholder = "Search here...",
            };
            searchBar.TextChanged += (sender, e) =>
            {
                // The filter runs on every text change, including each keystroke and clearing the
                // bar.
                sendManagerViewModel.filterManager();
            };
            searchBar.SetBinding(SearchBar.TextProperty, "SearchKey");
            return searchBar;
        }

        private DataTemplate InitializeManagerListDataTemplate()
        {
            return new DataTemplate(() =>
            {
                Label nameLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                nameLabel.SetBinding(Label.TextProperty, "ManagerName");
                Image checkImage = new Image
                {
                    HorizontalOptions = LayoutOptions.End,
                };
                // IsSelected drives the image through ImageSourceConverter: true shows checked.png
                // and false shows unchecked.png.
                checkImage.SetBinding(Image.SourceProperty, new Binding("IsSelected", converter: new ImageSourceConverter()));
                StackLayout layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(20, 0, 20, 0),
                    Children =
                        {
                            nameLabel,
                            checkImage
                        }
                };
                return new ViewCell { View = layout };
            });
        }
    }

    public class ImageSourceConverter : IValueConverter
    {
        /// <summary>
        /// The value is cast straight to bool, so the bound property must be a bool; a null or a
        /// value of another type throws here.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((bool)value)
            {
                return ImageSource.FromFile("checked.png");
            }
            else
            {
                return ImageSource.FromFile("unchecked.png");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion goes one way only, so the image can never write back to IsSelected.
            throw new NotSupportedException();
        }
    }
}
