/*
 * Builds the text a request signature is computed over: the URI's path and query, then content
 * length, then UTC ticks, joined without separators ('/a?x=1', 12, 99 gives '/a?x=11299').
 */
using System;

namespace Encore.WcfRestUtilities
{
    public static class AuthenticationHelper
    {
        #region Public Methods

        public static string StringToBeHashed(string uri, long contentLength, long utcTicks)
        {
            Uri serviceUri = new Uri(uri);
            return AuthenticationHelper.StringToBeHashed(serviceUri, contentLength, utcTicks);
        }

        public static string StringToBeHashed(Uri uri, long contentLength, long utcTicks)
        {
            return uri.PathAndQuery + contentLength.ToString() + utcTicks.ToString();
        }

        #endregion
    }
}
