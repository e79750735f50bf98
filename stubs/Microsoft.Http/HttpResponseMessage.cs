// Stand-in for the Microsoft.Http client library, which NuGet does not serve: the status and body of a response.
using System;
using System.Net;

namespace Microsoft.Http
{
    public class HttpResponseMessage
    {
        public HttpResponseMessage(HttpStatusCode statusCode, HttpContent content)
        {
            this.StatusCode = statusCode;
            this.Content = content;
        }

        private HttpStatusCode StatusCode { get; set; }

        public HttpContent Content { get; private set; }

        public void EnsureStatusIsSuccessful()
        {
            if ((int)this.StatusCode < 200 || (int)this.StatusCode > 299)
                throw new InvalidOperationException("The response status " + (int)this.StatusCode + " " + this.StatusCode + " is not a success.");
        }
    }
}
