/*
 * Resolves a locations service and keeps a reference to the conflict-schedule page.
 * setViewModelIsBusy then sets the busy flag and updates that page's layout to match.
 */
using System.Collections.Generic;
using Xamarin.Forms;

using GalbeRio.Helpers;
using GalbeRio.CustomControls;

using GalbeRio.Common.Models;

using GalbeRio.ViewModels;
using GalbeRio.Client;
using GalbeRio.Client.Interfaces;

namespace GalbeRio.Views.Common.MobileTimeClock
{
    public class MobileTimeClockConflictScheduleViewModel : OldBaseViewModel
    {
        private ILocationsService locationService;
        private MobileTimeClockConflictSchedulePage page;

        public List<AssignedLocationModel> locations { get; set; }

        public MobileTimeClockConflictScheduleViewModel(MobileTimeClockConflictSchedulePage page)
        {
            this.page = page;
            locationService = DependencyService.Get<ILocationsService>();
        }

        /// <summary>
        /// Runs on the main thread because both IsBusy and the page's layout are UI-bound. It
        /// passes the inverse of the busy flag to the page's IsPageLayoutShown, together with the
        /// page's main stack layout.
        /// </summary>
        public void setViewModelIsBusy(bool isBusy)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                IsBusy = isBusy;
                page.IsPageLayoutShown(!IsBusy, page.mainStackLayout);
            });
        }
    }
}
