/*
 * Names the two kinds of QR scan page: site and patrol site.
 */
using System.Reactive.Linq;
using Xamarin.Forms;
using GalbeRio.CustomViews;
using GalbeRio.Helpers;

namespace GalbeRio.CustomViews.QRScan
{
    public enum QrScanPageType {
        Site,
        PatrolSite
    }
}
