/*
 * Shows a list of competition results on a tabbed page. The constructor titles the page with the
 * competition's club and short date, or with a "no results" title when the list is empty, and
 * keeps the results. OnAppearing later sends an analytics event and binds the results, but only if
 * there are any. Tapping an item opens a ConcoursPage, and a static matcher tests search text
 * against an event and its competition.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfCalendar.XForms;
using HtmlAgilityPack;
using System.Linq;
using Xamarin.Essentials;
using Newtonsoft.Json;
using PetanqueCalendriers.Geslico;

namespace PetanqueCalendriers.Views
{
    [DesignTimeVisible(false)]
    public partial class ResultatsPage : TabbedPage
    {
        private string _departementsAvecLimitrophes ;
        private string _pays ;
        private List<ConcoursResultat> _resultats;
        public ResultatsPage(Concours concours, List<ConcoursResultat> resultats)
        {
            InitializeComponent();
           // The results list must not be null, because Count is read without a check.
           if (resultats.Count == 0)
           {
               Title = "Pas de résultats";
           }
           else
           {
               Title = concours.Club.ToUpper() + " le "+concours.DateCourteFrench;
           }
           
            _resultats = resultats;

        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                AnalyticsHelper.SendEventAnalytics("Affichage_ResultatsPage");
               
                if (_resultats.Count > 0)
                {
                    // With an empty list the binding context is never set, so nothing is bound.
                    BindingContext = _resultats;
                }
            }
            catch (Exception e)
            {
                // The method is async void, so errors from analytics or binding have to be handled
                // here; the title changes only after the alert is closed.
                await DisplayAlert("Alert", "Erreur sur le chargement du calendrier : " + e.Message, "OK");
                Title = "Erreur de chargement du calendrier";
            }

           
        }

        public void SetTitle(string title)
        {
           
            Title = title;
        }

        private void ListView_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            // The tapped item must be a CalendarInlineEvent whose BindingContext is a Concours.
            var c = (e.Item as CalendarInlineEvent).BindingContext as Concours;
            Navigation.PushAsync(new ConcoursPage(c));
        }

        private static bool CorrespondRecherche(string searchText, CalendarInlineEvent ev)
        {
            var contactsCorrespond = false;
            var detailsCorrespond = false;
            var localisationCorrespond = false;
           
            var c = (ev.BindingContext as Concours);

            // The subject matches either as it is, ignoring case, or after è, é and ê become e on
            // both sides, so "fete" matches "Fête".
            var libelleCorrespond = (ev.Subject.ToUpper().Contains(searchText.ToUpper()) || ev.Subject.Replace("è", "e").Replace("é","e").Replace("ê","e").ToUpper().Contains(searchText.Replace("è", "e").Replace("é", "e").Replace("ê", "e").ToUpper()));

            // Details, contacts and address ignore case but not accents, and a null field counts
            // as no match.
            if (c.Détails != null)
            {
                detailsCorrespond = c.Détails.ToUpper().Contains(searchText.ToUpper());
            }

            if (c.Contacts != null)
            {
                contactsCorrespond = c.Contacts.ToUpper().Contains(searchText.ToUpper());
            }

            if (c.Adresse != null)
            {
                localisationCorrespond = c.Adresse.ToUpper().Contains(searchText.ToUpper());
            }
           
            return libelleCorrespond || detailsCorrespond || contactsCorrespond || localisationCorrespond;
        }
    }
}
