// Stand-in for the sign-in service (a plain one, with one member): /login sends the browser back to
// the callback address with a new code, and /oauth2/token exchanges that code, once, for an
// unsigned ID token holding the member's claims.
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;

namespace PetanqueServer
{
    internal class Connexion
    {
        public const string AvatarPath = "/avatar.png";

        /// <summary>
        /// A 1×1 grey picture for the member's picture claim.
        /// </summary>
        public static readonly byte[] Avatar = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGNYAAAAogCh3I2xzAAAAABJRU5ErkJggg==");

        private readonly string _baseAddress;
        private readonly ConcurrentDictionary<string, bool> _codes = new ConcurrentDictionary<string, bool>();

        public Connexion(string baseAddress)
        {
            _baseAddress = baseAddress;
        }

        /// <summary>
        /// "petanquecalendriers://" gives "petanquecalendriers://?code=…" with a new code.
        /// </summary>
        public string Connecter(string redirectUri)
        {
            string code = Guid.NewGuid().ToString("N");
            _codes[code] = true;
            return redirectUri + (redirectUri.Contains("?") ? "&" : "?") + "code=" + code;
        }

        /// <summary>
        /// The token answer {"id_token": …} for a code given by Connecter and not used yet; null
        /// otherwise.
        /// </summary>
        public string Jeton(string code)
        {
            if (code == null || !_codes.TryRemove(code, out _))
            {
                return null;
            }
            long maintenant = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var claims = new Dictionary<string, object>
            {
                { "sub", "6b1f0c2e-4d7a-4f3b-9e58-21c7a9d04e6f" },
                { "given_name", "Camille" },
                { "family_name", "Roux" },
                { "email", "camille.roux@example.fr" },
                { "cognito:username", "camille.roux" },
                { "picture", _baseAddress + AvatarPath },
                { "token_use", "id" },
                { "iss", _baseAddress },
                { "iat", maintenant },
                { "exp", maintenant + 3600 }
            };
            string jwt = Base64Url("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + Base64Url(JsonConvert.SerializeObject(claims)) + ".";
            return JsonConvert.SerializeObject(new Dictionary<string, string> { { "id_token", jwt } });
        }

        private static string Base64Url(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
