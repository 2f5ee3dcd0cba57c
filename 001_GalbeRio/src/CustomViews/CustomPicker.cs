/*
 * Declares a Picker subtype that adds no members; its empty constructor only runs the base Picker
 * setup.
 */
using Xamarin.Forms;

namespace GalbeRio.CustomViews
{
	public class CustomPicker : Picker
	{
		public CustomPicker()
		{			
		}
	}
}
