/*
 * Subclasses the Xamarin.Forms TimePicker with no members beyond an empty constructor.
 */
using Xamarin.Forms;

namespace GalbeRio.CustomControls
{
    public class CustomTimePickerControl: TimePicker
    {
        public CustomTimePickerControl()
        {
        }
    }
}
