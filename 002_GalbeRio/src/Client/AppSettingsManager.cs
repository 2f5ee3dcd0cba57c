/*
 * Loads app configuration from an XML file embedded in the assembly and exposes it through one
 * lazily created shared instance. The constructor reads only the identity and map keys. SetServer
 * must then be called to fill in the endpoints, API credentials and chat keys for the chosen
 * region, and it re-reads the same resource on every call. SetServer also writes an
 * incident-report template id into UserDefaultsManager, so its result is shared beyond
 * AppSettings.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using GalbeRio.Helpers;

namespace GalbeRio.Client
{
    public class AppSettingsManager
    {
        /// <summary>
        /// The full manifest name is the type's namespace plus this name, e.g.
        /// GalbeRio.Client.config.xml.
        /// </summary>
        const string ResourceName = "config.xml";

        //Digital Occurence Log Template ids for Production and Dev
        const int DOL_TEMPLATE_ID_PROD_AU = 10710;
        const int DOL_TEMPLATE_ID_DEV_AU = 7419;

        const int DOL_TEMPLATE_ID_PROD_UK = 5706;
        const int DOL_TEMPLATE_ID_DEV_UK = 5706;

        public AppSettings AppSettings { get; }

        /// <summary>
        /// Guards the lazy creation in Instance so that concurrent first reads build only one
        /// manager.
        /// </summary>
        static readonly object Padlock = new object();
        static AppSettingsManager _instance;
        public static AppSettingsManager Instance
        {
            get
            {
                lock (Padlock)
                {
                    // The lock is taken on every read, not just the first; a manager is created
                    // only while _instance is still null.
                    return _instance ?? (_instance = new AppSettingsManager());
                }
            }
        }

        public AppSettingsManager()
        {
            var thisTypesInfo = GetType().GetTypeInfo();
            string resourceID = thisTypesInfo.Namespace + "." + ResourceName;

            // A missing resource makes GetManifestResourceStream return null, and the StreamReader
            // constructor then throws, so construction, and Instance with it, fails.
            using (Stream stream = thisTypesInfo.Assembly.GetManifestResourceStream(resourceID))
            {
                using (var reader = new StreamReader(stream))
                {
                    XElement appSettings = XDocument.Parse(reader.ReadToEnd()).Element("AppSettings");
                    // AppSettings is created before the root check, so it is never null after
                    // construction, even when the file has no AppSettings root; SetServer relies
                    // on this when it assigns fields.
                    AppSettings = new AppSettings();
                    if (appSettings == null)
                    {
                        return;
                    }
                    // A missing element gives null through ?.Value rather than an exception.
                    AppSettings.IdentityEndpoint = appSettings.Element("IdentityEndpoint")?.Value;
                    AppSettings.GoogleMapAPIKey = appSettings.Element("GoogleMapAPIKey")?.Value;
                    AppSettings.GoogleAPIProjectNumber = appSettings.Element("GoogleAPIProjectNumber")?.Value;
                }
            }
        }

        /// <summary>
        /// Picks the region's elements by their AU or UK prefix. ServerEnum.None leaves the
        /// endpoints and credentials as empty strings and the template id as 0, while an element
        /// that is absent for a region gives null.
        /// </summary>
        public void SetServer(ServerEnum serverEnum)
        {
            var thisTypesInfo = GetType().GetTypeInfo();
            string resourceID = thisTypesInfo.Namespace + "." + ResourceName;

            using (Stream stream = thisTypesInfo.Assembly.GetManifestResourceStream(resourceID))
            {
                using (var reader = new StreamReader(stream))
                {
                    XElement appSettings = XDocument.Parse(reader.ReadToEnd()).Element("AppSettings");
                    var baseEndpoint = string.Empty;
                    var baseBlobEndPoint = string.Empty;
                    var signalREndpoint = string.Empty;
                    var apiVersion2BaseEndpoint = string.Empty;
                    var apiServerUserName = string.Empty;
                    var apiServerPassword = string.Empty;
                    var apiSubscriptionKey = string.Empty;
                    int digitalOccurenceTemplateId = 0;

                    // Returning here leaves every earlier AppSettings value and the stored
                    // template id untouched.
                    if (appSettings == null)
                    {
                        return;
                    }

                    //base on the server enum, pull the right endpoints

                    switch (serverEnum)
                    {
                        case ServerEnum.Au:
                            baseEndpoint = appSettings.Element("AUBaseEndpoint")?.Value;
                            baseBlobEndPoint = appSettings.Element("AUBaseBlobEndPoint")?.Value;
                            apiVersion2BaseEndpoint = appSettings.Element("AUAPIVersion2BaseEndpoint")?.Value;
                            apiServerUserName = appSettings.Element("AUApiConsumerUserName")?.Value;
                            apiServerPassword = appSettings.Element("AUApiConsumerPassword")?.Value;
                            apiSubscriptionKey = appSettings.Element("AUAPIServerSubscriptionKey")?.Value;
                            // Chooses the production or development template id through
                            // IsProductionDatabaseConnected; the UK case does the same with its
                            // own pair.
                            digitalOccurenceTemplateId = IsProductionDatabaseConnected() ? DOL_TEMPLATE_ID_PROD_AU : DOL_TEMPLATE_ID_DEV_AU;
                            break;
                        case ServerEnum.Uk:
                            baseEndpoint = appSettings.Element("UKBaseEndpoint")?.Value;
                            baseBlobEndPoint = appSettings.Element("UKBaseBlobEndPoint")?.Value;
                            apiVersion2BaseEndpoint = appSettings.Element("UKAPIVersion2BaseEndpoint")?.Value;
                            apiServerUserName = appSettings.Element("UKApiConsumerUserName")?.Value;
                            apiServerPassword = appSettings.Element("UKApiConsumerPassword")?.Value;
                            apiSubscriptionKey = appSettings.Element("UKAPIServerSubscriptionKey")?.Value;
                            digitalOccurenceTemplateId = IsProductionDatabaseConnected() ? DOL_TEMPLATE_ID_PROD_UK : DOL_TEMPLATE_ID_DEV_UK;
                            break;
                        case ServerEnum.None:
                            break;
                    }

                    // Every region field is written even for None, which replaces values from an
                    // earlier call.
                    AppSettings.BaseEndpoint = baseEndpoint;
                    AppSettings.BaseBlobEndpoint = baseBlobEndPoint;
                    AppSettings.SignalREndpoint = signalREndpoint;
                    AppSettings.APIVersion2BaseEndpoint = apiVersion2BaseEndpoint;
                    AppSettings.APIServerUserName = apiServerUserName;
                    AppSettings.APIServerPassword = apiServerPassword;
                    AppSettings.APIServerSubscriptionKey = apiSubscriptionKey;
                    UserDefaultsManager.IncidentReport.DigitalOccurenceTemplateId = digitalOccurenceTemplateId;
                    //try and read for the fresh chat configurations
                    AppSettings.FreshChatEndPoint = appSettings.Element("FreshChatEndPoint")?.Value;
                    AppSettings.FreshChatToken = appSettings.Element("FreshChatToken")?.Value;
                    AppSettings.FreshChatAppID = appSettings.Element("FreshChatAppID")?.Value;
                    AppSettings.FilePreviewKey = appSettings.Element("FilePreviewKey")?.Value;
                }
            }
        }

        /// <summary>
        /// True when the lower-cased ResourceName equals ResourceName itself or the staging file
        /// name; only the constant is examined.
        /// </summary>
        bool IsProductionDatabaseConnected()
        {
            return ResourceName.ToLower().Equals(ResourceName) || ResourceName.ToLower().Equals("config_staging.xml");
        }

    }
}
