/*
 * Holds the client's configuration as a bag of get/set properties. Each is backed by a field that
 * starts as an empty string, or zero for the integer application ID, so reading a value that was
 * never set gives an empty string rather than null. No setter checks or changes its value, so
 * whatever is assigned, including null, is read back as is. Most backing fields are internal, so
 * code in the same assembly can bypass the properties. SignalREndpoint alone is static.
 */
namespace GalbeRio.Client
{
    public class AppSettings
    {
        /// <summary>
        /// Identity, base and blob endpoints are plain strings; nothing here checks their format or
        /// adds separators.
        /// </summary>
        internal string _identityEndpoint = "";
        public string IdentityEndpoint
        {
            get { return _identityEndpoint; }
            set { _identityEndpoint = value; }
        }

        internal string _baseEndpoint = "";
        public string BaseEndpoint
        {
            get { return _baseEndpoint; }
            set { _baseEndpoint = value; }
        }

        internal string _baseBlobEndpoint = "";

        public string BaseBlobEndpoint
        {
            get { return _baseBlobEndpoint; }
            set { _baseBlobEndpoint = value; }
        }

        internal string _googleProjectAPINumber = "";
        public string GoogleAPIProjectNumber
        {
            get { return _googleProjectAPINumber; }
            set { _googleProjectAPINumber = value; }
        }

        internal string _googleMapAPIKey = "";

        public string GoogleMapAPIKey
        {
            get { return _googleMapAPIKey; }
            set { _googleMapAPIKey = value; }
        }

        /// <summary>
        /// An int, so unlike the string settings it reads 0 until set.
        /// </summary>
        internal int _qbApplicationId;
        public int QBApplicationID
        {
            get { return _qbApplicationId; }
            set { _qbApplicationId = value; }
        }

        internal string _qbAuthorizationKey = "";
        public string QBAuthorizationKey
        {
            get { return _qbAuthorizationKey; }
            set { _qbAuthorizationKey = value; }
        }

        internal string _qbAuthorizationSecret = "";
        public string QBAuthorizationSecret
        {
            get { return _qbAuthorizationSecret; }
            set { _qbAuthorizationSecret = value; }
        }

        internal string _qbAPIEndpoint = "";
        public string QBAPIEndpoint
        {
            get { return _qbAPIEndpoint; }
            set { _qbAPIEndpoint = value; }
        }

        internal string _qbChatEndpoint = "";
        public string QBChatEndpoint
        {
            get { return _qbChatEndpoint; }
            set { _qbChatEndpoint = value; }
        }

        /// <summary>
        /// Static: a value set through the type is shared by every AppSettings instance and
        /// survives replacing the settings object.
        /// </summary>
        internal static string _signalREndpoint = "";
        public static string SignalREndpoint
        {
            get { return _signalREndpoint; }
            set { _signalREndpoint = value; }
        }

        internal string _notificationListenConnectionString = "";
        public string NotificationListenConnectionString
        {
            get { return _notificationListenConnectionString; }
            set { _notificationListenConnectionString = value; }
        }

        internal string _notificationHubName = "";
        public string NotificationHubName
        {
            get { return _notificationHubName; }
            set { _notificationHubName = value; }
        }

        /// <summary>
        /// Here the field has the plain name and the property the underscored one, the reverse of
        /// the other settings; code outside the assembly must use _signalRHub.
        /// </summary>
        internal string SignalRHub = "";
        public string _signalRHub
        {
            get { return SignalRHub; }
            set { SignalRHub = value; }
        }

        internal string _freshChatEndPoint = "";
        public string FreshChatEndPoint
        {
            get { return _freshChatEndPoint; }
            set { _freshChatEndPoint = value; }
        }

        internal string _freshChatToken = "";
        public string FreshChatToken
        {
            get { return _freshChatToken; }
            set { _freshChatToken = value; }
        }

        internal string _freshChatAPPID = "";
        public string FreshChatAppID
        {
            get { return _freshChatAPPID; }
            set { _freshChatAPPID = value; }
        }

        /// <summary>
        /// FileViewerKeyUtility.Create appends this after the person id and reads it on every call,
        /// so a change affects only keys built afterwards.
        /// </summary>
        internal string _filePreviewKey = "";
        public string FilePreviewKey
        {
            get { return _filePreviewKey; }
            set { _filePreviewKey = value; }
        }

        /// <summary>
        /// These last four fields are private, so unlike those above they are reachable only
        /// through their properties.
        /// </summary>
        private string _apiVersion2BaseEndpoint = string.Empty;
        public string APIVersion2BaseEndpoint
        {
            get { return _apiVersion2BaseEndpoint; }
            set { _apiVersion2BaseEndpoint = value; }
        }

        private string _apiServerUserName = string.Empty;
        public string APIServerUserName
        {
            get { return _apiServerUserName; }
            set { _apiServerUserName = value; }
        }

        private string _apiServerPassword = string.Empty;
        public string APIServerPassword
        {
            get { return _apiServerPassword; }
            set { _apiServerPassword = value; }
        }

        private string _apiServerSubscriptionKey = string.Empty;
        public string APIServerSubscriptionKey
        {
            get { return _apiServerSubscriptionKey; }
            set { _apiServerSubscriptionKey = value; }
        }
    }
}
