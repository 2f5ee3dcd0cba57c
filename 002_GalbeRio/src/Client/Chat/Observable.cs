/*
 * Lets objects announce property changes, and the calling member's name is supplied automatically
 * when none is given.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GalbeRio.Client.Chat
{
	public class Observable : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
		{
			// The local copy stops a concurrent unsubscribe from nulling the delegate between the
			// check and the call.
			var eventSubscribers = PropertyChanged;

			if (eventSubscribers != null)
			{
				eventSubscribers(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
