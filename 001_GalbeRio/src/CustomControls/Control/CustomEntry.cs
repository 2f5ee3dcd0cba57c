using Xamarin.Forms;
using GalbeRio.CustomViews;
using GalbeRio.Resources;
using GalbeRio.ViewModel;

namespace GalbeRio.CustomControls.Control
{
    /// <summary>
    /// Default is zero, so an unset alignment value falls back to Default.
    /// </summary>
    public enum CustomEntryTextAlignment
    {
        Default = 0,
        Right,
        Left,
        Center
    }

    /// <summary>
    /// None is zero, so an unset size means no indicator size is applied.
    /// </summary>
    public enum ActivityIndicatorSize 
    {
        None = 0,
        Small,
        Medium
    }

    public enum ActivityIndicatorTheme
    {
        None = 0,
        Light,
        Dark
    }

    public enum NavigationPopType {
        Pop,
        PopModal
    }
}
