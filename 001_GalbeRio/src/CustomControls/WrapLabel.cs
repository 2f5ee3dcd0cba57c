/*
 * A Label subclass that adds no members beyond Label itself.
 */
using Xamarin.Forms;


namespace GalbeRio.CustomControls
{
    public class WrapLabel : Label
    {
        public WrapLabel()
        {
        }
    }
}
