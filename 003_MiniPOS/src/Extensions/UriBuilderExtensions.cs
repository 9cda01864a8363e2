/*
 * UriBuilder and query-string helpers: one appends a path segment, and the other builds a
 * URL-encoded query from a NameValueCollection.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Web;

namespace MiniPOS.Extensions
{
    public static class UriBuilderExtensions
    {
        internal static void AppendToPath(this UriBuilder builder, string pathToAdd)
        {
            // Path.Combine uses the platform directory separator, so "/api" plus "orders" gives
            // "/api/orders" where that separator is '/'. A rooted pathToAdd replaces the existing
            // path entirely.
            string combinedPath = Path.Combine(builder.Path, pathToAdd);
            builder.Path = combinedPath;
        }

        /// <summary>
        /// A null source gives an empty string, and an empty collection gives "?" alone. With
        /// removeEmptyEntries, {a: "1", ""} and {b: ""} give "?a=1": keys with no non-empty value
        /// are dropped, and so are empty values.
        /// </summary>
        static string ToQueryString(this NameValueCollection source, bool removeEmptyEntries)
        {
            if (source == null)
                return string.Empty;

            return "?" + string.Join("&", source.AllKeys
                .Where(key => !removeEmptyEntries || source.GetValues(key).Any(value => !string.IsNullOrEmpty(value)))
                .SelectMany(key => source.GetValues(key)
                    .Where(value => !removeEmptyEntries || !string.IsNullOrEmpty(value))
                    .Select(value => string.Format("{0}={1}", HttpUtility.UrlEncode(key), value != null ? HttpUtility.UrlEncode(value) : string.Empty)))
                .ToArray());
        }
    }
}
