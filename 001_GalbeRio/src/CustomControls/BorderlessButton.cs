/*
 * Subclasses the Xamarin.Forms Button with no members beyond an empty constructor.
 */
using Xamarin.Forms;

namespace GalbeRio.CustomControls
{
    public class BorderlessButton : Button
    {
        public BorderlessButton()
        {
        }
    }
}
