/*
 * Provides one shared HttpClient for calls whose base endpoint is outside the application's own
 * API. Its requests accept JSON, go through a native message handler with caching disabled, and
 * time out after 30 minutes. Instance() creates the client on first use and hands back the same
 * object afterwards. Each Custom call sets a Bearer token from app settings on the default
 * headers, refuses to send without internet access, sends the request, throws on an error status
 * and deserializes the JSON body into T.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Essentials;
using GalbeRio.Common.Models.CommonRequest;

namespace GalbeRio.Client.Models.CommonRequest
{
    public class ThirdPartyLibraryHttpClient : HttpClient
    {
        //This class is used only by Third Party Library like Quickblox to make their API call whose base endpoint is not the application's own API
        private static ThirdPartyLibraryHttpClient _instance;

        internal static ThirdPartyLibraryHttpClient Instance()
        {
            // The ??= builds the client only while the field is null, so every later call gets the
            // same object and shares its default headers.
            return _instance ??= new ThirdPartyLibraryHttpClient();
        }

        private ThirdPartyLibraryHttpClient() : base(new ModernHttpClient.NativeMessageHandler()
        {
            DisableCaching = true
        })
        {
            DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            Timeout = TimeSpan.FromMinutes(30);
        }

        public async Task<T> CustomGetAsync<T>(string urlString)
        {
            // The header is set on the shared default headers before each call, so whatever token
            // app settings hold at that moment is sent with this and every later request.
            DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", AppSettingsManager.Instance.AppSettings.FreshChatToken);

            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                // Any access level other than full internet, such as limited or local-only, throws
                // before a request is made, and the message carries the actual status.
                throw new NoInternetException(string.Format("Internet Connection Status : {0}", Connectivity.NetworkAccess));
            }

            var response = await GetAsync(urlString);
            // An error status throws instead of deserializing the error body into T.
            response.EnsureSuccessStatusCode();
            var resultString = response.Content.ReadAsStringAsync().Result;
            return JsonConvert.DeserializeObject<T>(resultString);
        }

        /// <summary>
        /// Follows the same order as CustomGetAsync: set the header, check connectivity, send,
        /// check the status, then deserialize.
        /// </summary>
        public async Task<T> CustomPostAsync<T>(string urlString, HttpContent httpContent)
        {
            DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", AppSettingsManager.Instance.AppSettings.FreshChatToken);
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                throw new NoInternetException(string.Format("Internet Connection Status : {0}", Connectivity.NetworkAccess));
            }
            var response = await PostAsync(urlString, httpContent);
            response.EnsureSuccessStatusCode();
            var resultString = response.Content.ReadAsStringAsync().Result;
            return JsonConvert.DeserializeObject<T>(resultString);
        }
    }
}
