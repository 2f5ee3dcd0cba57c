/*
 * Declares a Frame subtype that adds no members; its empty constructor only runs the base Frame
 * setup.
 */
using Xamarin.Forms;

namespace GalbeRio.CustomViews
{
	public class FloatingCardView : Frame
	{
		public FloatingCardView()
		{			
		}
	}
}
