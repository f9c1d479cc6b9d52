using Plugin.LocalNotification;
using System;
using Xamarin.Forms;

namespace PetanqueCalendriers.Notifications
{
    public class NotificationsHelper
    {
        /// <summary>
        /// Schedules a local notification only on Android and iOS; other platforms ignore the call.
        /// </summary>
        public static void RecordNotification(int id, string title, string description, string dataToReturn, DateTime date)
        {
            if( Device.RuntimePlatform == "Android" || Device.RuntimePlatform == "iOS")
            {
                var notification = new NotificationRequest
                    {
                        NotificationId = id,
                        Title = title,
                        Description = description,
                        ReturningData = dataToReturn, // Returning data when tapped on notification.
                        Schedule = new NotificationRequestSchedule
                        {
                            NotifyTime = date // Used for Scheduling local notification, if not specified notification will show immediately.
                        }
                    };
            
                NotificationCenter.Current.Show(notification);
            }
        }

        /// <summary>
        /// Ids are the contest's IntId plus a counter over enabled reminders, so contests whose
        /// IntIds are close together can share ids.
        /// </summary>
        public static void RecordConcoursNotifications(Concours concours)
        {
            CancelConcoursNotifications(concours);
            int i = 0;
            string message = "N'oubliez pas votre concours " + concours.DateLongFrench + " à " + concours.StartTime.ToString("HH:mm");
            foreach(Rappel r in concours.Rappels)
            {
                if(r.Enabled)
                {
                    RecordNotification(concours.IntId + i, "Alerte Concours " + concours.Club, message, "Dummy data", r.Date);
                    i++;
                }
            }
        }

        /// <summary>
        /// Cancels every id the reminders may hold (IntId + 0 to the reminder count - 1), so an id
        /// recorded for a reminder that is now disabled is cancelled too.
        /// </summary>
        public static void CancelConcoursNotifications(Concours concours)
        {
            if (Device.RuntimePlatform == "Android" || Device.RuntimePlatform == "iOS")
            {
                int i = 0;
                foreach (Rappel r in concours.Rappels)
                {
                    NotificationCenter.Current.Cancel(concours.IntId + i);
                    i++;
                }
            }
            
        }
    }
}
