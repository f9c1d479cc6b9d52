using System;
using Xamarin.Forms;

namespace PetanqueCalendriers.Models.SheetsApi
{
    public class ApiKey
    {
        /// <summary>
        /// One key per platform; any platform other than Android gets the iOS key.
        /// </summary>
        public static string GetApiKey()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                return "YOUR_ANDROID_API_KEY";
            }
            return "YOUR_IOS_API_KEY";
        }

        /// <summary>
        /// Base addresses (scheme and host, no trailing slash) of the app's API, the results site
        /// and sign-in; every address the app calls is one of them followed by its path.
        /// </summary>
        public static string ApiBase => GetBase("https://api.petanquecalendriers.example");
        public static string ResultatsBase => GetBase("https://www.geslico-petanque.fr");
        public static string AuthBase => GetBase("https://calendriers-auth.example");

        /// <summary>
        /// The environment variable PETANQUE_SERVER, read on each call, replaces scheme and host of
        /// all three, e.g. "http://127.0.0.1:5080" serves them all from one local server.
        /// </summary>
        private static string GetBase(string defaultBase)
        {
            string server = Environment.GetEnvironmentVariable("PETANQUE_SERVER");
            if (string.IsNullOrEmpty(server))
            {
                return defaultBase;
            }
            return new Uri(server).GetLeftPart(UriPartial.Authority);
        }
    }
}
