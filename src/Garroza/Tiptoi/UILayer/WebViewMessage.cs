using System;
using System.Collections.Generic;
using System.Linq;

namespace Garroza.Tiptoi.UILayer {
    /// <summary>
    /// An in-app link, from a marketing tile or the shop page: the action is the link's host and the
    /// parameters its query, e.g. "app://catalog?query=farm&amp;sort=az&amp;age=all".
    /// </summary>
    public class WebViewMessage {
        /// <summary>
        /// NONE marks a plain web page (http or https), which carries no app action.
        /// </summary>
        public enum MessageAction {
            NONE,
            PRODUCT,
            CATALOG,
            SETTINGS,
            TUTORIAL
        }

        private WebViewMessage(MessageAction action, Dictionary<string, string> parameter) {
            Action = action;
            Parameter = parameter;
        }

        public MessageAction Action { get; private set; }

        /// <summary>
        /// The decoded query parameters; a repeated key keeps its last value.
        /// </summary>
        public Dictionary<string, string> Parameter { get; private set; }

        /// <summary>
        /// Throws UriFormatException for an app link whose action is missing or unknown.
        /// </summary>
        public static WebViewMessage FromUri(Uri uri) {
            if (uri == null) {
                throw new ArgumentNullException(nameof(uri));
            }

            var parameter = ParseQuery(uri.Query);
            if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps) {
                return new WebViewMessage(MessageAction.NONE, parameter);
            }

            // "app://product?id=1" names the action as host, "app:product?id=1" as path.
            string actionName = uri.Host;
            if (string.IsNullOrEmpty(actionName)) {
                actionName = uri.AbsolutePath.Trim('/');
            }

            string match = Enum.GetNames(typeof(MessageAction))
                .FirstOrDefault(name => string.Equals(name, actionName, StringComparison.OrdinalIgnoreCase));
            if (match == null || match == nameof(MessageAction.NONE)) {
                throw new UriFormatException("Unknown link action '" + actionName + "' in " + uri);
            }

            return new WebViewMessage((MessageAction) Enum.Parse(typeof(MessageAction), match), parameter);
        }

        private static Dictionary<string, string> ParseQuery(string query) {
            var parameter = new Dictionary<string, string>();
            foreach (string pair in query.TrimStart('?').Split(new[] {'&'}, StringSplitOptions.RemoveEmptyEntries)) {
                int separator = pair.IndexOf('=');
                string key = separator < 0 ? pair : pair.Substring(0, separator);
                string value = separator < 0 ? "" : pair.Substring(separator + 1);
                parameter[Decode(key)] = Decode(value);
            }

            return parameter;
        }

        private static string Decode(string text) {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }
    }
}
