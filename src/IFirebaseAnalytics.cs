/*
 * Declares an analytics sink that records named events, either bare, with one string parameter, or
 * with a dictionary of string parameters.
 */
using System.Collections.Generic;

namespace PetanqueCalendriers
{
    public interface IFirebaseAnalytics
    {
        void SendEvent(string eventId);
        void SendEvent(string eventId, string paramName, string value);
        void SendEvent(string eventId, IDictionary<string, string> parameters);
    }
}
