/*
 * Client-side helpers for calling WCF REST services over HTTP. Each Get, Post and Put opens its
 * own Microsoft.Http HttpClient, serializes any input as a data contract, sends it, requires a
 * success status and deserializes the buffered response, returning the output type's default if
 * anything throws. The signed overloads first hash the request's path and query, body length and
 * UTC ticks through AuthenticationHelper and HashManager, then send the key ID, hash and ticks in
 * Authentication and TimeStamp headers through RestHeadersUtilities. GetServiceProxy instead
 * returns a typed WCF channel built by CreateWebChannelFactory.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using Encore.Utilities;
using Microsoft.Http;
using System;
using System.Linq;
using System.ServiceModel;

namespace Encore.WcfRestUtilities
{
    /// <summary>
    /// Contains common WCF REST service client code, like creating service proxy objects, executing Get, Post and Put calls.
    /// </summary>
    public static class RestClientUtilities
    {
        #region Public Methods

        // Used to create a WCF factory proxy object. This is the old way of doing things and will soon be retired.
        public static IRESTService GetServiceProxy<IRESTService>(string wcfRestServiceBaseAddress)
            where IRESTService : class
        {
            IRESTService serviceProxy;

            // The factory stays open: closing it would close the proxy it makes
            WebChannelFactory<IRESTService> webChannelFactory = RestClientUtilities.CreateWebChannelFactory<IRESTService>(wcfRestServiceBaseAddress);
            // Each call creates a new factory and channel; the channel inherits the factory's
            // plain-HTTP binding with its int.MaxValue receive limit.
            serviceProxy = webChannelFactory.CreateChannel();

            return serviceProxy;
        }
        // Used to execute Post REST operations
        [SuppressMessage("Microsoft.Usage", "CA2234:PassSystemUriObjectsInsteadOfStrings", MessageId = "Microsoft.Http.HttpClient.#Post(System.String,Microsoft.Http.HttpContent)", Justification = "The entity in question for REST services is based on a URI. Creating Uri objects causes exceptions, so they should be avoided.")]
        public static VOutput Post<TInput, VOutput>(string wcfRestServiceBaseAddress, string requestUrl, TInput input)
        {
            // Stays default(VOutput), null for reference types and zero for value types, unless
            // every step below succeeds; the same holds for each Get, Post and Put here, so a null
            // or zero result may mean the call failed.
            var output = default(VOutput);

            try
            {
                // A fresh client per call, disposed on exit, so no headers or other state carry
                // over between requests.
                using (HttpClient client = new HttpClient(wcfRestServiceBaseAddress))
                {
                    using (HttpContent httpContent = input.CreateDataContract<TInput>())
                    {
                        // Buffering serializes the whole input into memory before the send.
                        httpContent.LoadIntoBuffer();
                        HttpResponseMessage newResponse = client.Post(requestUrl, httpContent);

                        // A non-success status throws here and falls into the catch-all below, so
                        // the caller sees default(VOutput) rather than the status.
                        newResponse.EnsureStatusIsSuccessful();
                        newResponse.Content.LoadIntoBuffer();

                        // Deserializes the buffered copy as a data contract, so VOutput must match
                        // what the service returns; a mismatch throws and likewise yields the
                        // default.
                        output = newResponse.Content.ReadAsDataContract<VOutput>();
                    }
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // Should zero sized content come into play somehow, this will help avoid the exception
            }
            catch
            {
            }

            return output;
        }

        // Used to execute Post REST operations
        [SuppressMessage("Microsoft.Usage", "CA2234:PassSystemUriObjectsInsteadOfStrings", MessageId = "Microsoft.Http.HttpClient.#Post(System.String,Microsoft.Http.HttpContent)", Justification = "The entity in question for REST services is based on a URI. Creating Uri objects causes exceptions, so they should be avoided.")]
        public static VOutput Post<TInput, VOutput>(string wcfRestServiceBaseAddress, string requestUrl, TInput input, long keyID, string hashKeyValue, long utcTicks)
        {
            var output = default(VOutput);

            try
            {
                using (HttpClient client = new HttpClient(wcfRestServiceBaseAddress))
                {
                    using (HttpContent httpContent = input.CreateDataContract<TInput>())
                    {
                        // Buffered before GetLength so the same serialized bytes are measured for
                        // the signature and then sent.
                        httpContent.LoadIntoBuffer();

                        string keyValue = RestClientUtilities.ComputeKeyValue(hashKeyValue, wcfRestServiceBaseAddress + requestUrl, httpContent.GetLength(), utcTicks);

                        // The Authentication header carries 'keyID:hash', never hashKeyValue
                        // itself, and TimeStamp carries the same utcTicks that were hashed, so a
                        // receiver can rebuild the signed text from the headers, URL and body
                        // length.
                        RestClientUtilities.CreateSecurityHeaders(client, keyID, keyValue, utcTicks);

                        HttpResponseMessage newResponse = client.Post(wcfRestServiceBaseAddress + requestUrl, httpContent);

                        newResponse.EnsureStatusIsSuccessful();
                        newResponse.Content.LoadIntoBuffer();

                        output = newResponse.Content.ReadAsDataContract<VOutput>();
                    }
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // Should zero sized content come into play somehow, this will help avoid the exception
            }
            catch
            {
            }

            return output;
        }

        // Used to execute Put REST operations
        [SuppressMessage("Microsoft.Usage", "CA2234:PassSystemUriObjectsInsteadOfStrings", MessageId = "Microsoft.Http.HttpClient.#Put(System.String,Microsoft.Http.HttpContent)", Justification = "The entity in question for REST services is based on a URI. Creating Uri objects causes exceptions, so they should be avoided.")]
        public static VOutput Put<TInput, VOutput>(string wcfRestServiceBaseAddress, string requestUrl, TInput putParameter)
        {
            var output = default(VOutput);

            try
            {
                using (HttpClient client = new HttpClient(wcfRestServiceBaseAddress))
                {
                    using (HttpContent httpContent = putParameter.CreateDataContract<TInput>())
                    {
                        httpContent.LoadIntoBuffer();
                        HttpResponseMessage newResponse = client.Put(wcfRestServiceBaseAddress + requestUrl, httpContent);

                        newResponse.EnsureStatusIsSuccessful();
                        newResponse.Content.LoadIntoBuffer();

                        output = newResponse.Content.ReadAsDataContract<VOutput>();
                    }
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // Should zero sized content come into play somehow, this will help avoid the exception
            }
            catch
            {
            }

            return output;
        }

        // Used to execute Put REST operations
        [SuppressMessage("Microsoft.Usage", "CA2234:PassSystemUriObjectsInsteadOfStrings", MessageId = "Microsoft.Http.HttpClient.#Put(System.String,Microsoft.Http.HttpContent)", Justification = "The entity in question for REST services is based on a URI. Creating Uri objects causes exceptions, so they should be avoided.")]
        public static VOutput Put<TInput, VOutput>(string wcfRestServiceBaseAddress, string requestUrl, TInput putParameter, long keyID, string hashKeyValue, long utcTicks)
        {
            var output = default(VOutput);

            try
            {
                using (HttpClient client = new HttpClient(wcfRestServiceBaseAddress))
                {
                    using (HttpContent httpContent = putParameter.CreateDataContract<TInput>())
                    {
                        httpContent.LoadIntoBuffer();

                        // Same signing steps as the signed Post: buffer, hash path and query with
                        // body length and ticks, add headers, then send.
                        string keyValue = RestClientUtilities.ComputeKeyValue(hashKeyValue, wcfRestServiceBaseAddress + requestUrl, httpContent.GetLength(), utcTicks);

                        RestClientUtilities.CreateSecurityHeaders(client, keyID, keyValue, utcTicks);

                        HttpResponseMessage newResponse = client.Put(wcfRestServiceBaseAddress + requestUrl, httpContent);

                        newResponse.EnsureStatusIsSuccessful();
                        newResponse.Content.LoadIntoBuffer();

                        output = newResponse.Content.ReadAsDataContract<VOutput>();
                    }
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // Should zero sized content come into play somehow, this will help avoid the exception
            }
            catch
            {
            }

            return output;
        }

        // Gets a return value from the REST service
        [SuppressMessage("Microsoft.Usage", "CA2234:PassSystemUriObjectsInsteadOfStrings", MessageId = "Microsoft.Http.HttpClient.#Get(System.String)", Justification = "The entity in question for REST services is based on a URI. Creating Uri objects causes exceptions, so they should be avoided.")]
        public static TOutput Get<TOutput>(string wcfRestServiceBaseAddress, string requestUrl)
        {
            var output = default(TOutput);

            try
            {
                using (HttpClient client = new HttpClient(wcfRestServiceBaseAddress))
                {
                    HttpResponseMessage response = client.Get(wcfRestServiceBaseAddress + requestUrl);

                    response.EnsureStatusIsSuccessful();
                    response.Content.LoadIntoBuffer();
                    output = response.Content.ReadAsDataContract<TOutput>();
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // Should zero sized content come into play somehow, this will help avoid the exception
            }
            catch
            {
            }
            return output;
        }

        // Gets a return value from the REST service
        [SuppressMessage("Microsoft.Usage", "CA2234:PassSystemUriObjectsInsteadOfStrings", MessageId = "Microsoft.Http.HttpClient.#Get(System.String,System.Net.CookieContainer )", Justification = "The entity in question for REST services is based on a URI. Creating Uri objects causes exceptions, so they should be avoided.")]
        public static TOutput Get<TOutput>(string wcfRestServiceBaseAddress, string requestUrl, long keyID, string hashKeyValue, long utcTicks)
        {
            var output = default(TOutput);

            try
            {
                using (HttpClient client = new HttpClient(wcfRestServiceBaseAddress))
                {
                    // A GET carries no body, so length 0 is signed: path '/svc/items' with ticks
                    // 123 is hashed as '/svc/items0123'.
                    long ContentLength = 0;

                    string keyValue = RestClientUtilities.ComputeKeyValue(hashKeyValue, wcfRestServiceBaseAddress + requestUrl, ContentLength, utcTicks);

                    RestClientUtilities.CreateSecurityHeaders(client, keyID, keyValue, utcTicks);

                    HttpResponseMessage response = client.Get(wcfRestServiceBaseAddress + requestUrl);

                    response.EnsureStatusIsSuccessful();
                    response.Content.LoadIntoBuffer();

                    output = response.Content.ReadAsDataContract<TOutput>();
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // Should zero sized content come into play somehow, this will help avoid the exception
            }
            catch
            {
            }

            return output;
        }

        // Returns a byte array based on hex characters
        public static byte[] ConvertHexStringToByteArray(string hexString)
        {
            byte[] retval;

            int numberOfCharacters = hexString.Length;
            retval = new byte[numberOfCharacters / 2];

            // Reads two characters per byte in base 16, either case: '0aFF' gives {0x0A, 0xFF}. An
            // empty string gives an empty array; an odd length makes the final Substring throw
            // ArgumentOutOfRangeException, and a non-hex pair makes Convert.ToByte throw
            // FormatException.
            for (int i = 0; i < numberOfCharacters; i += 2)
            {
                retval[i / 2] = Convert.ToByte(hexString.Substring(i, 2), 16);
            }

            return retval;
        }
        #endregion
        
        #region Private methods
        #region WebChannelFactory proxy methods
        // Used to create the WebChannelFactory proxy. This is a helper method and will soon be retired.
        private static WebChannelFactory<IRESTService> CreateWebChannelFactory<IRESTService>(string wcfRestServiceBaseAddress)
            where IRESTService : class
        {
            // A base address that cannot be parsed as an absolute URI makes this throw
            // UriFormatException before any factory exists.
            var baseUri = new Uri(wcfRestServiceBaseAddress);

            // MaxReceivedMessageSize of int.MaxValue raises the binding's 65,536-byte default so
            // large replies are accepted; Security mode None sends plain HTTP with no transport or
            // message security.
            var webChannelFactory = new WebChannelFactory<IRESTService>(new WebHttpBinding { Security = { Mode = WebHttpSecurityMode.None }, MaxReceivedMessageSize = int.MaxValue }, baseUri);

            return webChannelFactory;        
        }
        #endregion

        /// <summary>
        /// Chooses the HMAC key: the caller's hashKeyValue when it is non-empty, otherwise the
        /// preshared key from app settings, so null and empty strings both fall back. The result is
        /// the Base64 HMAC-SHA256 of the text built by AuthenticationHelper.StringToBeHashed.
        /// </summary>
        private static string ComputeKeyValue(string hashKeyValue, string requestUrl, long contentLength, long utcTicks)
        {
            string plainText = AuthenticationHelper.StringToBeHashed(requestUrl, contentLength, utcTicks);

            if (!string.IsNullOrEmpty(hashKeyValue))
                return HashManager.GenerateHash(plainText, hashKeyValue);
            else
                return HashManager.GenerateHash(plainText);
        }

        /// <summary>
        /// Sets both headers on the client's default headers, which every request from this client
        /// then carries; each signed overload passes the same utcTicks here and to ComputeKeyValue
        /// so header and hashed text agree.
        /// </summary>
        private static void CreateSecurityHeaders(HttpClient httpClient, long keyID, string keyValue, long utcTicks)
        {
            RestHeadersUtilities.AddAuthenticationHeaderToHttpClient(httpClient, keyID, keyValue);
            RestHeadersUtilities.AddTimeStampHeaderToHttpClient(httpClient, utcTicks);
        }

        #endregion
    }
}
