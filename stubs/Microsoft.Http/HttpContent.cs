// Stand-in for the Microsoft.Http client library, which NuGet does not serve: a request or response body held in memory.
using System;

namespace Microsoft.Http
{
    public class HttpContent : IDisposable
    {
        internal HttpContent(byte[] body, string contentType)
        {
            this.Body = body;
            this.ContentType = contentType;
        }

        internal byte[] Body { get; private set; }

        internal string ContentType { get; private set; }

        // The body is always held in memory, so there is nothing more to load
        public void LoadIntoBuffer()
        {
        }

        public long GetLength()
        {
            return this.Body.LongLength;
        }

        public void Dispose()
        {
        }
    }
}
