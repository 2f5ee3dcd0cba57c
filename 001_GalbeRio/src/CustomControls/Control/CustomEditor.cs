using Xamarin.Forms;

namespace GalbeRio.CustomControls.Control
{
    /// <summary>
    /// Editor subtype, so the platform can draw it with its own renderer.
    /// </summary>
    public class CustomEditor : Editor
    {
    }
}
