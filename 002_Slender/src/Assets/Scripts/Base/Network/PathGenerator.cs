/*
 * Builds request addresses by joining a base address, a path and an optional query string made of
 * key=value pairs.
 */
using System.Linq;
using System.Text;
using System.Collections.Generic;

namespace Assets.Scripts.Base.Network
{
    static class PathGenerator
    {
        public const string BaseUri = "http://203.0.113.10:80/";

        public static string Path(string additionalUri)
        {
            return BaseUri + additionalUri;
        }

        public static string Path(string additionalUri, Dictionary<string, string> parameters)
        {
            return Path(BaseUri, additionalUri, parameters);
        }

        public static string Path(string baseUri, string additionalUri, Dictionary<string, string> parameters)
        {
            var path = new StringBuilder(baseUri);
            path.Append(additionalUri);

            // The first pair gets a '?' in front and each later pair an '&', so path a with {x:1,
            // y:2} gives base + "a?x=1&y=2". Keys and values are appended as given, and an empty
            // dictionary adds no query.
            for (int i = 0; i < parameters.Count; i++)
            {
                if (i == 0)
                    path.Append('?');
                else
                    path.Append('&');

                path.Append(parameters.ElementAt(i).Key);
                path.Append('=');
                path.Append(parameters.ElementAt(i).Value);
            }

            return path.ToString();
        }
    }
}
