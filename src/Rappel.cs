/*
 * Represents one reminder for a competition as a date-time, a separate time of day and an enabled
 * flag. Each setter keeps _date and _hour in step, then hands the owning competition to
 * NotificationsHelper.RecordConcoursNotifications; Enabled also makes the competition refresh its
 * HasRappel flags. The owner link is excluded from JSON, and Concours re-links it after reading
 * saved reminders.
 */
using Newtonsoft.Json;
using PetanqueCalendriers.Notifications;
using System;

namespace PetanqueCalendriers
{
    public class Rappel
    {
        private bool _enabled;
        private TimeSpan _hour;
        private DateTime _date;

        public Rappel(Concours concours, DateTime date, bool enabled)
        {
            _date = date;
            _hour = date.TimeOfDay;
            _enabled = enabled;
            this.Concours = concours;
        }

        /// <summary>
        /// Without an owner the setters only update the fields and record no notifications.
        /// </summary>
        [JsonIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        public Concours Concours { get; set; }

        public DateTime Date
        {
            get
            {
                return _date;
            }
            set
            {
                // Keeps the reminder's hour: a DatePicker gives the new day at midnight.
                _date = value.Date + _hour;
                if (this.Concours != null)
                {
                    NotificationsHelper.RecordConcoursNotifications(this.Concours);
                }
            }
        }

        public TimeSpan Hour
        {
            get
            {
                return _hour;
            }
            set
            {
                _hour = value;
                // Seconds are dropped, e.g. 20:30:45 applied to a reminder on the 14th gives
                // 20:30:00 on the 14th.
                _date = new DateTime(_date.Year, _date.Month, _date.Day, _hour.Hours, _hour.Minutes, 0);
                if (this.Concours != null)
                {
                    NotificationsHelper.RecordConcoursNotifications(this.Concours);
                }
            }
        }

        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
                if (this.Concours != null)
                {
                    NotificationsHelper.RecordConcoursNotifications(this.Concours);
                    this.Concours.NotifyHasRappelChanged();
                }
            }
        }
    }
}
