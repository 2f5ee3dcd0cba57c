using System;
using GalbeRio.Common;
using System.Net.Http;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using static GalbeRio.Common.Constants;

namespace GalbeRio.Client.BaseHttpClient
{
    /// <summary>
    /// Wraps the HTTP calls. The first group deserializes the body into T. The second group returns
    /// the raw response, so callers must check the status themselves.
    /// </summary>
    public interface ICustomHttpClient
    {
        #region Version 1

        /// <summary>
        /// Custom version of HttpClient.GetAsync
        /// </summary>
        /// <returns>T type object got from response content. Like string, int etc...</returns>
        /// <param name="urlString">urlString endpoint of service, with parameter attached on it to get specific.</param>
        /// <param name="hasMiddleManRequest">If session is expired it will refresh and get you access token first before your request</param>
        Task<T> CustomGetAsync<T>(string urlString, bool hasMiddleManRequest = true);

        /// <summary>
        /// Custom version of HttpClient.GetAsync with a passing body or content
        /// </summary>
        /// <returns>T type object got from response content. Like string, int etc...</returns>
        /// <param name="urlString">urlString endpoint of service, with parameter attached on it to get specific.</param>
        /// <param name="httpContent">HttpContent to be passed to request</param>
        /// <param name="hasMiddleManRequest">If session is expired it will refresh and get you access token first before your request</param>
        Task<T> CustomGetWithBodyContentAsync<T>(string urlString, HttpContent httpContent, bool hasMiddleManRequest = true);

        /// <summary>
        /// Custom version of HttpClient.PostAsync
        /// </summary>
        /// <returns>T type object got from response content. Like string, int etc...</returns>
        /// <param name="urlString">urlString endpoint of service, with parameter attached on it to get specific.</param>
        /// <param name="httpContent">contents or body to passed to request</param>
        /// <param name="hasAuthorizationExpiryChecker">If session is expired it will refresh and get you access token first before your request</param>
        Task<T> CustomPostAsync<T>(string urlString, HttpContent httpContent, bool hasAuthorizationExpiryChecker = true);

        #endregion

        #region Verison 2

        /// <summary>
        /// Custom version of HttpClient.GetAsync
        /// </summary>
        /// <returns>HttpResponseMessage contains specific response.</returns>
        /// <param name="urlString">urlString endpoint of service, with parameter attached on it to get specific.</param>
        /// <param name="hasMiddleManRequest">If session is expired it will refresh and get you access token first before your request</param>
        Task<HttpResponseMessage> CustomGetAsync(string urlString, bool hasMiddleManRequest = true);


        /// <summary>
        /// Custom version of HttpClient.PostAsync
        /// </summary>
        /// <returns>HttpResponseMessage contains specific response.</returns>
        /// <param name="urlString">urlString endpoint of service, with parameter attached on it to get specific.</param>
        /// <param name="httpContent">contents or body of request.</param>
        /// <param name="hasMiddleManRequest">If session is expired it will refresh and get you access token first before your request</param>
        Task<HttpResponseMessage> CustomPostAsync(string urlString, HttpContent httpContent, bool hasMiddleManRequest = true);

        /// <summary>
        /// Custom version of HttpClient.PutAsync
        /// </summary>
        /// <returns>HttpResponseMessage contains specific response.</returns>
        /// <param name="urlString">urlString endpoint of service, with parameter attached on it to get specific.</param>
        /// <param name="httpContent">contents or body of request.</param>
        Task<HttpResponseMessage> CustomPutAsync(string urlString, HttpContent httpContent);

        /// <summary>
        /// Typed PUT. It has no session refresh option, like the raw PUT above.
        /// </summary>
        Task<T> CustomPutAsync<T>(string urlString, HttpContent httpContent);

        /// <summary>
        /// Custom version of HttpClient.DeleteAsync
        /// </summary>
        /// <returns>HttpResponseMessage contains specific response.</returns>
        /// <param name="urlString">urlString endpoint of service, with parameter attached on it to get specific.</param>
        Task<HttpResponseMessage> CustomDeleteAsync(string urlString);

        /// <summary>
        /// Custom version of HttpClient.GetAsync with Stream Response
        /// </summary>
        /// <returns>HttpResponseMessage contains specific response.</returns>
        /// <param name="urlString">urlString endpoint of service, with parameter attached on it to get specific.</param>
        /// <param name="hasMiddleManRequest">If session is expired it will refresh and get you access token first before your request</param>
        Task<HttpResponseMessage> CustomGetStreamAsync(string urlString, bool hasMiddleManRequest = true);


        /// <summary>
        /// Custom version of HttpClient.PostAsync with Stream Response
        /// </summary>
        /// <returns>HttpResponseMessage contains specific response.</returns>
        /// <param name="urlString">urlString endpoint of service, with parameter attached on it to get specific.</param>
        /// <param name="httpContent">contents or body of request.</param>
        /// <param name="hasMiddleManRequest">If session is expired it will refresh and get you access token first before your request</param>
        Task<HttpResponseMessage> CustomPostStreamAsync(string urlString, HttpContent httpContent, bool hasMiddleManRequest = true);

        #endregion
    }
}
