/*
 * Signs a user in through a hosted login page. Login opens AuthBase/login in the web authenticator
 * to get an authorization code, then posts it to AuthBase/oauth2/token. It decodes the id_token
 * from the response and builds CurrentUser from its claims. The static code-flow fields are shared
 * by every instance, and _secondTime lets a failed login retry the whole flow once.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

using Xamarin.Essentials;
using System.IdentityModel.Tokens.Jwt;
using Xamarin.Forms;
using System.Windows.Input;

namespace PetanqueCalendriers.ViewModels.SocialLogin
{
    internal class NetworkAuthData
    {
        public object Email { get; set; }
        public string Name { get; set; }
        public object Id { get; set; }
    }

    public class SocialLoginViewModel
    {
        public ICommand OnLoginCommand { get; set; }
        public UserProfile CurrentUser { get; set; }
        bool _secondTime = false;

        public SocialLoginViewModel()
        {
            // The command starts a login with no completion callback.
            OnLoginCommand = new Command(async () => await Login(null));
        }

        const string _clientId = "YOUR_CLIENT_ID";// Enserez votre ClientId
        public bool IsConnected { get; set; }

        public async Task Login(Action action)
        {
            try
            {
                // An already connected view model does nothing, and the callback is not invoked
                // either.
                if (!IsConnected)
                {
                    string authorizationCode = await GetAuthorizationCode();

                    string result = await GetUserPoolToken(authorizationCode);

                    dynamic payload = GetIdTokenInformations(result);

                    // These claims are read without a presence check, so a missing one throws and
                    // sends the flow to the retry below. The picture claim is optional and stays
                    // empty when absent.
                    string sub = payload["sub"].ToString();
                    string prenom = payload["given_name"].ToString();
                    string nom = payload["family_name"].ToString();
                    string email = payload["email"].ToString();
                    string picturelink = string.Empty;
                    if (payload.ContainsKey("picture"))
                    {
                        picturelink = GetUrlFromPicture(payload["picture"].ToString());
                    }
                    string userName = payload["cognito:username"].ToString();

                    CurrentUser = new UserProfile(sub, prenom, nom, email, picturelink, userName);

                    IsConnected = true;
                    action?.Invoke();
                }
            }
            catch (Exception)
            {
                // The first failure retries the full flow, which opens the login page again. A
                // failure in that retry is caught inside it because _secondTime is set, so Login
                // returns without throwing and the flag is reset for the next login.
                if (!_secondTime)
                {
                    try
                    {
                        _secondTime = true;
                        await Login(action);
                        _secondTime = false;
                    }
                    catch (Exception)
                    {
                        IsConnected = false;
                    }
                }
            }
        }
        string GetUrlFromPicture(string picture)
        {
            // Handles a picture claim that wraps a JSON object in a data key: {"data":{"url":"U"}}
            // is cut to {"url":"U"} and U is returned. Any other value is returned unchanged.
            if (picture.Contains("data\":"))
            {
                picture = picture.Replace("{\"data\":", "").Replace("}}", "}");
                var pictureDico = JsonConvert.DeserializeObject<Dictionary<string, string>>(picture);
                picture = pictureDico["url"];
            }

            return picture;
        }

        static JwtPayload GetIdTokenInformations(string result)
        {
            // The token response is read as a flat map of strings. Without an id_token entry, as
            // in an error body, the lookup throws and Login retries.
            var oJson = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);

            JwtSecurityToken token = new JwtSecurityToken(oJson["id_token"]);

            return token.Payload;
        }

        /// <summary>
        /// Exchanges the code at the token endpoint; the redirect URI must match the one used for
        /// the login page. The raw response body is returned even on an error status. The app is a
        /// public client: it names itself by client_id and ships no client secret.
        /// </summary>
        static async Task<string> GetUserPoolToken(string authorizationCode)
        {
            string cognitoIDPEndpoint = PetanqueCalendriers.Models.SheetsApi.ApiKey.AuthBase + "/oauth2/token";
            List<KeyValuePair<string, string>> value = new List<KeyValuePair<string, string>>();
            value.Add(new KeyValuePair<string, string>("code", authorizationCode));
            value.Add(new KeyValuePair<string, string>("grant_type", "authorization_code"));
            value.Add(new KeyValuePair<string, string>("client_id", _clientId));
            value.Add(new KeyValuePair<string, string>("redirect_uri", "petanquecalendriers://"));

            using HttpClient client = new HttpClient();
            using var requestMessage = new HttpRequestMessage(HttpMethod.Post, cognitoIDPEndpoint)
            {
                Content = new FormUrlEncodedContent(value)
            };

            using var responseMessage = await client.SendAsync(requestMessage);

            var jsonContent = await responseMessage.Content.ReadAsStringAsync();

            return jsonContent;
        }

        static bool _isAuthorizingCode = false;
        static string _authorizationCode = "";
        static async Task<string> GetAuthorizationCode()
        {
            // A call made while another authorization is open does not wait. It returns the code
            // stored so far, which may be empty or left from an earlier login.
            if (!_isAuthorizingCode)
            {
                _isAuthorizingCode = true;
                WebAuthenticatorResult result;

                string url = $"{PetanqueCalendriers.Models.SheetsApi.ApiKey.AuthBase}/login?" +
                    $"response_type=code&client_id={_clientId}&redirect_uri=petanquecalendriers://";
                var authUrl = new Uri(url);
                var callbackUrl = new Uri("petanquecalendriers://");

                try
                {
                    result = await WebAuthenticator.AuthenticateAsync(authUrl, callbackUrl);

                    // A null result stores a null code. A result without a code property throws,
                    // and the previous code then stays stored.
                    var authorizationCode = result?.Properties["code"];

                    _authorizationCode = authorizationCode;
                }
                finally
                {
                    // Cleared when the login page fails or is cancelled too, so the next login
                    // opens it again.
                    _isAuthorizingCode = false;
                }
            }
            return _authorizationCode;
        }
    }
}
