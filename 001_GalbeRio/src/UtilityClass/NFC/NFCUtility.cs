/*
 * Wraps the CrossNFC plugin behind one shared instance for reading and writing NFC tags. StartScan
 * or StartPublish starts the plugin and attaches private handlers. Those handlers copy plugin tag
 * data into the app's TagInfo and NFCNdefRecord types and raise it again through the public
 * EventHandler fields, always with a null sender. Writing must happen in order: StartPublish, then
 * a tag discovery that stores the tag in _publishTagInfo, then PublishRecord or ClearNFCTag.
 * StopListening stops the plugin and detaches the handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Plugin.NFC;
using Xamarin.Forms;

namespace GalbeRio.UtilityClass.NFC
{
    public class NFCUtility
    {

        /// <summary>
        /// Created on the first GetInstance call and never cleared here, so every caller shares the
        /// same event fields.
        /// </summary>
        static NFCUtility INSTANCE;

        public EventHandler<TagInfo> OnMessageReceived;
        public EventHandler OnIOSReadingSessionCancelled;
        public EventHandler<bool> OnNFCStatusChanged;
        public EventHandler<TagInfo> OnPublishTagDiscovered;
        public EventHandler<bool> OnTagMessagePublished;
        /// <summary>
        /// Holds the last tag seen while publishing. PublishRecord and ClearNFCTag both write to
        /// it, and each write replaces its Records.
        /// </summary>
        public ITagInfo _publishTagInfo;
        bool _isReadOny;
        public static NFCUtility GetInstance()
        {
            if (INSTANCE == null)
            {
                INSTANCE = new NFCUtility();
            }
            return INSTANCE;
        }

        public void StartScan()
        {
            CrossNFC.Current.StartListening();
            CrossNFC.Current.OnMessageReceived += OnNewMessage;
            CrossNFC.Current.OnNfcStatusChanged += OnNfcStatusChanged;
            CrossNFC.Current.OnTagListeningStatusChanged += OnTagListeningStatusChanged;
            if (Device.RuntimePlatform == "iOS")
            {
                CrossNFC.Current.OniOSReadingSessionCancelled += OniOSReadingSessionCancelled;
            }
        }

        public void StartPublish()
        {
            if (Device.RuntimePlatform == "Android") //always start listening for Android even publishing (because sometimes we need to start clear tag records)
            {
                CrossNFC.Current.StartListening();
            }
            CrossNFC.Current.StartPublishing(false);
            CrossNFC.Current.OnTagDiscovered += OnTagDiscovered;
            CrossNFC.Current.OnMessagePublished += OnMessagePublished;
            CrossNFC.Current.OnTagListeningStatusChanged += OnTagListeningStatusChanged;
            if (Device.RuntimePlatform == "iOS")
            {
                CrossNFC.Current.OniOSReadingSessionCancelled += OniOSReadingSessionCancelled;
            }
        }

        void OnTagListeningStatusChanged(bool isListening)
        {
        }

        void OnNfcStatusChanged(bool isEnabled)
        {
            OnNFCStatusChanged?.Invoke(null,isEnabled);
        }

        /// <summary>
        /// Publishing stops after one write, so StartPublish or StartClearRecord must run again
        /// before another write. Subscribers receive whether the written tag reports itself as
        /// empty.
        /// </summary>
        void OnMessagePublished(ITagInfo tagInfo)
        {
            CrossNFC.Current.StopPublishing();
            OnTagMessagePublished?.Invoke(null, tagInfo.IsEmpty);
        }

        /// <summary>
        /// Same copy as OnNewMessage, plus IsFormat, which only this publishing path sets. The raw
        /// plugin tag is kept so a later write can target it.
        /// </summary>
        void OnTagDiscovered(ITagInfo tagInfo, bool format)
        {
            _publishTagInfo = tagInfo;
            var tag = new TagInfo();
            tag.Identifier = tagInfo.Identifier;
            tag.SerialNumber = tagInfo.SerialNumber;
            tag.IsWritable = tagInfo.IsWritable;
            tag.IsEmpty = tagInfo.IsEmpty;
            tag.IsSupported = tagInfo.IsSupported;
            tag.Capacity = tagInfo.Capacity;
            tag.Records = GetTagRecord(tagInfo.Records);
            tag.IsFormat = format;
            OnPublishTagDiscovered?.Invoke(null, tag);
        }

        void OnNewMessage(ITagInfo tagInfo)
        {
            var tag = new TagInfo();
            tag.Identifier = tagInfo.Identifier;
            tag.SerialNumber = tagInfo.SerialNumber;
            tag.IsWritable = tagInfo.IsWritable;
            tag.IsEmpty = tagInfo.IsEmpty;
            tag.IsSupported = tagInfo.IsSupported;
            tag.Capacity = tagInfo.Capacity;
            tag.Records = GetTagRecord(tagInfo.Records);
            OnMessageReceived?.Invoke(null, tag);
        }

        /// <summary>
        /// Null or empty input gives an empty list, never null. Null MIME type, external domain and
        /// external type become empty strings. Payload, URI, language and message are copied as
        /// they are. TypeFormat is cast by numeric value.
        /// </summary>
        List<NFCNdefRecord> GetTagRecord(Plugin.NFC.NFCNdefRecord[] records)
        {
            var convertedRecords = new List<NFCNdefRecord>();
            if (records == null || !records.Any())
            {
                return convertedRecords;
            }

            var convertedRecord = records.Select(r => new NFCNdefRecord
            {
                TypeFormat = (NFCNdefTypeFormat)r.TypeFormat,
                MimeType = r.MimeType ?? string.Empty,
                ExternalDomain = r.ExternalDomain ?? string.Empty,
                ExternalType = r.ExternalType ?? string.Empty,

                Payload = r.Payload,

                Uri = r.Uri,

                LanguageCode = r.LanguageCode,

                Message = r.Message,

            }).ToList();

            return convertedRecord;
        }

        /// <summary>
        /// Requires _publishTagInfo, which only OnTagDiscovered sets. The stored tag's records are
        /// replaced by the single converted record before the plugin is asked to clear it.
        /// </summary>
        public void ClearNFCTag(NFCNdefRecord record)
        {
            var convertedRecords = ConvertLocalRecordToLibraryRecords(record);
            _publishTagInfo.Records = convertedRecords;
            CrossNFC.Current.ClearMessage(_publishTagInfo);
        }

        public void PublishRecord(NFCNdefRecord record)
        {
            var convertedRecords = ConvertLocalRecordToLibraryRecords(record);
            _publishTagInfo.Records = convertedRecords;
            CrossNFC.Current.PublishMessage(_publishTagInfo, _isReadOny);
        }

        /// <summary>
        /// Maps one app record to a one-element plugin array. Message is not copied across.
        /// </summary>
        global::Plugin.NFC.NFCNdefRecord[] ConvertLocalRecordToLibraryRecords(NFCNdefRecord record)
        {
            var localRecord = new global::Plugin.NFC.NFCNdefRecord();
            localRecord.TypeFormat = (global::Plugin.NFC.NFCNdefTypeFormat)record.TypeFormat;
            localRecord.MimeType = record.MimeType;
            localRecord.ExternalDomain = record.ExternalDomain;
            localRecord.ExternalType = record.ExternalType;
            localRecord.Payload = record.Payload;
            localRecord.Uri = record.Uri;
            localRecord.LanguageCode = record.LanguageCode;
            return new global::Plugin.NFC.NFCNdefRecord[] { localRecord };
        }

        /// <summary>
        /// Runs later on the main thread, so this method returns before the work is done. The
        /// plugin is stopped first, and then the handlers attached by StartScan and StartPublish
        /// are removed.
        /// </summary>
        public void StopListening()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                CrossNFC.Current.StopListening();
                UnsubcribeCallbacks();
            });

        }

        /// <summary>
        /// Starts publishing without attaching any handlers, so it relies on the handlers
        /// StartPublish attached earlier.
        /// </summary>
        public void StartClearRecord()
        {
            CrossNFC.Current.StartPublishing(false);
        }

        void UnsubcribeCallbacks()
        {
            CrossNFC.Current.OnMessageReceived -= OnNewMessage;
            CrossNFC.Current.OnNfcStatusChanged -= OnNfcStatusChanged;
            CrossNFC.Current.OnTagDiscovered -= OnTagDiscovered;
            CrossNFC.Current.OnMessagePublished -= OnMessagePublished;
            CrossNFC.Current.OnTagListeningStatusChanged -= OnTagListeningStatusChanged;
            if (Device.RuntimePlatform == "iOS")
            {
                CrossNFC.Current.OniOSReadingSessionCancelled -= OniOSReadingSessionCancelled;
            }
        }

        /// <summary>
        /// Forwards the plugin's cancel as a bare notification, with null sender and null args.
        /// </summary>
        void OniOSReadingSessionCancelled(object sender, EventArgs e)
        {
            OnIOSReadingSessionCancelled?.Invoke(null, null);
        }

        public bool IsAvailable()
        {
            return CrossNFC.Current.IsAvailable;
        }
        public bool IsEnabled()
        {
            return CrossNFC.Current.IsEnabled;
        }
        public bool IsWritingTagSupported()
        {
            return CrossNFC.Current.IsWritingTagSupported;
        }

        /// <summary>
        /// Both of these helpers hand the work straight to the plugin's NFCUtils.
        /// </summary>
        public string ByteArrayToHexString(byte[] identifier, string separator = null)
        {
            return NFCUtils.ByteArrayToHexString(identifier, separator);
        }

        public byte[] EncodeToByteArray(string message)
        {
            return NFCUtils.EncodeToByteArray(message);
        }
    }
}
