/*
 * Image subtype with plain BorderColor and BorderWidth properties that start as white and 0.
 */
using Xamarin.Forms;

namespace GalbeRio.CustomViews
{
	public class ImageCircle : Image
	{
		public ImageCircle()
		{
			BorderColor = Color.White;
			BorderWidth = 0;
		}

		/// <summary>
		/// Plain auto-property, not a BindableProperty, so XAML bindings and change notifications
		/// do not apply to it.
		/// </summary>
		public Color BorderColor { get; set; }

		public int BorderWidth { get; set; }
	}
}
