using System;
using System.Linq;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using Microsoft.Http;

namespace Encore.WcfRestUtilities
{
    /// <summary>
    /// This class contains methods to get and set the WCF REST headers on the Client and the Service side.
    /// </summary>
    public static class RestHeadersUtilities
    {
        #region Public Methods

        #region Service Helpers

        // When running on the service side of things, this method obtains the key ID that is used to differentiate between clients
        public static long GetAuthenticationKeyID()
        {
            // Returns -1 when the header is missing or has no colon, and 0 when the text before
            // the first colon is not a number. For example, "4:abc" gives 4 and "x:abc" gives 0.
            long keyID = -1;
            string keyIDString = string.Empty;
            string headerValue = RestHeadersUtilities.GetRequestHeaderValue("Authentication");

            if (!string.IsNullOrEmpty(headerValue) && headerValue.Contains(':'))
            {
                // The split is at the first colon. Base64 hashes contain no colon, so everything
                // after it is the hash.
                keyIDString = headerValue.Substring(0, headerValue.IndexOf(':'));

                if (!long.TryParse(keyIDString, out keyID))
                    keyID = 0;
            }

            return keyID;
        }

        public static string GetAuthenticationKeyValue()
        {
            // Returns null when the header is missing or has no colon. A header of "4:" gives an
            // empty string.
            string hashedKeyValue = null;
            string headerValue = RestHeadersUtilities.GetRequestHeaderValue("Authentication");

            if (!string.IsNullOrEmpty(headerValue) && headerValue.Contains(':')) // 4:fasdfasdfasdfasdfasdf
            {
                hashedKeyValue = headerValue.Substring((headerValue.IndexOf(':') + 1));
            }

            return hashedKeyValue;
        }

        public static long GetAuthenticationTimeStamp()
        {
            // Returns 0 when the header is missing or does not parse as a long.
            long timeStampValue = 0;
            string headerValue = RestHeadersUtilities.GetRequestHeaderValue("TimeStamp");

            if (!string.IsNullOrEmpty(headerValue))
            {
                long returnValue = 0;

                if (long.TryParse(headerValue, out returnValue))
                {
                    timeStampValue = returnValue;
                }
            }

            return timeStampValue;
        }

        /// <summary>
        /// This gets Rest Web Message request header values.
        /// </summary>
        /// <param name="headerKey">The header key.</param>
        /// <returns></returns>
        public static string GetRequestHeaderValue(string headerKey)
        {
            // Returns null outside a WCF web operation, or when the request carries no headers at
            // all.
            string headerValue = null;

            if (WebOperationContext.Current != null && WebOperationContext.Current.IncomingRequest != null &&
                WebOperationContext.Current.IncomingRequest.Headers.HasKeys())
            {
                headerValue = WebOperationContext.Current.IncomingRequest.Headers[headerKey];
            }

            return headerValue;
        }

        /// <summary>
        /// Gets the response header value.
        /// </summary>
        /// <param name="headerKey">The header key.</param>
        /// <returns></returns>
        public static string GetResponseHeaderValue(string headerKey)
        {
            // Returns null outside a WCF web operation, or when no response headers have been set
            // yet.
            string headerValue = null;

            if (WebOperationContext.Current != null && WebOperationContext.Current.OutgoingResponse != null &&
                WebOperationContext.Current.OutgoingResponse.Headers.HasKeys())
            {
                headerValue = WebOperationContext.Current.OutgoingResponse.Headers[headerKey];
            }

            return headerValue;
        }

        /// <summary>
        /// This Gets all header keys.
        /// </summary>
        /// <returns></returns>
        public static string[] GetAllRequestHeaderKeys()
        {
            // Returns null rather than an empty array when there is no context or no headers.
            string[] headerKeys = null;

            if (WebOperationContext.Current != null && WebOperationContext.Current.IncomingRequest != null &&
                WebOperationContext.Current.IncomingRequest.Headers.HasKeys())
            {
                headerKeys = WebOperationContext.Current.IncomingRequest.Headers.AllKeys;
            }

            return headerKeys;
        }

        /// <summary>
        /// Gets all reponse header keys.
        /// </summary>
        /// <returns></returns>
        public static string[] GetAllResponseHeaderKeys()
        {
            string[] headerKeys = null;

            if (WebOperationContext.Current != null && WebOperationContext.Current.OutgoingResponse != null &&
                WebOperationContext.Current.OutgoingResponse.Headers.HasKeys())
            {
                headerKeys = WebOperationContext.Current.OutgoingResponse.Headers.AllKeys;
            }

            return headerKeys;
        }

        /// <summary>
        /// Sets/Adds a value to the Reponse Header key. It will add the key if it is not there and set the value if it is.
        /// </summary>
        /// <param name="headerKey">The header key.</param>
        /// <param name="headerValue">The value to write into the key.</param>
        /// <returns>Returns true if it is possible for the developer to make a change to the request as it is before HTTP Send operation. False if not.</returns>
        public static bool AddHeaderToResponse(string headerKey, string headerValue)
        {
            // Returns false only when there is no current web operation context or outgoing
            // response. Otherwise the value is always written.
            bool returnValue = false;

            if (WebOperationContext.Current != null && WebOperationContext.Current.OutgoingResponse != null)
            {
                // This count is case-sensitive, while the header collection is not. Set then
                // replaces every value under the name, so a single value results either way.
                if (WebOperationContext.Current.OutgoingResponse.Headers.AllKeys.Count(key => key == headerKey) == 0)
                {
                    WebOperationContext.Current.OutgoingResponse.Headers.Add(headerKey, string.Empty);
                }

                WebOperationContext.Current.OutgoingResponse.Headers.Set(headerKey, headerValue);

                returnValue = true;
            }

            return returnValue;
        }

