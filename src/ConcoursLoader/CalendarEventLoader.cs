/*
 * Builds Syncfusion calendar event collections from competitions fetched per department. The first
 * overload keeps the last collection in static fields and refetches only when the department list
 * or country in Settings has changed, or when reload is true. A static flag is polled so that a
 * concurrent caller waits for the running load and then receives the cached result. The second
 * overload fetches each department in turn, reports progress through setTitle, and turns each
 * competition into an inline event colored by HasData. Unless national is true, it also refills
 * MainViewModel.AllConcours.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syncfusion.SfCalendar.XForms;
using PetanqueCalendriers.Models;
using Xamarin.Forms;
using static PetanqueCalendriers.Views.MainPage;

namespace PetanqueCalendriers.ConcoursLoader
{
    public class CalendarEventLoader
    {
        /// <summary>
        /// Settings values used for the cached collection; a mismatch with the current Settings
        /// triggers a refetch.
        /// </summary>
        private static string _departementsAvecLimitrophes;
        private static string _pays;
        /// <summary>
        /// Shared result returned to every caller until the next refetch.
        /// </summary>
        private static CalendarEventCollection _lastCalendarEvents;
        /// <summary>
        /// Set only for the duration of a fetch, so callers arriving meanwhile wait instead of
        /// starting a second load.
        /// </summary>
        private static bool _isLoading;

        public static async Task<CalendarEventCollection> GetCalendarEventCollection(Action<string> setTitle, bool reload)
        {
            // Polls once per second rather than awaiting the running load directly.
            while (_isLoading)
            {
                await Task.Delay(1000);
            }

            // Uses a non-short-circuit OR, so both settings are compared; reload forces a refetch
            // even when nothing changed.
            if ((_departementsAvecLimitrophes != Settings.Instance.DepartmentsListAsOneString || _pays != Settings.Instance.Pays) | reload)
            {
                _isLoading = true;
                // The keys are stored before the fetch, so a call arriving after the flag clears
                // compares against the new values.
                _departementsAvecLimitrophes = Settings.Instance.DepartmentsListAsOneString;
                _pays = Settings.Instance.Pays;
                try
                {
                    _lastCalendarEvents = await GetCalendarEventCollection(Settings.Instance.SelectedDepartmentsList, setTitle, false);
                }
                finally
                {
                    // Cleared when loading throws too, or later calls would wait forever.
                    _isLoading = false;
                }
            }
            return _lastCalendarEvents;
        }

        public static async Task<CalendarEventCollection> GetCalendarEventCollection(List<string> selectedDepartements, Action<string> setTitle, bool national)
        {
            if (!national)
            {
                // National loads leave AllConcours as it is; other loads rebuild it from scratch,
                // so it ends up holding exactly the departments fetched below.
                MainViewModel.AllConcours.Clear();
            }

            CalendarEventCollection calendarInlineEvents = new CalendarEventCollection();
            foreach (string departement in selectedDepartements)
            {
                setTitle("Chargement " + departement + " ...");
                // Departments are fetched one after another, so the title always names the
                // department currently loading; the discipline is fixed and the country comes from
                // Settings.
                List<Concours> con = await ConcoursFactory.GetConcoursForDepartment("Petanque", departement, Settings.Instance.Pays);
                AddEventsFromConcours(calendarInlineEvents, con);

                if (!national)
                {
                    foreach (Concours c in con)
                    {
                        MainViewModel.AllConcours.Add(c);
                    }
                }
            }

            return calendarInlineEvents;
        }

        /// <summary>
        /// Converts an already loaded list without any network call or change to AllConcours.
        /// </summary>
        public static CalendarEventCollection GetCalendarEventCollectionFromConcours(List<Concours> concoursListe)
        {
            CalendarEventCollection calendarInlineEvents = new CalendarEventCollection();
            foreach (Concours concours in concoursListe)
            {
                CalendarInlineEvent calendarInlineEvent = CreateCalendarInlineEventFromConcours(concours);
                calendarInlineEvents.Add(calendarInlineEvent);
            }

            return calendarInlineEvents;
        }

        private static void AddEventsFromConcours(CalendarEventCollection calendarInlineEvents, List<Concours> concoursListe)
        {

            foreach (Concours concours in concoursListe)
            {
                CalendarInlineEvent calendarInlineEvent = CreateCalendarInlineEventFromConcours(concours);
                calendarInlineEvents.Add(calendarInlineEvent);
            }
        }

        private static CalendarInlineEvent CreateCalendarInlineEventFromConcours(Concours concours)
        {
            return new CalendarInlineEvent
            {
                StartTime = concours.StartTime,
                EndTime = concours.EndTime,
                Subject = concours.Subject,
                BindingContext = concours,
                Color = GetColor(concours)
            };
        }

        /// <summary>
        /// Blue marks a competition without data (HasData false); every other competition is red.
        /// </summary>
        private static Color GetColor(Concours concours)
        {
            if (!concours.HasData)
            {
                return Color.Blue;
            }
            return Color.Red;
        }
    }
}
