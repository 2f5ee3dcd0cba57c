// Stand-in for Plugin.NFC (not served here): an NFC reader on which a test presents tags; it raises the events the app listens to and writes what the app publishes onto the tag.
using System;
using System.Linq;
using System.Text;

namespace Plugin.NFC
{
    /// <summary>The NDEF type-name-format codes 0 to 7, in order.</summary>
    public enum NFCNdefTypeFormat
    {
        Empty,
        WellKnown,
        Mime,
        Uri,
        External,
        Unknown,
        Unchanged,
        Reserved
    }

    public class NFCNdefRecord
    {
        public NFCNdefTypeFormat TypeFormat { get; set; }
        public string MimeType { get; set; }
        public string ExternalDomain { get; set; }
        public string ExternalType { get; set; }
        public byte[] Payload { get; set; }
        public string Uri { get; set; }
        public string LanguageCode { get; set; }

        /// <summary>
        /// The payload as text: for a well-known record the language prefix of an NDEF text
        /// record is skipped, otherwise the whole payload is read as UTF-8.
        /// </summary>
        public string Message
        {
            get
            {
                if (Payload == null || Payload.Length == 0)
                {
                    return null;
                }

                var start = 0;
                if (TypeFormat == NFCNdefTypeFormat.WellKnown)
                {
                    start = Math.Min(Payload.Length, 1 + (Payload[0] & 0x3F));
                }

                return Encoding.UTF8.GetString(Payload, start, Payload.Length - start);
            }
        }
    }

    public interface ITagInfo
    {
        byte[] Identifier { get; }
        string SerialNumber { get; }
        bool IsWritable { get; }
        bool IsEmpty { get; }
        bool IsSupported { get; }
        int Capacity { get; }
        NFCNdefRecord[] Records { get; set; }
    }

    /// <summary>A tag a test can hold to the reader; it is empty while it has no records.</summary>
    public class NfcTag : ITagInfo
    {
        public byte[] Identifier { get; set; } = new byte[0];
        public string SerialNumber { get; set; }
        public bool IsWritable { get; set; } = true;
        public bool IsEmpty => Records == null || Records.Length == 0;
        public bool IsSupported { get; set; } = true;
        public int Capacity { get; set; } = 888;
        public NFCNdefRecord[] Records { get; set; } = new NFCNdefRecord[0];
    }

    public delegate void NdefMessageReceivedEventHandler(ITagInfo tagInfo);

    public delegate void NdefMessagePublishedEventHandler(ITagInfo tagInfo);

    public delegate void TagDiscoveredEventHandler(ITagInfo tagInfo, bool format);

    public delegate void NfcStatusChangedEventHandler(bool isEnabled);

    public delegate void TagListeningStatusChangedEventHandler(bool isListening);

    public interface INFC
    {
        bool IsAvailable { get; }
        bool IsEnabled { get; }
        bool IsWritingTagSupported { get; }

        event NdefMessageReceivedEventHandler OnMessageReceived;
        event NdefMessagePublishedEventHandler OnMessagePublished;
        event TagDiscoveredEventHandler OnTagDiscovered;
        event NfcStatusChangedEventHandler OnNfcStatusChanged;
        event TagListeningStatusChangedEventHandler OnTagListeningStatusChanged;
        event EventHandler OniOSReadingSessionCancelled;

        void StartListening();
        void StopListening();
        void StartPublishing(bool clearMessage = false);
        void StopPublishing();
        void PublishMessage(ITagInfo tagInfo, bool makeReadOnly = false);
        void ClearMessage(ITagInfo tagInfo);
    }

    public static class CrossNFC
    {
        public static INFC Current { get; } = new NfcReader();
    }

    /// <summary>
    /// The phone's NFC reader. While publishing, a presented tag is offered for writing
    /// (OnTagDiscovered); otherwise, while listening, it is read (OnMessageReceived).
    /// </summary>
    public class NfcReader : INFC
    {
        bool _isEnabled = true;
        bool _isListening;
        bool _isPublishing;
        bool _clearOnPublish;

        public bool IsAvailable { get; set; } = true;

        /// <summary>Turning NFC on or off in the phone's settings raises OnNfcStatusChanged.</summary>
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled == value)
                {
                    return;
                }

                _isEnabled = value;
                OnNfcStatusChanged?.Invoke(value);
            }
        }

        public bool IsWritingTagSupported { get; set; } = true;

        public event NdefMessageReceivedEventHandler OnMessageReceived;
        public event NdefMessagePublishedEventHandler OnMessagePublished;
        public event TagDiscoveredEventHandler OnTagDiscovered;
        public event NfcStatusChangedEventHandler OnNfcStatusChanged;
        public event TagListeningStatusChangedEventHandler OnTagListeningStatusChanged;

        /// <summary>Raised only on iOS, which this phone is not.</summary>
        public event EventHandler OniOSReadingSessionCancelled;

        public void StartListening()
        {
            _isListening = true;
            OnTagListeningStatusChanged?.Invoke(true);
        }

        public void StopListening()
        {
            _isListening = false;
            _isPublishing = false;
            OnTagListeningStatusChanged?.Invoke(false);
        }

        public void StartPublishing(bool clearMessage = false)
        {
            _isPublishing = true;
            _clearOnPublish = clearMessage;
        }

        public void StopPublishing()
        {
            _isPublishing = false;
        }

        /// <summary>
        /// Holds a tag to the reader. Returns false, raising nothing, when NFC is off or the app
        /// is neither listening nor publishing.
        /// </summary>
        public bool SimulateTag(ITagInfo tagInfo)
        {
            if (!IsAvailable || !IsEnabled)
            {
                return false;
            }

            if (_isPublishing)
            {
                OnTagDiscovered?.Invoke(tagInfo, _clearOnPublish);
                return true;
            }

            if (_isListening)
            {
                OnMessageReceived?.Invoke(tagInfo);
                return true;
            }

            return false;
        }

        /// <summary>Writes the tag's Records (set by the app) and reports the write.</summary>
        public void PublishMessage(ITagInfo tagInfo, bool makeReadOnly = false)
        {
            EnsureWritable(tagInfo);
            tagInfo.Records = (tagInfo.Records ?? new NFCNdefRecord[0]).ToArray();
            if (makeReadOnly && tagInfo is NfcTag tag)
            {
                tag.IsWritable = false;
            }

            OnMessagePublished?.Invoke(tagInfo);
        }

        /// <summary>Erases every record on the tag and reports the write.</summary>
        public void ClearMessage(ITagInfo tagInfo)
        {
            EnsureWritable(tagInfo);
            tagInfo.Records = new NFCNdefRecord[0];
            OnMessagePublished?.Invoke(tagInfo);
        }

        void EnsureWritable(ITagInfo tagInfo)
        {
            if (tagInfo == null)
            {
                throw new ArgumentNullException(nameof(tagInfo));
            }

            if (!IsWritingTagSupported || !tagInfo.IsWritable)
            {
                throw new InvalidOperationException("The tag cannot be written.");
            }
        }
    }

    public static class NFCUtils
    {
        /// <summary>Upper-case hex digits, two per byte, with the separator between bytes.</summary>
        public static string ByteArrayToHexString(byte[] bytes, string separator = null)
        {
            if (bytes == null)
            {
                return string.Empty;
            }

            return string.Join(separator ?? string.Empty, bytes.Select(b => b.ToString("X2")));
        }

        public static byte[] EncodeToByteArray(string text)
        {
            return Encoding.UTF8.GetBytes(text ?? string.Empty);
        }
    }
}
