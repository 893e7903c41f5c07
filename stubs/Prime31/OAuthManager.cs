// Stand-in for the Prime31 plugin: OAuthManager, the OAuth 1.0a request signer (HMAC-SHA1 Authorization header). Written for this project from how the game's scripts call it.
//
// The header is built as RFC 5849 describes: the signature covers the request method, the URL
// without its query, the URL's query parameters and the oauth_* parameters. Form-body parameters
// are not passed to generateAuthzHeader, so they are not signed. The optional oauth_version is
// left out (RFC 5849 section 3.1), as in the RFC's own example.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace Prime31
{
    public class OAuthManager
    {
        private readonly string _consumerKey;
        private readonly string _consumerSecret;
        private readonly string _token;
        private readonly string _tokenSecret;

        /// <summary>Null or empty token/tokenSecret mean "no token" (two-legged signing).</summary>
        public OAuthManager(string consumerKey, string consumerSecret, string token, string tokenSecret)
        {
            _consumerKey = consumerKey ?? string.Empty;
            _consumerSecret = consumerSecret ?? string.Empty;
            _token = token ?? string.Empty;
            _tokenSecret = tokenSecret ?? string.Empty;
        }

        /// <summary>
        /// Returns the value for an "Authorization" header signing a request of <paramref name="method"/>
        /// (e.g. "POST") to the absolute <paramref name="uri"/> (query included), with a fresh nonce and
        /// the current time: <c>OAuth oauth_consumer_key="...", oauth_nonce="...", oauth_signature="...", oauth_signature_method="HMAC-SHA1", oauth_timestamp="..."[, oauth_token="..."]</c>.
        /// </summary>
        public string generateAuthzHeader(string uri, string method)
        {
            var nonceBytes = new byte[16];
            RandomNumberGenerator.Fill(nonceBytes);
            string nonce = Convert.ToHexString(nonceBytes).ToLowerInvariant();
            string timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture);
            return generateAuthzHeader(uri, method, nonce, timestamp);
        }

        // Same as above with a given nonce and timestamp (kept separate so it can be checked against fixed values).
        internal string generateAuthzHeader(string uri, string method, string nonce, string timestamp)
        {
            if (uri == null)
                throw new ArgumentNullException("uri");
            if (string.IsNullOrEmpty(method))
                throw new ArgumentException("An HTTP method is required.", "method");

            var target = new Uri(uri, UriKind.Absolute);

            var oauthParams = new List<KeyValuePair<string, string>>();
            oauthParams.Add(new KeyValuePair<string, string>("oauth_consumer_key", _consumerKey));
            oauthParams.Add(new KeyValuePair<string, string>("oauth_nonce", nonce));
            oauthParams.Add(new KeyValuePair<string, string>("oauth_signature_method", "HMAC-SHA1"));
            oauthParams.Add(new KeyValuePair<string, string>("oauth_timestamp", timestamp));
            if (_token.Length > 0)
                oauthParams.Add(new KeyValuePair<string, string>("oauth_token", _token));

            var signed = new List<KeyValuePair<string, string>>(oauthParams);
            signed.AddRange(ParseQuery(target.Query));

            string baseString = method.ToUpperInvariant() + "&" + Encode(BaseUri(target)) + "&" + Encode(NormalizeParameters(signed));
            string key = Encode(_consumerSecret) + "&" + Encode(_tokenSecret);

            string signature = Convert.ToBase64String(
                HMACSHA1.HashData(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(baseString)));

            oauthParams.Add(new KeyValuePair<string, string>("oauth_signature", signature));
            oauthParams.Sort((a, b) => string.CompareOrdinal(a.Key, b.Key));

            var header = new StringBuilder("OAuth ");
            for (int i = 0; i < oauthParams.Count; i++)
            {
                if (i > 0)
                    header.Append(", ");
                header.Append(Encode(oauthParams[i].Key)).Append("=\"").Append(Encode(oauthParams[i].Value)).Append('"');
            }
            return header.ToString();
        }

        // scheme://host[:port]/path, scheme and host lower-case, default port left out, no query or fragment.
        private static string BaseUri(Uri target)
        {
            var sb = new StringBuilder();
            sb.Append(target.Scheme.ToLowerInvariant()).Append("://").Append(target.Host.ToLowerInvariant());
            if (!target.IsDefaultPort)
                sb.Append(':').Append(target.Port.ToString(CultureInfo.InvariantCulture));
            sb.Append(string.IsNullOrEmpty(target.AbsolutePath) ? "/" : target.AbsolutePath);
            return sb.ToString();
        }

        // The query as name/value pairs, decoded as a form would be ('+' is a space).
        private static List<KeyValuePair<string, string>> ParseQuery(string query)
        {
            var result = new List<KeyValuePair<string, string>>();
            if (string.IsNullOrEmpty(query))
                return result;
            if (query[0] == '?')
                query = query.Substring(1);

            foreach (string part in query.Split('&'))
            {
                if (part.Length == 0)
                    continue;
                int eq = part.IndexOf('=');
                string name = eq < 0 ? part : part.Substring(0, eq);
                string value = eq < 0 ? string.Empty : part.Substring(eq + 1);
                result.Add(new KeyValuePair<string, string>(FormDecode(name), FormDecode(value)));
            }
            return result;
        }

        private static string FormDecode(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        private static string NormalizeParameters(List<KeyValuePair<string, string>> parameters)
        {
            var encoded = new List<KeyValuePair<string, string>>(parameters.Count);
            foreach (KeyValuePair<string, string> p in parameters)
                encoded.Add(new KeyValuePair<string, string>(Encode(p.Key), Encode(p.Value)));

            encoded.Sort((a, b) =>
            {
                int byName = string.CompareOrdinal(a.Key, b.Key);
                return byName != 0 ? byName : string.CompareOrdinal(a.Value, b.Value);
            });

            var sb = new StringBuilder();
            for (int i = 0; i < encoded.Count; i++)
            {
                if (i > 0)
                    sb.Append('&');
                sb.Append(encoded[i].Key).Append('=').Append(encoded[i].Value);
            }
            return sb.ToString();
        }

        // RFC 3986 percent-encoding of the UTF-8 bytes: only A-Z a-z 0-9 - . _ ~ are left as they are.
        private static string Encode(string s)
        {
            if (string.IsNullOrEmpty(s))
                return string.Empty;

            var sb = new StringBuilder(s.Length);
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                bool unreserved = (b >= 'A' && b <= 'Z') || (b >= 'a' && b <= 'z') || (b >= '0' && b <= '9') ||
                                  b == '-' || b == '.' || b == '_' || b == '~';
                if (unreserved)
                    sb.Append((char)b);
                else
                    sb.Append('%').Append(b.ToString("X2", CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }
    }
}
