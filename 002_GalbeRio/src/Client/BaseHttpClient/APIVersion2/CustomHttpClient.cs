/*
 * Sends JSON requests to the version 2 API through one shared HttpClient and turns error lists in
 * response bodies into ApiValidationException. Each request method follows the same order:
 * ValidateConnectivity throws when there is no internet, AdvanceAuthenticationUtility renews
 * authorization if needed, SetHeaders puts the current token and subscription key on the default
 * headers, and then the request is sent. Bodies are read as ResponseData or ResponseData<T>, and a
 * non-empty Errors list throws. Otherwise typed methods return Data and untyped ones return the
 * response. The stream methods skip body parsing and error checks.
 */
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using GalbeRio.Client.Helpers;
using Xamarin.Essentials;
using ModernHttpClient;
using GalbeRio.Common.Models.CommonRequest;

namespace GalbeRio.Client.BaseHttpClient.APIVersion2
{
    public class CustomHttpClient : HttpClient, ICustomHttpClient
    {
        /// <summary>
        /// Used as the authentication scheme, not as a header name; the header itself is
        /// Authorization.
        /// </summary>
        private const string AuthorizationHeaderName = "Bearer";
        private const string SubscriptionKeyName = "Ocp-ghv2-Apim-Subscription-Key";
        private const string MediaTypeWithQualityHeaderValue = "application/json";
        /// <summary>
        /// Applied as HttpClient.Timeout in the constructor, so 30 gives a 30-minute limit per
        /// request.
        /// </summary>
        private const int DefaultTimeOutInMinutes = 30;

        private static CustomHttpClient _instance;
        /// <summary>
        /// Guards the compare-and-replace of DefaultRequestHeaders in SetHeaders, so concurrent
        /// requests do not clear the headers while another call rebuilds them.
        /// </summary>
        private readonly object _headersLock = new object();
        public static CustomHttpClient Instance()
        {
            // Creates the shared instance on the first call and returns that same instance
            // afterwards.
            return _instance ?? (_instance = new CustomHttpClient());
        }

        /// <summary>
        /// NativeMessageHandler is set to refuse untrusted certificates and to bypass response
        /// caching.
        /// </summary>
        public CustomHttpClient() : base(new NativeMessageHandler
        {
            EnableUntrustedCertificates = false,
            DisableCaching = true
        })
        {
            // The constructor call binds to the header value type, and the argument binds to the
            // string constant of the same name.
            DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(MediaTypeWithQualityHeaderValue));
            Timeout = TimeSpan.FromMinutes(DefaultTimeOutInMinutes);
        }

        public async Task<T> CustomGetAsync<T>(string urlString, bool hasMiddleManRequest = true)
        {
            ValidateConnectivity();
            // Renewal runs before SetHeaders so the header is built from any token it has just
            // refreshed.
            await AdvanceAuthenticationUtility.CheckAndRenewAdvanceAuthorizationStatus();
            SetHeaders();
            var response = await GetAsync(urlString);
            // The body is parsed whatever the HTTP status code; only a non-empty Errors list is
            // treated as a failure.
            var responseData = JsonConvert.DeserializeObject<ResponseData<T>>(response.Content.ReadAsStringAsync().Result);
            if (responseData != null && responseData.Errors.Any())
            {
                throw new ApiValidationException(responseData.Errors, responseData.Message);
            }
            // A null parse result becomes null for a reference type T through Convert.ChangeType;
            // otherwise Data is returned, and it may itself be null.
            return responseData == null ? (T)Convert.ChangeType(null, typeof(T)) : responseData.Data;
        }
        
