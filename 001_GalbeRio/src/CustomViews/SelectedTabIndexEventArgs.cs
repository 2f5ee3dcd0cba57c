using System;
namespace GalbeRio.CustomViews
{
	/// <summary>
	/// Event arguments that carry a single tab index as an int.
	/// </summary>
	public class SelectedTabIndexEventArgs : EventArgs
	{
		public int SelectedTabIndex { get; set; }
	}
}