        /// <summary>
        /// Adds to the request.
        /// </summary>
        /// <param name="headerKey">The header key.</param>
        /// <param name="headerValue">The header value.</param>
        /// <returns>Returns true if it is possible for the developer to make a change to the request as it is before HTTP Send operation. False if not.</returns>
        public static bool AddHeaderToRequest(string headerKey, string headerValue)
        {
            // Returns false only when there is no current web operation context or outgoing
            // request.
            bool returnValue = false;

            if (WebOperationContext.Current != null && WebOperationContext.Current.OutgoingRequest != null)
            {
                if (WebOperationContext.Current.OutgoingRequest.Headers.AllKeys.Count(key => key == headerKey) == 0)
                {
                    WebOperationContext.Current.OutgoingRequest.Headers.Add(headerKey, string.Empty);
                }

                WebOperationContext.Current.OutgoingRequest.Headers.Set(headerKey, headerValue);

                returnValue = true;
            }

            return returnValue;
        }

        public static bool AddAuthenticationHeaderToResponse(long keyID, string keyValue)
        {
            bool returnValue = false;

            if (WebOperationContext.Current != null && WebOperationContext.Current.OutgoingResponse != null)
            {
                if (WebOperationContext.Current.OutgoingResponse.Headers.AllKeys.Count(key => key == "Authentication") == 0)
                {
                    WebOperationContext.Current.OutgoingResponse.Headers.Add("Authentication", string.Empty);
                }

                // Same "id:value" layout that GetAuthenticationKeyID and GetAuthenticationKeyValue
                // split at the first colon.
                string headerValue = keyID.ToString() + ":" + keyValue;

                WebOperationContext.Current.OutgoingResponse.Headers.Set("Authentication", headerValue);

                returnValue = true;
            }

            return returnValue;
        }

        public static bool AddAuthenticationHeaderToRequest(long keyID, string keyValue)
        {
            bool returnValue = false;

            if (WebOperationContext.Current != null && WebOperationContext.Current.OutgoingRequest != null)
            {
                if (WebOperationContext.Current.OutgoingRequest.Headers.AllKeys.Count(key => key == "Authentication") == 0)
                {
                    WebOperationContext.Current.OutgoingRequest.Headers.Add("Authentication", string.Empty);
                }

                string headerValue = keyID.ToString() + ":" + keyValue;

                WebOperationContext.Current.OutgoingRequest.Headers.Set("Authentication", headerValue);

                returnValue = true;
            }

            return returnValue;
        }

        public static bool AddTimeStampHeaderToRequest(long timeTicks)
        {
            bool returnValue = false;

            if (WebOperationContext.Current != null && WebOperationContext.Current.OutgoingRequest != null)
            {
                if (WebOperationContext.Current.OutgoingRequest.Headers.AllKeys.Count(key => key == "TimeStamp") == 0)
                {
                    WebOperationContext.Current.OutgoingRequest.Headers.Add("TimeStamp", string.Empty);
                }

                // Written as a decimal string, which GetAuthenticationTimeStamp reads back with
                // long.TryParse.
                WebOperationContext.Current.OutgoingRequest.Headers.Set("TimeStamp", timeTicks.ToString());

                returnValue = true;
            }

            return returnValue;
        }

        #endregion

        #region Client Helpers or SOAP- based client helpers
        /// <summary>
        /// Adds the header to request.
        /// </summary>
        /// <param name="httpClient">The HTTP client.</param>
        /// <param name="headerName">Name of the header.</param>
        /// <param name="headerValue">The header value.</param>
        /// <returns></returns>
        public static bool AddHeaderToHttpClient(HttpClient httpClient, string headerName, string headerValue)
        {
            // Returns false only for a null client.
            bool returnValue = false;

            if (httpClient != null)
            {
                if (httpClient.DefaultHeaders.Keys.Count(key => key == headerName) == 0)
                {
                    httpClient.DefaultHeaders.Add(headerName, string.Empty);
                }

                // DefaultHeaders go out with every later request made through this client, not
                // just the next one.
                httpClient.DefaultHeaders[headerName] = headerValue;

                returnValue = true;
            }

            return returnValue;
        }

        public static bool AddAuthenticationHeaderToHttpClient(HttpClient httpClient, long keyID, string keyValue)
        {
            bool returnValue = false;

            if (httpClient != null)
            {
                if (httpClient.DefaultHeaders.Keys.Count(key => key == "Authentication") == 0)
                {
                    httpClient.DefaultHeaders.Add("Authentication", string.Empty);
                }

                // Same "id:value" layout that the service-side getters split at the first colon.
                string headerValue = keyID.ToString() + ":" + keyValue;

                httpClient.DefaultHeaders["Authentication"] = headerValue;

                returnValue = true;
            }

            return returnValue;
        }

        public static bool AddTimeStampHeaderToHttpClient(HttpClient httpClient, long utcTicks)
        {
            bool returnValue = false;

            if (httpClient != null)
            {
                if (httpClient.DefaultHeaders.Keys.Count(key => key == "TimeStamp") == 0)
                {
                    httpClient.DefaultHeaders.Add("TimeStamp", string.Empty);
                }

                // The same ticks must also have gone into the hashed text, or the receiver's
                // recomputed hash will not match.
                string headerValue = utcTicks.ToString();

                httpClient.DefaultHeaders["TimeStamp"] = headerValue;

                returnValue = true;
            }

            return returnValue;
        }

        #endregion
        #endregion
    }
}