        public async Task<T> CustomGetWithBodyContentAsync<T>(string urlString, HttpContent httpContent,
            bool hasMiddleManRequest = true)
        {
            ValidateConnectivity();
            await AdvanceAuthenticationUtility.CheckAndRenewAdvanceAuthorizationStatus();
            SetHeaders();
            // GetAsync cannot carry a body, so a GET request message with the content attached is
            // built and sent through SendAsync.
            var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, urlString){Content = httpContent};
            var response = await SendAsync(httpRequestMessage);
            var responseData = JsonConvert.DeserializeObject<ResponseData<T>>(response.Content.ReadAsStringAsync().Result);
            if (responseData != null && responseData.Errors.Any())
            {
                throw new ApiValidationException(responseData.Errors, responseData.Message);
            }
            return responseData == null ? (T)Convert.ChangeType(null, typeof(T)) : responseData.Data;
        }

        public async Task<HttpResponseMessage> CustomGetAsync(string urlString, bool hasMiddleManRequest = true)
        {
            ValidateConnectivity();
            await AdvanceAuthenticationUtility.CheckAndRenewAdvanceAuthorizationStatus();
            SetHeaders();
            var response = await GetAsync(urlString);
            // Parsed as the untyped ResponseData only to look for errors; the caller receives the
            // response itself.
            var responseData = JsonConvert.DeserializeObject<ResponseData>(response.Content.ReadAsStringAsync().Result);
            if (responseData != null && responseData.Errors.Any())
            {
                throw new ApiValidationException(responseData.Errors, responseData.Message);
            }
            return response;
        }
        
        public async Task<T> CustomPostAsync<T>(string urlString, HttpContent httpContent, bool hasAuthorizationExpiryChecker = true)
        {
            ValidateConnectivity();
            // When this is false, renewal is skipped and SetHeaders uses whatever token
            // GetAccessToken currently returns.
            if (hasAuthorizationExpiryChecker)
            {
                await AdvanceAuthenticationUtility.CheckAndRenewAdvanceAuthorizationStatus();
            }
            SetHeaders();
            var response = await PostAsync(urlString, httpContent);
            var responseData = JsonConvert.DeserializeObject<ResponseData<T>>(response.Content.ReadAsStringAsync().Result);
            if (responseData != null && responseData.Errors.Any())
            {
                throw new ApiValidationException(responseData.Errors, responseData.Message);
            }
            return responseData == null ? (T)Convert.ChangeType(null, typeof(T)) : responseData.Data;
        }

        public async Task<HttpResponseMessage> CustomPostAsync(string urlString, HttpContent httpContent, bool hasMiddleManRequest = true)
        {
            ValidateConnectivity();
            await AdvanceAuthenticationUtility.CheckAndRenewAdvanceAuthorizationStatus();
            SetHeaders();
            var response = await PostAsync(urlString, httpContent);
            var responseData = JsonConvert.DeserializeObject<ResponseData>(response.Content.ReadAsStringAsync().Result);
            if (responseData != null && responseData.Errors.Any())
            {
                throw new ApiValidationException(responseData.Errors, responseData.Message);
            }
            return response;
        }
        
        public async Task<HttpResponseMessage> CustomPutAsync(string urlString, HttpContent httpContent)
        {
            ValidateConnectivity();
            await AdvanceAuthenticationUtility.CheckAndRenewAdvanceAuthorizationStatus();
            SetHeaders();
            var response = await PutAsync(urlString, httpContent);
            var responseData = JsonConvert.DeserializeObject<ResponseData>(response.Content.ReadAsStringAsync().Result);
            if (responseData != null && responseData.Errors.Any())
            {
                throw new ApiValidationException(responseData.Errors, responseData.Message);
            }
            return response;
        }
        
        public async Task<T> CustomPutAsync<T>(string urlString, HttpContent httpContent)
        {
            ValidateConnectivity();
            await AdvanceAuthenticationUtility.CheckAndRenewAdvanceAuthorizationStatus();
            SetHeaders();
            // The inner call repeats the connectivity check, renewal and header setup, and it
            // raises ApiValidationException with the response message when the body holds errors.
            var response = await CustomPutAsync(urlString, httpContent);
            var responseData = JsonConvert.DeserializeObject<ResponseData<T>>(response.Content.ReadAsStringAsync().Result);
            if (responseData != null && responseData.Errors.Any())
            {
                throw new ApiValidationException(responseData.Errors);
            }
            return responseData == null ? (T)Convert.ChangeType(null, typeof(T)) : responseData.Data;
        }

        public async Task<HttpResponseMessage> CustomDeleteAsync(string urlString)
        {
            ValidateConnectivity();
            await AdvanceAuthenticationUtility.CheckAndRenewAdvanceAuthorizationStatus();
            SetHeaders();
            var response = await DeleteAsync(urlString);
            var responseData = JsonConvert.DeserializeObject<ResponseData>(response.Content.ReadAsStringAsync().Result);
            if (responseData != null && responseData.Errors.Any())
            {
                throw new ApiValidationException(responseData.Errors, responseData.Message);
            }
            return response;
        }
        
        public async Task<HttpResponseMessage> CustomGetStreamAsync(string urlString, bool hasMiddleManRequest = true)
        {
            ValidateConnectivity();
            await AdvanceAuthenticationUtility.CheckAndRenewAdvanceAuthorizationStatus();
            SetHeaders();
            // Returned without parsing or error checks, so callers handle status codes and read
            // the body themselves.
            return await GetAsync(urlString);
        }

        public async Task<HttpResponseMessage> CustomPostStreamAsync(string urlString, HttpContent httpContent, bool hasMiddleManRequest = true)
        {
            ValidateConnectivity();
            await AdvanceAuthenticationUtility.CheckAndRenewAdvanceAuthorizationStatus();
            SetHeaders();
            var response = await PostAsync(urlString, httpContent);
            return response;        
        }

        #region private methods

        private void ValidateConnectivity()
        {
            // Only NetworkAccess.Internet passes; None, Local, ConstrainedInternet and Unknown all
            // throw NoInternetException with the status in its message.
            var networkAccess = Connectivity.NetworkAccess;
            if (networkAccess != NetworkAccess.Internet)
            {
                throw new NoInternetException($"Internet Connection Status : {networkAccess}");
            }
        }

        private void SetHeaders()
        {
            var accessToken = AdvanceAuthenticationUtility.GetAccessToken();
            lock (_headersLock)
            {
                // The headers are left alone while the stored Authorization already carries the
                // current token, so a rebuild happens only on first use or after the token
                // changes.
                if (DefaultRequestHeaders.Authorization != null && DefaultRequestHeaders.Authorization.Parameter == accessToken)
                {
                    return;
                }
                // Clearing first stops a second subscription key value from being added next to
                // the old one.
                DefaultRequestHeaders.Clear();
                DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(AuthorizationHeaderName, accessToken);
                // The stored setting is passed through KeyDecode before it is sent.
                DefaultRequestHeaders.Add(SubscriptionKeyName,
                    KeyEncodingUtility.KeyDecode(AppSettingsManager.Instance.AppSettings.APIServerSubscriptionKey));
            }
        }
        
        #endregion
    }
}
