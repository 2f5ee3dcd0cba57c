/*
 * Carries an API validation failure in one of two shapes, chosen by the constructor that ran: a
 * single error code with a code list and a message (Version1), or a list of validation results
 * (Version2). The Get methods switch on ValidationVersion, so callers get one error code, a code
 * list, a first result or a result list whichever shape was stored. They fall back to
 * GenericException when nothing usable is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalbeRio.Common;
using GalbeRio.Common.Models.CommonRequest;

namespace GalbeRio.Client.BaseHttpClient.APIVersion1
{
    public class ApiValidationException : Exception
    {
        /// <summary>
        /// Set only by the constructors, and decides which of the other properties the Get methods
        /// read.
        /// </summary>
        public ApiValidationVersion ValidationVersion { get; set; }

        public ErrorCode ErrorCode { get; set; }

        public List<ErrorCode> ErrorCodes { get; set; }

        public List<ApiValidationResult> ValidationResults { get; set; }

        public ApiValidationException(ErrorCode errorCode, List<ErrorCode> errorCodes, string message):base(message)
        {
            ValidationVersion = ApiValidationVersion.Version1;
            ErrorCode = errorCode;
            ErrorCodes = errorCodes;
        }

        /// <summary>
        /// Passes no message to the base, so Message keeps the Exception default text.
        /// </summary>
        public ApiValidationException(List<ApiValidationResult> validationResults)
        {
            ValidationVersion = ApiValidationVersion.Version2;
            ValidationResults = validationResults;

        }

        public ErrorCode GetErrorCode()
        {
            switch(ValidationVersion)
            {
                case ApiValidationVersion.Version1:
                    return ErrorCode;

                case ApiValidationVersion.Version2:
                    // An empty list maps to GenericException, and a null first entry does too
                    // through the null-conditional below.
                    if (!ValidationResults.Any())
                    {
                        return ErrorCode.GenericException;
                    }

                    return ValidationResults.FirstOrDefault()?.ErrorCode ?? ErrorCode.GenericException;

                default:
                    return ErrorCode.GenericException;
            }

        }

        public List<ErrorCode> GetErrorCodes()
        {
            switch (ValidationVersion)
            {
                case ApiValidationVersion.Version1:
                    // Version1 yields a one-item list holding ErrorCode; the ErrorCodes property
                    // is not read here.
                    return new List<ErrorCode>(){ErrorCode};

                case ApiValidationVersion.Version2:
                    if (!ValidationResults.Any())
                    {
                        return new List<ErrorCode>(){ErrorCode.GenericException};
                    }

                    var errorCode = ValidationResults.FirstOrDefault()?.ErrorCode ?? ErrorCode.GenericException;
                    return new List<ErrorCode>() {errorCode };

                default:
                    return new List<ErrorCode>() { ErrorCode.GenericException };
            }
        }

        public ApiValidationResult GetFirstValidationResult()
        {
            switch (ValidationVersion)
            {
                // Version1 holds no result objects, so one is built from ErrorCode and the
                // exception Message.
                case ApiValidationVersion.Version1:
                    return new ApiValidationResult()
                    {
                        ErrorCode = this.ErrorCode,
                        ErrorMessage = this.Message
                    };

                case ApiValidationVersion.Version2:
                    // Returns null when the result list is empty.
                    return ValidationResults.FirstOrDefault();

                default:
                    // Any other version yields GenericException with the generic failure text.
                    return new ApiValidationResult()
                    {
                        ErrorCode = ErrorCode.GenericException,
                        ErrorMessage = Constants.ALERTVIEW_FAILED_MESSAGE
                    };
            }
        }

        public List<ApiValidationResult> GetValidationResults()
        {
            switch (ValidationVersion)
            {
                case ApiValidationVersion.Version1:
                    return new List<ApiValidationResult>()
                    {
                        new ApiValidationResult()
                        {
                            ErrorCode = this.ErrorCode,
                            ErrorMessage = this.Message
                        }
                    };
                case ApiValidationVersion.Version2:
                    // Returns the stored list itself, not a new one, so later calls see any
                    // changes the caller makes to it.
                    return ValidationResults;
                default:
                    return new List<ApiValidationResult>()
                    {
                        new ApiValidationResult()
                        {
                            ErrorCode = ErrorCode.GenericException,
                            ErrorMessage = Constants.ALERTVIEW_FAILED_MESSAGE
                        }
                    };
            }
        }
    }
}
