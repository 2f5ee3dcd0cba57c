/*
 * Opens a named location in the platform's maps app, or shows an alert when either coordinate is
 * missing.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;

namespace GalbeRio.UtilityClass
{
    public static class MapUtility
    {
        public static async Task OpenInMaps(string name, decimal? latitude, decimal? longitude, IDialogService dialogService)
        {
            if (!latitude.HasValue || !longitude.HasValue)
            {
                await dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_NO_LONGITUDE_LATITUDE_AVAILABLE, Constants.ALERTVIEW_OK);
                return;
            }

            // Spaces become '+' for the query string; a null name throws here and is not caught.
            string localtionName = name.Replace(" ", "+");

            // Platforms other than iOS and Android match no case, so nothing opens.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    // Invariant culture keeps '.' as the decimal mark; with a culture that writes
                    // ',' the values would run into the comma separator, as in -33,86,151,2.
                    await Launcher.OpenAsync(new Uri($@"http://maps.apple.com/?q={localtionName}&&ll={latitude.Value.ToString(CultureInfo.InvariantCulture)}" + "," + $"{longitude.Value.ToString(CultureInfo.InvariantCulture)}"));
                    break;
                case Device.Android:
                    // Android searches by coordinates only, so the name is not used.
                    await Launcher.OpenAsync(new Uri($@"https://www.google.com/maps/search/?api=1&query={latitude.Value.ToString(CultureInfo.InvariantCulture)}" + "," + $"{longitude.Value.ToString(CultureInfo.InvariantCulture)}"));
                    break;
            }
        }
    }
}
