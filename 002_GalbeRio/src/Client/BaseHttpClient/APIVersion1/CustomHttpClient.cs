using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using GalbeRio.Client.Helpers;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Helpers;
using ModernHttpClient;

namespace GalbeRio.Client.BaseHttpClient.APIVersion1
{
    /// <summary>
    /// The first API version client. It calls the helper service in place of token renewal, and
    /// failures are read from the HTTP status rather than an envelope.
    /// </summary>
    public class CustomHttpClient : HttpClient, ICustomHttpClient
    {
        private static CustomHttpClient _instance;
        public static CustomHttpClient Instance()
        {
            return _instance ?? (_instance = new CustomHttpClient());
        }

        public CustomHttpClient() : base(new NativeMessageHandler
        {
            EnableUntrustedCertificates = false,
            DisableCaching = true
        })
        {
            DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            Timeout = TimeSpan.FromMinutes(30);
            // The token read here is only a start value; every method sets it again because it can
            // change after login.
            DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", UserDefaultsManager.AccessToken);
        }

        #region HttpClient overriden implementation
        public async Task<HttpResponseMessage> CustomPostAsync(string urlString, HttpContent httpContent, bool hasMiddleManRequest = true)
        {
            DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", UserDefaultsManager.AccessToken);

            if (hasMiddleManRequest)
                await DependencyService.Get<IMiddleManService>().RequestMiddleManService();

            // CustomBasePostAsync checks connectivity, so the offline check here runs after the
            // helper call.
            var response = await CustomBasePostAsync(urlString, httpContent);
            APIValidationChecker(response);
            return response;
        }

        public async Task<HttpResponseMessage> CustomGetAsync(string urlString, bool hasMiddleManRequest = true)
        {
            DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", UserDefaultsManager.AccessToken);
            var networkAccess = Connectivity.NetworkAccess;
            if (networkAccess != NetworkAccess.Internet)
            {
                throw new NoInternetException($"Internet Connection Status : {networkAccess}");
            }
            if (hasMiddleManRequest)
                await DependencyService.Get<IMiddleManService>().RequestMiddleManService();
            var response = await GetAsync(urlString);

            // Logging runs before validation so unexpected failures are tracked before any
            // exception is thrown.
            ProcessResponse(response);
            APIValidationChecker(response);

            return response;
        }

        public async Task<HttpResponseMessage> CustomPutAsync(string urlString, HttpContent httpContent)
        {
            DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", UserDefaultsManager.AccessToken);
            var networkAccess = Connectivity.NetworkAccess;
            if (networkAccess != NetworkAccess.Internet)
            {
                throw new NoInternetException($"Internet Connection Status : {networkAccess}");
            }
            await DependencyService.Get<IMiddleManService>().RequestMiddleManService();
            var response = await PutAsync(urlString, httpContent);
            ProcessResponse(response);
            APIValidationChecker(response);
            return response;
        }

        /// <summary>
        /// Perform delete operation in a specific endpoint.
        /// </summary>
        /// <param name="urlString">Request URL</param>
        public async Task<HttpResponseMessage> CustomDeleteAsync(string urlString)
        {
            // Unlike the other methods there is no connectivity check, so offline failures come
            // from the handler instead of NoInternetException.
            DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", UserDefaultsManager.AccessToken);
            await DependencyService.Get<IMiddleManService>().RequestMiddleManService();
            var response = await DeleteAsync(urlString);

            ProcessResponse(response);
            APIValidationChecker(response);

            return response;
        }

        /// <summary>
        /// Perform get operation in a specific endpoint and deserialize the response using the specified
        /// model on generic type supplied.
        /// </summary>
        /// <typeparam name="T">Response model</typeparam>
        /// <param name="urlString">Request URL</param>
        /// <param name="hasMiddleManRequest">Should call middle man request. Default is true.</param>
        public async Task<T> CustomGetAsync<T>(string urlString, bool hasMiddleManRequest = true)
        {
            var networkAccess = Connectivity.NetworkAccess;
            if (networkAccess != NetworkAccess.Internet)
            {
                throw new NoInternetException($"Internet Connection Status : {networkAccess}");
            }
            DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", UserDefaultsManager.AccessToken);
            if(hasMiddleManRequest)
                await DependencyService.Get<IMiddleManService>().RequestMiddleManService();

            var response = await GetAsync(urlString);
            ProcessResponse(response);
            APIValidationChecker(response);
            // Non-success responses that are not validation errors return null, or throw for value
            // types, rather than raising an error.
            return response.IsSuccessStatusCode ? JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().Result) : (T)Convert.ChangeType(null, typeof(T));
        }

        /// <summary>
        /// Perform post operation in a specific endpoint and deserialize the response using the specified
        /// model on generic type supplied.
        /// </summary>
        /// <typeparam name="T">Response model</typeparam>
        /// <param name="urlString">Request URL</param>
        /// <param name="httpContent">Request body content</param>
        /// <param name="hasAuthorizationExpiryChecker">Not used in this version.</param>
        public async Task<T> CustomPostAsync<T>(string urlString, HttpContent httpContent, bool hasAuthorizationExpiryChecker = true)
        {
           
            DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", UserDefaultsManager.AccessToken);
            await DependencyService.Get<IMiddleManService>().RequestMiddleManService();
            var response = await CustomBasePostAsync(urlString, httpContent);

            APIValidationChecker(response);

            // Failures that are not validation errors surface as a plain Exception whose message
            // is the status code name.
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception(response.StatusCode.ToString());
            }

