/*
 * Reports failed HTTP calls and service failures to App Center Crashes. An ErrorLog carries the
 * response, the request payload as Data and the raw reply as JsonReturn. TrackAPIError turns it
 * into a handled APIException with request and user properties, and it attaches the two payloads
 * as text files. ServiceException tags an error with a method name, which TrackServiceError sends
 * along as a property.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Common;
using GalbeRio.Helpers;

namespace GalbeRio.Client.Helpers
{
    public class ErrorLog
    {
        public HttpResponseMessage ResponseMessage { get; set; }

        public string Message { get; set; }

        public string MessageDetail { get; set; }

        public string Data { get; set; }

        public string JsonReturn { get; set; }
    }

    public class APIException : HttpRequestException
    {
        public APIException() : base() { }
        public APIException(string message) : base(message) { }
    }

    public class ServiceException : Exception
    {
        public string MethodName { get; set; }

        public ServiceException(string message, string methodName) : base(message)
        {
            this.MethodName = methodName;
        }
    }

    public static class ServiceErrorLogger
    {
        public static void SetUserId(int userId)
        {
        }

        public static void TrackAPIError(ErrorLog errorLog)
        {
            if (errorLog == null)
            {
                return;
            }

            // A 400 from the token endpoint whose reply holds the wrong-credentials message is a
            // failed login rather than a service fault, so it is dropped without reporting.
            if ((int)errorLog.ResponseMessage.StatusCode == 400)
            {
                var url = errorLog.ResponseMessage.RequestMessage.RequestUri.ToString();
                var errorUrl = $"{AppSettingsManager.Instance.AppSettings.BaseEndpoint}/token";

                if (url == errorUrl && errorLog.JsonReturn.Contains("The user name or password is incorrect."))
                {
                    return;
                }
            }

            // The request method, URL and status code come from the response and its request, so
            // ResponseMessage and its RequestMessage must both be set.
            var dictionary = new Dictionary<string, string>
            {
                { "Method",  errorLog.ResponseMessage.RequestMessage.Method.ToString() },
                { "URL",  errorLog.ResponseMessage.RequestMessage.RequestUri.ToString() },
                { "UserEmail",  UserDefaultsManager.CurrentUserEmail },
                { "EmployeeId",  UserDefaultsManager.CurrentUserEmployeeId.ToString() },
                { "StatusCode", errorLog.ResponseMessage.StatusCode.ToString() }
            };

            // SerializeObject on a string yields a quoted, escaped JSON string literal, so the
            // attachment shows the payload in that form.
            var outBound = JsonConvert.SerializeObject(errorLog.Data);
            outBound = outBound.Replace('"', '"');
            outBound = (outBound == null || outBound.Length == 0) ? "No Out Bound Data" : outBound;

            var inbound = JsonConvert.SerializeObject(errorLog.JsonReturn);
            inbound = inbound.Replace('"', '"');
            inbound = (inbound == null || inbound.Length == 0) ? "No In Bound Data" : inbound;

            var attachments = new[] {
                    ErrorAttachmentLog.AttachmentWithText(outBound, "JSONParameterData.txt"),
                    ErrorAttachmentLog.AttachmentWithText(inbound, "JSONReturnData.txt")
             };

            // A new APIException with no message is reported; all the detail travels in the
            // properties and the attachments.
            Crashes.TrackError(new APIException(), dictionary, attachments);
        }

        public static void TrackServiceError(ServiceException serviceException)
        {
            var dictionary = new Dictionary<string, string>
            {
                { "MethodName",  serviceException.MethodName }
            };

            // The exception itself is reported, with its method name as the only property and no
            // attachments.
            Crashes.TrackError(serviceException, dictionary, new ErrorAttachmentLog[0]);
        }
    }
}
