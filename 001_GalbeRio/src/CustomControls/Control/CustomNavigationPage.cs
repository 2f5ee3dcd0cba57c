using Xamarin.Forms;

namespace GalbeRio.CustomControls.Control
{
    /// <summary>
    /// The navigation page every stack in the app starts from, so the platform can draw its bar
    /// with its own renderer.
    /// </summary>
    public class CustomNavigationPage : NavigationPage
    {
        public CustomNavigationPage(Page root) : base(root)
        {
        }
    }
}
