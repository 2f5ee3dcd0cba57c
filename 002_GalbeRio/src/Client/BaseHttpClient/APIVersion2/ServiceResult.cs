using System.Collections.Generic;

namespace GalbeRio.Client.BaseHttpClient.APIVersion2
{
    /// <summary>
    /// Code mirrors the status object in the envelope and is independent of the HTTP status.
    /// </summary>
    public class Status
    {
        public ServiceResultType Code { get; set; }

        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// For this common response, the response json should have a specific format
    /// - use this if the Data property in the json will hold an instance of class.
    /// - example of response
    ///     {
    ///         "status": {
    ///                       "code": 200,
    ///                       "errorMessage": "Some error message"
    ///                   },
    ///         "message": "To display some message",
    ///         "data": {
    ///                     property1 : "value",
    ///                     property2 : "value2"
    ///                 }
    ///     }
    /// </summary>
    public class ResponseData<T> : ResponseData
    {
        /// <summary>
        /// Holds the payload only; callers receive this value after the errors are checked.
        /// </summary>
        public T Data { get; set; }
    }

    /// <summary>
    /// For this common response, the response json should have a specific format
    /// - use this if the Data property in the json will not be used.
    /// - example of response
    ///     {
    ///         "status": {
    ///                       "code": 200,
    ///                       "errorMessage": "Some error message"
    ///                   },
    ///         "message": "To display some message"
    ///     }
    /// </summary>
    public class ResponseData
    {
        public Status Status { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// The client treats any non-empty Errors list as failure, whatever Status says.
        /// </summary>
        public List<ErrorResponse> Errors { get; set; }
    }
}
