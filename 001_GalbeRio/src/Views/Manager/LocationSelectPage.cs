/*
 * Shows a list of locations built in code and routes each tap by the page type fixed at
 * construction. Locations are fetched through CachedData with the given filter every time the page
 * appears. A Schedule or TimeSheet tap pushes that page at once. A Customer tap first asks
 * ICompanyService for the location's positions, then pushes a Sites list built here, whose own
 * taps open SiteCheckpointListPage.
 */
using System;
using System.Collections.Generic;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;
using GalbeRio.Views.Manager.ScheduleShifts;
using GalbeRio.Views.Manager.SiteCheckpoint.SiteCheckpointList;
using Xamarin.Forms;

namespace GalbeRio.Views.Manager
{
    /// <summary>
    /// Lists the user's locations (customers) under the filter; a tap opens the schedule or the
    /// timesheets of that location, or, for Customer, its sites and then a site's checkpoints.
    /// </summary>
    public class LocationSelectPage : ContentPage
    {
        readonly LocationPageType _locationPageType;
        readonly LocationsFilterType _locationsFilterType;
        readonly ListView _locationList;

        public LocationSelectPage(LocationPageType locationPageType, LocationsFilterType locationsFilterType)
        {
            _locationPageType = locationPageType;
            _locationsFilterType = locationsFilterType;
            Title = "Locations";
            _locationList = new ListView { AutomationId = "LocationList", ItemTemplate = new DataTemplate(typeof(TextCell)) };
            // Each row's text is bound to the location's Name, while the tap handler gets the
            // whole AssignedLocationModel back as the item.
            _locationList.ItemTemplate.SetBinding(TextCell.TextProperty, nameof(AssignedLocationModel.Name));
            _locationList.ItemTapped += LocationList_ItemTapped;
            Content = _locationList;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // This runs on each appearance, not just the first, so the list is fetched again after
            // a pushed page is popped.
            _locationList.ItemsSource = await CachedData.Instance.GetLocations(_locationsFilterType);
        }

        async void LocationList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var location = (AssignedLocationModel)e.Item;
            // A page type with no case below makes a tap do nothing.
            switch (_locationPageType)
            {
                case LocationPageType.Schedule:
                    await Navigation.PushAsync(new ManagerSchedulePage(location));
                    break;
                case LocationPageType.TimeSheet:
                    await Navigation.PushAsync(new TimesheetsPage(location.LocationId));
                    break;
                case LocationPageType.Customer:
                    // The positions call is awaited before anything is pushed, so the Sites page
                    // opens only once its list has arrived.
                    await Navigation.PushAsync(ProvideSiteList(await DependencyService.Get<ICompanyService>().GetPositionsByLocationId(location.LocationId)));
                    break;
            }
        }

        ContentPage ProvideSiteList(List<PositionModel> positions)
        {
            var siteList = new ListView { AutomationId = "SiteList", ItemsSource = positions, ItemTemplate = new DataTemplate(typeof(TextCell)) };
            siteList.ItemTemplate.SetBinding(TextCell.TextProperty, nameof(PositionModel.Name));
            siteList.ItemTapped += async (o, e) => await Navigation.PushAsync(new SiteCheckpointListPage((PositionModel)e.Item));
            return new ContentPage { Title = "Sites", Content = siteList };
        }
    }
}
