/*
 * Base for client services that turns an endpoint description into an HTTP call. Each send takes
 * an Endpoint or looks one up, picks API version 2 when the endpoint id is in
 * EndpointName.SecondEndpointId and version 1 otherwise, and builds the URL from that version's
 * base endpoint plus any query parameters. It then switches on the endpoint's method to wrap the
 * body and call the matching method on that version's shared client. Overloads return either the
 * raw HttpResponseMessage or a result of type T.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Common.Models.CommonRequest;

namespace GalbeRio.Client.Services
{
    public class BaseService
    {
        /// <summary>
        /// We are calling this method in Mobile APP so that during application loading first time we can initialize static instance of CustomHttpClient
        /// If we will not do that then it will be initialized at first API call going from Application that is resutlting in timeout
        /// </summary>
        public static void Initialize()
        {
            CustomHttpClient.Instance();
            BaseHttpClient.APIVersion2.CustomHttpClient.Instance();
        }

        /// <summary>
        /// Any value other than ApiVersion1 falls through to the version 2 client, so a new enum
        /// member would also route to version 2 unless it gets its own case.
        /// </summary>
        protected static ICustomHttpClient GetClient(CustomHttpClientVersion apiVersion = CustomHttpClientVersion.ApiVersion1)
        {
            return apiVersion switch
            {
                CustomHttpClientVersion.ApiVersion1 => CustomHttpClient.Instance(),
                _ => BaseHttpClient.APIVersion2.CustomHttpClient.Instance()
            };
        }

        /// <summary>
        /// Untyped send that returns the response message for callers who read the status, headers
        /// or stream themselves. bodyRequest is serialized to JSON for Post, DynamicPost, Put and
        /// PostStream, and stringContent is used only by PostWithStringContent. Only Get and
        /// DynamicGet pass hasAuthorizationExpiryChecker; every other branch uses the client
        /// method's own default.
        /// </summary>
        protected async Task<HttpResponseMessage> CustomSendAsync(Endpoint endpoint, KeyValuePair<string, string>[] queryStringParameters = null, object bodyRequest = null, string stringContent = null, bool hasAuthorizationExpiryChecker = true)
        {
            // This choice must agree with GetUrlQueryString, which picks the base URL using the
            // same check.
            var apiVersion = endpoint.EndpointId.IsIn(EndpointName.SecondEndpointId) ? CustomHttpClientVersion.ApiVersion2 : CustomHttpClientVersion.ApiVersion1;
            var urlString = GetUrlQueryString(endpoint, queryStringParameters);

            switch (endpoint.EndpointMethod)
            {
                case EndpointMethod.Get:
                case EndpointMethod.DynamicGet:
                    return await GetClient(apiVersion).CustomGetAsync(urlString, hasAuthorizationExpiryChecker);

                case EndpointMethod.Post:
                case EndpointMethod.DynamicPost:
                    // A null bodyRequest serializes to the JSON literal null, so the request still
                    // carries a body.
                    var httpContent = new StringContent(JsonConvert.SerializeObject(bodyRequest), Encoding.UTF8, "application/json");
                    return await GetClient(apiVersion).CustomPostAsync(urlString, httpContent);

                case EndpointMethod.PostWithStringContent:
                    // StringContent built from a bare string defaults to text/plain with UTF-8,
                    // not JSON.
                    var stringHttpContent = new StringContent(stringContent);
                    return await GetClient(apiVersion).CustomPostAsync(urlString, stringHttpContent);

                case EndpointMethod.Put:
                    var putHttpContent = new StringContent(JsonConvert.SerializeObject(bodyRequest), Encoding.UTF8, "application/json");
                    return await GetClient(apiVersion).CustomPutAsync(urlString, putHttpContent);

                case EndpointMethod.Delete:
                    return await GetClient(apiVersion).CustomDeleteAsync(urlString);

                case EndpointMethod.GetStream:
                    return await GetClient(apiVersion).CustomGetStreamAsync(urlString);

                case EndpointMethod.PostStream:
                    //while uploading sms document as well as file we were getting invalid media type to counter this we are using StringContent.
                    var httpStreamContent = new StringContent(JsonConvert.SerializeObject(bodyRequest), Encoding.UTF8, "application/json");
                    return await GetClient(apiVersion).CustomPostStreamAsync(urlString, httpStreamContent);

                // DynamicGetWithBody and DynamicMultiPart are not handled by this overload, so
                // they throw here along with any unlisted method.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Typed send in which the client deserializes the response into T. Unlike the untyped
        /// overload it handles DynamicGetWithBody and DynamicMultiPart but not GetStream or
        /// PostStream, and it passes hasAuthorizationExpiryChecker only for Post and DynamicPost.
        /// </summary>
        protected async Task<T> CustomSendAsync<T>(Endpoint endpoint, KeyValuePair<string, string>[] queryStringParameters = null, object bodyRequest = null, string stringContent = null, bool hasAuthorizationExpiryChecker = true)
        {
            var apiVersion = endpoint.EndpointId.IsIn(EndpointName.SecondEndpointId) ? CustomHttpClientVersion.ApiVersion2 : CustomHttpClientVersion.ApiVersion1;
            var urlString = GetUrlQueryString(endpoint, queryStringParameters);

            switch (endpoint.EndpointMethod)
            {
                case EndpointMethod.Get:
                case EndpointMethod.DynamicGet:
                    return await GetClient(apiVersion).CustomGetAsync<T>(urlString);
                case EndpointMethod.DynamicGetWithBody:
                    var httpContentForGet = new StringContent(JsonConvert.SerializeObject(bodyRequest), Encoding.UTF8, "application/json");
                    // The GET carries a JSON body, and the third argument is always false whatever
                    // hasAuthorizationExpiryChecker holds.
                    return await GetClient(apiVersion).CustomGetWithBodyContentAsync<T>(urlString, httpContentForGet, false);
                case EndpointMethod.Post:
                case EndpointMethod.DynamicPost:
                    var httpContent = new StringContent(JsonConvert.SerializeObject(bodyRequest), Encoding.UTF8, "application/json");
                    return await GetClient(apiVersion).CustomPostAsync<T>(urlString, httpContent, hasAuthorizationExpiryChecker);
                case EndpointMethod.PostWithStringContent:
                    var stringHttpContent = new StringContent(stringContent);
                    return await GetClient(apiVersion).CustomPostAsync<T>(urlString, stringHttpContent);

                case EndpointMethod.Put:
                    var putHttpContent = new StringContent(JsonConvert.SerializeObject(bodyRequest), Encoding.UTF8, "application/json");
                    return await GetClient(apiVersion).CustomPutAsync<T>(urlString, putHttpContent);

                case EndpointMethod.Delete:
                    // The delete goes through the untyped client call, and the body text is
                    // deserialized into T here.
                    var response = await GetClient(apiVersion).CustomDeleteAsync(urlString);
                    return JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().Result);
                case EndpointMethod.DynamicMultiPart:
                    // The as cast gives null when bodyRequest is not a MultipartFormDataContent,
                    // and the client then receives null content.
                    var multipartFormData = bodyRequest as MultipartFormDataContent;
                    return await GetClient(apiVersion).CustomPostAsync<T>(urlString, multipartFormData);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// Resolves the endpoint by id and forwards every argument unchanged to the Endpoint
        /// overload.
        /// </summary>
        protected async Task<HttpResponseMessage> CustomSendAsync(EndpointId endpointId, KeyValuePair<string, string>[] queryStringParameters = null, object bodyRequest = null, string stringContent = null, bool hasAuthorizationExpiryChecker = true)
        {
            var endpoint = Endpoints.GetEndPoint(endpointId);
            return await CustomSendAsync(endpoint, queryStringParameters, bodyRequest, stringContent, hasAuthorizationExpiryChecker);
        }
        /// <summary>
        /// Typed variant of the EndpointId lookup; forwards to the overload that takes an Endpoint.
        /// </summary>
        protected async Task<T> CustomSendAsync<T>(EndpointId endpointId, KeyValuePair<string, string>[] queryStringParameters = null, object bodyRequest = null, string stringContent = null, bool hasAuthorizationExpiryChecker = true)
        {
            var endpoint = Endpoints.GetEndPoint(endpointId);
            return await CustomSendAsync<T>(endpoint, queryStringParameters, bodyRequest, stringContent, hasAuthorizationExpiryChecker);
        }
        /// <summary>
        /// Multipart send by id that accepts only Post, DynamicPost and Put. No query parameters
        /// are passed, so the URL never has a query string.
        /// </summary>
        protected async Task<HttpResponseMessage> CustomSendAsync(EndpointId endpointId, MultipartFormDataContent multipartFormDataContent)
        {
            var endpoint = Endpoints.GetEndPoint(endpointId);
            var apiVersion = endpoint.EndpointId.IsIn(EndpointName.SecondEndpointId) ? CustomHttpClientVersion.ApiVersion2 : CustomHttpClientVersion.ApiVersion1;
            var urlString = GetUrlQueryString(endpoint, null);

            switch (endpoint.EndpointMethod)
            {
                case EndpointMethod.Post:
                case EndpointMethod.DynamicPost:
                    return await GetClient(apiVersion).CustomPostAsync(urlString, multipartFormDataContent);

                case EndpointMethod.Put:
                    return await GetClient(apiVersion).CustomPutAsync(urlString, multipartFormDataContent);

                // Get and Delete fall to the same exception as any other method.
                case EndpointMethod.Get:
                case EndpointMethod.Delete:
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Uses the same dispatch as the untyped multipart overload, but the client deserializes
        /// the response into T.
        /// </summary>
        protected async Task<T> CustomSendAsync<T>(EndpointId endpointId, MultipartFormDataContent multipartFormDataContent)
        {
            var endpoint = Endpoints.GetEndPoint(endpointId);
            var apiVersion = endpoint.EndpointId.IsIn(EndpointName.SecondEndpointId) ? CustomHttpClientVersion.ApiVersion2 : CustomHttpClientVersion.ApiVersion1;
            var urlString = GetUrlQueryString(endpoint, null);

            switch (endpoint.EndpointMethod)
            {
                case EndpointMethod.Post:
                case EndpointMethod.DynamicPost:
                    return await GetClient(apiVersion).CustomPostAsync<T>(urlString, multipartFormDataContent);

                case EndpointMethod.Put:
                    return await GetClient(apiVersion).CustomPutAsync<T>(urlString, multipartFormDataContent);

                case EndpointMethod.Get:
                case EndpointMethod.Delete:
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// Matches the typed EndpointId multipart overload but takes an already resolved Endpoint,
        /// so no lookup happens.
        /// </summary>
        protected async Task<T> CustomMultipartSendAsync<T>(Endpoint endpoint, MultipartFormDataContent multipartFormDataContent)
        {
            var apiVersion = endpoint.EndpointId.IsIn(EndpointName.SecondEndpointId) ? CustomHttpClientVersion.ApiVersion2 : CustomHttpClientVersion.ApiVersion1;
            var urlString = GetUrlQueryString(endpoint, null);

            switch (endpoint.EndpointMethod)
            {
                case EndpointMethod.Post:
                case EndpointMethod.DynamicPost:
                    return await GetClient(apiVersion).CustomPostAsync<T>(urlString, multipartFormDataContent);
                case EndpointMethod.Put:
                    return await GetClient(apiVersion).CustomPutAsync<T>(urlString, multipartFormDataContent);
                case EndpointMethod.Get:
                case EndpointMethod.Delete:
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// Builds the absolute URL from the base endpoint for the endpoint's API version plus
        /// endpoint.URL, then appends form-url-encoded query parameters. For example, base B with
        /// URL "items" and the pairs ("id","5") and ("q","a b") gives B + "items?id=5&amp;q=a+b".
        /// </summary>
        private string GetUrlQueryString(Endpoint endpoint, KeyValuePair<string, string>[] queryStringParameters)
        {
            var apiVersion = endpoint.EndpointId.IsIn(EndpointName.SecondEndpointId) ? CustomHttpClientVersion.ApiVersion2 : CustomHttpClientVersion.ApiVersion1;

            string baseEndpointString = apiVersion == CustomHttpClientVersion.ApiVersion2 ?
                AppSettingsManager.Instance.AppSettings.APIVersion2BaseEndpoint :
                AppSettingsManager.Instance.AppSettings.BaseEndpoint;
            // Plain concatenation adds no separator, so the base and the URL must already join
            // with exactly one slash between them.
            var urlString = baseEndpointString + endpoint.URL;

            if (queryStringParameters == null)
            {
                return urlString;
            }

            // FormUrlEncodedContent escapes keys and values and joins the pairs with "&", and the
            // using disposes it once the string has been read.
            using (var content = new FormUrlEncodedContent(queryStringParameters))
            {
                var queryString = content.ReadAsStringAsync().Result;
                // An empty array gives an empty string, so no bare "?" is added; a null array has
                // already returned above.
                if (queryString.Length > 0)
                {
                    urlString += "?" + queryString;
                }
            }

            return urlString;
        }
    }
}
