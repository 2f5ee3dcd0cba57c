/*
 * Subclasses the Xamarin.Forms DatePicker with no members beyond an empty constructor.
 */
using Xamarin.Forms;

namespace GalbeRio.CustomControls
{
    public class CustomDatePickerControl: DatePicker
    {
        public CustomDatePickerControl()
        {
        }
    }
}
