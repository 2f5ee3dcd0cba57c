/*
 * Wraps the errors list of a version 2 response in an exception and reads its first entry, with
 * fallbacks when the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalbeRio.Client.BaseHttpClient.APIVersion2
{
    public class ErrorResponse
    {
        public ErrorCode Code { get; set; }

        public string Message { get; set; }
    }

    public class ApiValidationException : Exception
    {
        public List<ErrorResponse> ErrorResponses { get; }

        public ApiValidationException(List<ErrorResponse> errorResponses, string message) : base(message)
        {
            ErrorResponses = errorResponses;
        }

        /// <summary>
        /// The base message is empty, so the fallback in GetValidationResult carries an empty
        /// Message.
        /// </summary>
        public ApiValidationException(List<ErrorResponse> errorResponses) : base(string.Empty)
        {
            ErrorResponses = errorResponses;
        }

        public ErrorResponse GetValidationResult()
        {
            // On an empty list this returns a GenericException entry carrying the exception
            // Message, while GetFirstErrorMessage falls back to the generic failure text instead.
            var validationResult = ErrorResponses.FirstOrDefault();
            return validationResult ?? new ErrorResponse
            {
                Code = ErrorCode.GenericException,
                Message = Message
            };
        }

        public ErrorCode GetFirstErrorCode()
        {
            // A null first entry also maps to GenericException.
            return ErrorResponses.FirstOrDefault()?.Code ?? ErrorCode.GenericException;
        }

        public string GetFirstErrorMessage()
        {
            var validationResult = ErrorResponses.FirstOrDefault();
            return validationResult == null ? Common.Constants.ALERTVIEW_FAILED_MESSAGE : validationResult.Message;
        }
    }
}
