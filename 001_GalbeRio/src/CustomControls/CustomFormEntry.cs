/*
 * Subclasses the Xamarin.Forms Entry with no members beyond an empty constructor.
 */
using Xamarin.Forms;

namespace GalbeRio.CustomControls
{
    public class CustomFormEntry : Entry
    {
        public CustomFormEntry()
        {
        }
    }
}