            return response.IsSuccessStatusCode ? JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().Result) : (T)Convert.ChangeType(null, typeof(T));
        }

        /// <summary>
        /// Perform put operation in a specific endpoint and deserialize the response using the specified
        /// model on generic type supplied.
        /// </summary>
        /// <param name="urlString">Request URL</param>
        /// <param name="httpContent">Request body content</param>
        public async Task<T> CustomPutAsync<T>(string urlString, HttpContent httpContent)
        {
            var response = await CustomPutAsync(urlString, httpContent);
            // Failures that are not validation errors surface as a plain Exception whose message
            // is the status code name.
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception(response.StatusCode.ToString());
            }
            return JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Check and get the api errors, if there are any.
        /// </summary>
        /// <param name="response">Api validation response</param>
        private void APIValidationChecker(HttpResponseMessage response)
        {
            DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", UserDefaultsManager.AccessToken);

            // Success responses are never checked for validation errors.
            if (response.IsSuccessStatusCode) return;

            // Evaluate if the api validation response came from API Validator middleware.
            var validationError = ApiValidationCheckerDeserialize(response);

            // Unparsable bodies are treated as not being validation errors and fall through to
            // normal handling.
            if (validationError == null) return;

            // Evaluate if the response came from that API Validator middleware.
            if (validationError.ErrorCode == null) return;

            // Any other version value raises nothing and returns quietly.
            switch (validationError.ValidationVersion)
            {
                case ApiValidationVersion.Version1:

                    throw new ApiValidationException(
                        (ErrorCode) validationError.ErrorCode,
                        validationError.ErrorCodes,
                        APIVlidationMessageChecker(validationError));

                case ApiValidationVersion.Version2:
                    throw new ApiValidationException(validationError.ValidationResults);

            }
        }

        /// <summary>
        /// Once it is evaluated to have a validation error, we need to get the correct error message.
        /// </summary>
        /// <param name="validationError">Api error</param>
        /// <returns>Human readable error message</returns>
        private string APIVlidationMessageChecker(ApiValidationError validationError)
        {
            var errorMessage = validationError.ErrorMessage;
            var errorCode = validationError.ErrorCode;

            if (string.IsNullOrEmpty(errorMessage)) { errorMessage = Constants.ALERTVIEW_FAILED_MESSAGE; }
            if (errorCode == null) { errorCode = ErrorCode.InternalServer; }
            // DEFAULT_API_EXCEPTION_FORMAT takes the numeric code then the message, for example
            // code 500 and "Failed" are formatted together.
            return string.Format(Constants.DEFAULT_API_EXCEPTION_FORMAT, (int)errorCode, errorMessage);
        }

        /// <summary>
        /// In here, we provide safe checking if Api Error Response is successful
        /// </summary>
        /// <param name="response">Api Validation response</param>
        /// <returns>Api error deserialized model</returns>
        private ApiValidationError ApiValidationCheckerDeserialize(HttpResponseMessage response)
        {
            try
            {
                // Any parse failure, including invalid JSON, is reported as null so the caller
                // never throws from here.
                return JsonConvert.DeserializeObject<ApiValidationError>(response.Content.ReadAsStringAsync().Result);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Custom post method without DefaultRequestHeaders update
        /// DefaultRequestHeaders update should handle from CustomPostAsync
        /// </summary>
        /// <param name="urlString">URL of api request</param>
        /// <param name="httpContent">Request body</param>
        /// <returns>HttpResponseMessage</returns>
        public async Task<HttpResponseMessage> CustomBasePostAsync(string urlString, HttpContent httpContent)
        {
            DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", UserDefaultsManager.AccessToken);
            var networkAccess = Connectivity.NetworkAccess;
            if (networkAccess != NetworkAccess.Internet)
            {
                throw new NoInternetException($"Internet Connection Status : {networkAccess}");
            }
            var response = await PostAsync(urlString, httpContent);

            ProcessResponse(response);

            return response;
        }

        /// <summary>
        /// Logs only non-success responses whose body gives no validation error object; parsed
        /// validation errors are left to APIValidationChecker.
        /// </summary>
        private void ProcessResponse(HttpResponseMessage response)
        {
            try
            {
                if (response.IsSuccessStatusCode)
                    return;
                
                // Invalid JSON throws here and goes to the catch, which records a service error
                // instead of the API error log.
                var responseObject = JsonConvert.DeserializeObject<ApiValidationError>(response.Content.ReadAsStringAsync().Result);
                if (responseObject != null)
                    return;
                var errorLog = new ErrorLog();

                if (response.Content != null)
                    errorLog.JsonReturn = response.Content.ReadAsStringAsync().Result;
                // RequestMessage can be null for some handlers; that goes to the catch below.
                if (response.RequestMessage.Content != null)
                    errorLog.Data = response.RequestMessage.Content.ReadAsStringAsync().Result;
                errorLog.ResponseMessage = response;
                ServiceErrorLogger.TrackAPIError(errorLog);
            }
            catch (Exception ex)
            {
                // RequestUri has no null check, so a missing URI throws inside this catch.
                var endPoint = response?.RequestMessage?.RequestUri.ToString();
                var mainMethod = "CustomHttpClient.ProcessResponse" + " - " + endPoint;
                ServiceErrorLogger.TrackServiceError(new ServiceException(ex.Message, mainMethod));
            }
        }

        /// <summary>
        /// This method is not being utilize in Version 1
        /// </summary>
        public Task<T> CustomGetWithBodyContentAsync<T>(string urlString, HttpContent httpContent, bool hasMiddleManRequest = true)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not implemented on V1
        /// </summary>
        public Task<HttpResponseMessage> CustomGetStreamAsync(string urlString, bool hasMiddleManRequest = true)
        {
            throw new NotSupportedException();
        }

        public Task<HttpResponseMessage> CustomPostStreamAsync(string urlString, HttpContent httpContent, bool hasMiddleManRequest = true)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
