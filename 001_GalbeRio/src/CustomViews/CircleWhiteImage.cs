/*
 * Declares an Image subtype that adds no members; its empty constructor only runs the base Image
 * setup.
 */
using Xamarin.Forms;

namespace GalbeRio.CustomViews
{
	public class CircleWhiteImage : Image
	{
		public CircleWhiteImage()
		{
		}
	}
}
