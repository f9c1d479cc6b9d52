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
    }
}
