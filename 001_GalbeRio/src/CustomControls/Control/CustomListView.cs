using Xamarin.Forms;

namespace GalbeRio.CustomControls.Control
{
    /// <summary>
    /// The list view the app's pages use, so the platform can draw it with its own renderer.
    /// </summary>
    public class CustomListView : ListView
    {
    }
}
