// Stand-in for Plugin.LocalNotification (not served here), the phone's notification centre:
// it keeps the scheduled notifications by id and says what it schedules and cancels.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Plugin.LocalNotification
{
    public class NotificationRequestSchedule
    {
        public DateTime NotifyTime { get; set; }
    }

    public class NotificationRequest
    {
        public int NotificationId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string ReturningData { get; set; }

        public NotificationRequestSchedule Schedule { get; set; }
    }

    public class NotificationCenter
    {
        readonly Dictionary<int, NotificationRequest> _scheduled = new Dictionary<int, NotificationRequest>();

        NotificationCenter()
        {
            Scheduled = new ReadOnlyDictionary<int, NotificationRequest>(_scheduled);
        }

        public static NotificationCenter Current { get; } = new NotificationCenter();

        public IReadOnlyDictionary<int, NotificationRequest> Scheduled { get; }

        /// <summary>
        /// Unlike the plugin, which hands the request to the phone's notification system, this stub
        /// only stores it by id and prints it.
        /// </summary>
        public void Show(NotificationRequest request)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            _scheduled[request.NotificationId] = request;
            Console.Out.WriteLine("notification: programmée #" + request.NotificationId + " le "
                + request.Schedule.NotifyTime.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture)
                + " « " + request.Title + " »");
        }

        public void Cancel(params int[] ids)
        {
            foreach (var id in ids)
            {
                _scheduled.Remove(id);
                Console.Out.WriteLine("notification: annulée #" + id);
            }
        }
    }
}
