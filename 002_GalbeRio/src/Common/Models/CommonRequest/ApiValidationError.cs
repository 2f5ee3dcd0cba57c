/*
 * Defines an exception that carries a message for when there is no network connection. It also
 * defines the shapes of API validation failures: a result with one code and one message, and an
 * error that holds a version, a list of codes, an optional single code, a message and a list of
 * results.
 */
using System;
using System.Collections.Generic;

namespace GalbeRio.Common.Models.CommonRequest
{
    public class NoInternetException : Exception
    {
        public NoInternetException(string message) : base(message)
        {
        }
    }

    public class ApiValidationResult
    {
        public ErrorCode       ErrorCode       { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class ApiValidationError
    {
        public ApiValidationVersion ValidationVersion { get; set; }
        public List<ErrorCode> ErrorCodes { get; set; }
        /// <summary>
        /// This code is nullable, so a missing single code stays distinct from every ErrorCode
        /// value, while ErrorCodes holds the list form.
        /// </summary>
        public ErrorCode?                             ErrorCode         { get; set; }
        public string                                 ErrorMessage      { get; set; }
        public List<ApiValidationResult>              ValidationResults { get; set; }
        

    }
}
