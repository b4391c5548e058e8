using System;
using System.Net;
using Newtonsoft.Json;
using RestSharp;

namespace HotspotShared
{
	public class ApiResponse<T> where T : new() 
	{
        public ApiResponse(T result, HttpStatusCode code = HttpStatusCode.OK, string errorMessage = null) {
            this.Result = result;
            this.ResponseStatus = code;
            this.ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Gets the status of the API Request
        /// </summary>
        /// <value>The response status.</value>
        public HttpStatusCode ResponseStatus { get; private set;}

        /// <summary>
        /// Gets or sets the error message if any.
        /// </summary>
        /// <value>The error message.</value>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="HotspotShared.ApiResponse"/> was success.
        /// </summary>
        /// <value><c>true</c> if success; otherwise, <c>false</c>.</value>
        public bool Success { 
            get {
                // This is an OR, so the response counts as successful whenever ErrorMessage is
                // null, even on a non-OK status. CreateFromRequest always sets a message for
                // non-OK statuses.
                return (ResponseStatus == HttpStatusCode.OK || ErrorMessage == null);
            }
        }

        /// <summary>
        /// Gets the result of the api call as the deserialized object.
        /// </summary>
        /// <value>The result.</value>
        public T Result {get; private set;}


        #region Factory Constructors
		public static ApiResponse<T> CreateFromRequest(RestClient client, IRestRequest request) {
            // Execute is synchronous, so this blocks the calling thread. Callers run it inside
            // Task.Run.
            var resp = client.Execute (request);

            Console.WriteLine ("Api response status was: " + (int)resp.StatusCode);

            T result = default(T);
            try {
                // Parse failures are swallowed and Result is left as default(T), which is null for
                // reference types.
                result = JsonConvert.DeserializeObject<T>(resp.Content);
            } catch (Exception e) {
                Console.WriteLine ("Error parsing json. " + e);
                result = default(T);
            }

            string errorMsg = null;
            if (resp.StatusCode != HttpStatusCode.OK) {
                // A body that is not JSON, or none, gives the generic message below.
                ErrorMessageJsonModel err = null;
                try {
                    err = JsonConvert.DeserializeObject<ErrorMessageJsonModel> (resp.Content);
                } catch (Exception e) {
                    Console.WriteLine ("Error parsing error json. " + e);
                }
                if (err == null || String.IsNullOrEmpty(err.message)) {
                    errorMsg = "Unknown Error occured. Status code (" + (int)resp.StatusCode + ")";
                } else {
                    errorMsg = err.message;
                }
            }

            return new ApiResponse<T>(result, resp.StatusCode, errorMsg);
		}
        #endregion
    }
}
