// Stand-in for the Microsoft.Http client library, which NuGet does not serve: only the members that
// Encore.WcfRestUtilities calls, sending real HTTP requests through System.Net.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Microsoft.Http
{
    public class HttpClient : IDisposable
    {
        private readonly Uri baseAddress;

        public HttpClient(string baseAddress)
        {
            this.baseAddress = new Uri(baseAddress);
            this.DefaultHeaders = new Dictionary<string, string>();
        }

        // Sent with every request
        public Dictionary<string, string> DefaultHeaders { get; private set; }

        public HttpResponseMessage Get(string uri)
        {
            return this.Send("GET", uri, null);
        }

        public HttpResponseMessage Post(string uri, HttpContent content)
        {
            return this.Send("POST", uri, content);
        }

        public HttpResponseMessage Put(string uri, HttpContent content)
        {
            return this.Send("PUT", uri, content);
        }

        public void Dispose()
        {
        }

        // A relative uri is resolved against the base address; an absolute one is taken as it is
        private HttpResponseMessage Send(string method, string uri, HttpContent content)
        {
            var request = (HttpWebRequest)WebRequest.Create(new Uri(this.baseAddress, uri));
            request.Method = method;

            foreach (KeyValuePair<string, string> header in this.DefaultHeaders)
                request.Headers[header.Key] = header.Value;

            if (content != null)
            {
                request.ContentType = content.ContentType;
                request.ContentLength = content.Body.Length;

                using (Stream requestStream = request.GetRequestStream())
                    requestStream.Write(content.Body, 0, content.Body.Length);
            }

            HttpWebResponse response;

            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException exception) when (exception.Response != null)
            {
                // A status that is not a success still carries its response
                response = (HttpWebResponse)exception.Response;
            }

            using (response)
            using (var body = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(body);
                return new HttpResponseMessage(response.StatusCode, new HttpContent(body.ToArray(), response.ContentType));
            }
        }
    }
}
