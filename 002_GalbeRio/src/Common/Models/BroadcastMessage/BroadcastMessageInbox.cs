/*
 * Holds one received broadcast message. Every assignment to Seen raises PropertyChanged, even when
 * the value is unchanged, so a bound view can redraw the read state. OutBoxId, ReceiverEmployeeId
 * and Confirmed are plain properties and notify nothing.
 */
using GalbeRio.Common.Models.BroadcastMessage;
using System.ComponentModel;

namespace GalbeRio.Common.Models.BroadcastMessage
{
	public class BroadcastMessageInbox : BaseBroadcastMessage, INotifyPropertyChanged
	{
        /// <summary>
        /// This name is passed on every Seen change, so it must match the property name or bindings
        /// will ignore the event.
        /// </summary>
        static string SeenProperty = "Seen";
        private bool _seen = false;

		public int OutBoxId { get; set; }
		public int ReceiverEmployeeId { get; set; }
        public bool Confirmed { get; set; }

		public bool Seen
		{
			get { return _seen; }
			set
			{
				_seen = value;
				OnPropertyChanged(SeenProperty);
			}
		}


		public BroadcastMessageInbox()
		{
        }

        public new event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

	}
}
