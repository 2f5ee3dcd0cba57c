/*
 * Two loading themes; Light is 0, so it is the enum's default value.
 */
using Xamarin.Forms;
using GalbeRio.CustomControls;
using GalbeRio.CustomControls.Control;
using GalbeRio.CustomViews;

namespace GalbeRio.CustomViews
{
    public enum LoadingContentTheme
    {
        Light = 0,
        Dark
    }
}
