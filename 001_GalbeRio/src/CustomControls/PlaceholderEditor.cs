using Xamarin.Forms;

namespace GalbeRio.CustomControls
{
    /// <summary>
    /// Editor subtype that shows its Placeholder while empty, so platform renderers can target it
    /// separately.
    /// </summary>
    public class PlaceholderEditor : Editor
    {
        public PlaceholderEditor()
        {
        }
    }
}
