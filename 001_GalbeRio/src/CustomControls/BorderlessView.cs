/*
 * An empty View subclass that adds no members beyond View itself.
 */
using Xamarin.Forms;

namespace GalbeRio.CustomControls
{
    public class BorderlessView : View
    {
        public BorderlessView()
        {
        }
    }
}
