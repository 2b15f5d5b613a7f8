// Replacement for OkHttp's HttpUrl (Square.OkHttp3), which is not served for net10.0: the parsing
// the app calls, done for real through System.Uri.
using System;

namespace Square.OkHttp3
{
    public sealed class HttpUrl
    {
        readonly Uri uri;
        HttpUrl(Uri uri) => this.uri = uri;

        /// <summary>Null for anything but a well-formed http or https URL.</summary>
        public static HttpUrl Parse(string url) =>
            Uri.TryCreate(url, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                ? new HttpUrl(uri) : null;

        /// <summary>The host in lower case, an international name in its ASCII form.</summary>
        public string Host() => uri.IdnHost.ToLowerInvariant();
    }
}
