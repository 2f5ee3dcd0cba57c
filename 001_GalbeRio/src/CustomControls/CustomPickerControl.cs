/*
 * Subclasses the Xamarin.Forms Picker with no members beyond an empty constructor.
 */
using Xamarin.Forms;

namespace GalbeRio.CustomControls
{
    public class CustomPickerControl: Picker
    {
        public CustomPickerControl()
        {
        }
    }
}
