using Xamarin.Forms;

namespace GalbeRio.CustomControls.Control
{
    /// <summary>
    /// The view cell the app's lists use, so the platform can draw them with its own renderer.
    /// </summary>
    public class CustomViewCell : Xamarin.Forms.ViewCell
    {
    }
}
