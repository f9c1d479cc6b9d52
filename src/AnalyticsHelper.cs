using Xamarin.Forms;

namespace PetanqueCalendriers
{
    /// <summary>
    /// Sends analytics events through the platform's IFirebaseAnalytics.
    /// </summary>
    public static class AnalyticsHelper
    {
        public static void SendEventAnalytics(string eventId)
        {
            // Nothing is sent when the platform registered no analytics service.
            DependencyService.Get<IFirebaseAnalytics>()?.SendEvent(eventId);
        }
    }
}
