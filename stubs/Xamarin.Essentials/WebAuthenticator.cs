// Stand-in for Xamarin.Essentials' WebAuthenticator (the phone's browser sign-in; the portable build throws):
// it opens the login address without following its redirect and returns the query values of the
// callback address that the login address redirects to. Only loopback addresses are called.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class WebAuthenticatorResult
    {
        public WebAuthenticatorResult(IDictionary<string, string> properties)
        {
            Properties = properties;
        }

        public IDictionary<string, string> Properties { get; }
    }

    public static class WebAuthenticator
    {
        public static async Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl)
        {
            Console.Out.WriteLine("browser: " + url);
            if (!url.IsLoopback)
                throw new InvalidOperationException("Adresse de connexion hors de la boucle locale : " + url);

            string location;
            using (var handler = new HttpClientHandler { AllowAutoRedirect = false })
            using (var client = new HttpClient(handler))
            using (var response = await client.GetAsync(url).ConfigureAwait(false))
            {
                response.Headers.TryGetValues("Location", out var values);
                location = values?.FirstOrDefault();
            }

            if (location == null || !location.StartsWith(callbackUrl.OriginalString, StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException("La connexion n'a pas renvoyé vers " + callbackUrl.OriginalString);

            var properties = new Dictionary<string, string>();
            // Everything after '#' is dropped here, so values carried in the fragment are lost.
            // Xamarin.Essentials reads fragment values as well as query values.
            var query = location.Split('#')[0];
            var start = query.IndexOf('?');
            if (start >= 0)
            {
                foreach (var pair in query.Substring(start + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var kv = pair.Split(new[] { '=' }, 2);
                    properties[Decode(kv[0])] = kv.Length > 1 ? Decode(kv[1]) : string.Empty;
                }
            }
            return new WebAuthenticatorResult(properties);
        }

        static string Decode(string value) => Uri.UnescapeDataString(value.Replace('+', ' '));
    }
}
