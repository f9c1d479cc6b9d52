/*
 * Models one competition: its listing fields, five reminders, and the user's own data (notes,
 * partners, interest, participation) merged back from stored JSON. The main constructor fills the
 * listing fields, derives EndTime and Subject, builds default reminders, then looks up Key in
 * Settings.Instance.MesConcours. On a match it overwrites the user fields, IntId and Rappels with
 * the stored copy. Interesse, Participe, HasRappel and their negations all read false once EndTime
 * has passed, and a reminder's Enabled setter calls NotifyHasRappelChanged so bound views re-read
 * the flags. A static helper returns a department code followed by its neighbouring codes.
 */
using Newtonsoft.Json;
using PetanqueCalendriers.Models;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;

namespace PetanqueCalendriers
{
    public class Concours : PetanqueCalendriers.ViewModels.BaseViewModel
    {
        /// <summary>
        /// Raw flags behind Interesse and Participe; the getters mask them after EndTime, but the
        /// raw values are kept unchanged in memory.
        /// </summary>
        private bool _interesse;
        private bool _participe;
        private static readonly Random _random = new Random();

        /// <summary>
        /// Json.NET uses this constructor when it reads a stored competition; it runs neither
        /// InitRappels nor the settings lookup, so Rappels stays null until the JSON fills it.
        /// </summary>
        public Concours()
        {

        }

        /// <summary>
        /// departement must not be null, because its Length is read first; the other text arguments
        /// may be null, since GetSubject, Key and EstPasAnnulé all tolerate null.
        /// </summary>
        public Concours(string departement, DateTime startTime, DateTime? endTime, string club, string categorie, string type, string adresse, string détails, string contacts, string annulé)
        {
            if (departement.Length > 3)
            {
                // Codes longer than three characters are cut to three plus a dot, e.g. "Nationale"
                // becomes "Nat.", which ClubAvecDepartement recognizes; "971" is kept whole.
                this.Departement = departement.Substring(0, 3) + ".";
            }
            else
            {
                this.Departement = departement;
            }
            this.StartTime = startTime;
            this.Club = club;
            // Without an end time the competition ends at 23:00 on its start day; that value
            // bounds every flag that tests DateTime.Now < EndTime and is part of Key.
            if (endTime == null)
                this.EndTime = new DateTime(this.StartTime.Year, this.StartTime.Month, this.StartTime.Day, 23, 0, 0);
            else
                this.EndTime = endTime.Value;
            this.Categorie = categorie;
            this.Type = type;
            this.Adresse = adresse;
            this.Détails = détails;
            this.Contacts = contacts;
            this.Annulé = annulé;


            // Must run after Type and Categorie are assigned, since GetSubject reads them; later
            // changes to either do not update Subject.
            this.Subject = GetSubject();

            // Temporary id; it is replaced by the stored IntId when saved data exists, so a saved
            // competition keeps the same id. One shared Random, so competitions built in a quick
            // loop do not share a time seed and an id.
            this.IntId = _random.Next(int.MaxValue);

            // Builds the five default reminders from StartTime, which must already be set; they
            // stay unless saved data replaces them just below.
            InitRappels();


            try
            {
                // Key joins Departement, EndTime, Club and Type, so all four must be assigned
                // before this lookup; a competition whose club or type text changes no longer
                // finds its saved entry.
                if (Settings.Instance.MesConcours.TryGetValue(Key, out string valueFromConfig))
                {
                    // The stored copy is rebuilt through the parameterless constructor, so its
                    // Rappels are exactly the saved list, not fresh defaults.
                    var concours = JsonConvert.DeserializeObject<Concours>(valueFromConfig);
                    this.Partenaires = concours.Partenaires;
                    this.Notes = concours.Notes;
                    // Participe and Interesse go through their setters, which also call
                    // OnPropertyChanged, so notifications are raised during construction.
                    this.Participe = concours.Participe;
                    this.Interesse = concours.Interesse;
                    this.IntId = concours.IntId;
                    // Replaces the defaults built above with the stored reminders, keeping their
                    // saved dates, hours and enabled flags.
                    this.Rappels = concours.Rappels;
                    foreach (var r in Rappels)
                    {
                        // Rappel.Concours is excluded from JSON, so reloaded reminders come back
                        // without an owner; linking them to this instance lets their setters reach
                        // NotificationsHelper and NotifyHasRappelChanged.
                        if (r.Concours == null)
                            r.Concours = this;
                    }
                }
            }
            catch (Exception)
            {
                // Ignore 
            }

        }

        /// <summary>
        /// Copies the listing fields and the user's notes, partners and flags by assignment;
        /// Subject, EndTime, IntId, Color and Rappels are not copied.
        /// </summary>
        public Concours(Concours concours)
        {
            this.Adresse = concours.Adresse;
            this.Annulé = concours.Annulé;
            this.Categorie = concours.Categorie;
            this.Club = concours.Club;
            this.Contacts = concours.Contacts;
            this.Departement = concours.Departement;
            this.Détails = concours.Détails;
            this.Interesse = concours.Interesse;
            this.Partenaires = concours.Partenaires;
            this.Participe = concours.Participe;
            this.StartTime = concours.StartTime;
            this.Type = concours.Type;
            this.Notes = concours.Notes;
        }

        /// <summary>
        /// Creates five reminders, all disabled: one hour before the start, then 20:00 on the day
        /// one, three and seven days before, and one month before. For a start at 14:00 the first
        /// falls at 13:00 the same day and the second at 20:00 the previous evening.
        /// </summary>
        private void InitRappels()
        {
            // A new list replaces any existing one, so a second call still leaves exactly five
            // reminders.
            Rappels = new List<Rappel>();

            var oneHour = StartTime.AddHours(-1);
            var oneDay = StartTime.AddDays(-1);
            // Only the calendar day of the shifted date is kept; the time is forced to 20:00
            // whatever the start hour.
            oneDay = new DateTime(oneDay.Year, oneDay.Month, oneDay.Day, 20, 0, 0);
            var threeDays = StartTime.AddDays(-3);
            threeDays = new DateTime(threeDays.Year, threeDays.Month, threeDays.Day, 20, 0, 0);
            var sevenDay = StartTime.AddDays(-7);
            sevenDay = new DateTime(sevenDay.Year, sevenDay.Month, sevenDay.Day, 20, 0, 0);
            // AddMonths clamps to the last valid day, so a start on the 31st gives a reminder on
            // the 30th when the previous month has 30 days.
            var oneMonth = StartTime.AddMonths(-1);
            oneMonth = new DateTime(oneMonth.Year, oneMonth.Month, oneMonth.Day, 20, 0, 0);


            // Each reminder holds this competition so its setters can call back; the list order is
            // hour, day, three days, week, month.
            Rappels.Add(new Rappel(this, oneHour, false));
            Rappels.Add(new Rappel(this, oneDay, false));
            Rappels.Add(new Rappel(this, threeDays, false));
            Rappels.Add(new Rappel(this, sevenDay, false));
            Rappels.Add(new Rappel(this, oneMonth, false));
        }

        /// <summary>
        /// Replaced as a whole by stored reminders in the constructor; null on an instance built by
        /// the parameterless constructor until JSON sets it.
        /// </summary>
        public List<Rappel> Rappels { get; set; }

        public string Departement { get; set; }

        public string IconBadge
        {
            get
            {
                // Read from the App static on every access, so it is the same for every
                // competition.
                return App.IconBadge;
            }
        }

        public string TextBadge
        {
            get
            {
                // Any badge value other than the four known names, null included, falls through to
                // the invitation text.
                switch (App.Badge)
                {
                    case "bronze":
                        return "Membre Bronze, je soutiens l'application !";
                    case "argent":
                        return "Membre Argent, je soutiens l'application !";
                    case "or":
                        return "Membre Or, je soutiens l'application !";
                    case "honneur":
                        return "Membre Honneur, je soutiens l'application";
                    default:
                        return "Soutenez l'application en cliquant ici !";
                }


            }
        }

        public bool HasContact
        {
            get
            {
                return !string.IsNullOrEmpty(Contacts);
            }
        }

        public bool HasAdresse
        {
            get
            {
                return !string.IsNullOrEmpty(Adresse);
            }
        }


        public string Adresse { get; set; }
        /// <summary>
        /// Json.NET writes through a private setter only when the property carries JsonProperty, so
        /// these values survive a round trip through ToJson.
        /// </summary>
        [JsonProperty]
        public string Détails { get; private set; }
        [JsonProperty]
        public string Contacts { get; private set; }
        [JsonProperty]
        public string Annulé { get; private set; }



        public bool HasResultat
        {
            get
            {
                // True once the end time has passed in local time; with the default end this
                // happens at 23:00 on the start day.
                return EndTime < DateTime.Now;
            }
        }

        public bool EstAnnulé
        {
            get
            {
                return !EstPasAnnulé;
            }
        }

        public bool EstPasAnnulé
        {
            get
            {
                // Only "oui" in any letter case marks a cancellation; null, empty or any other
                // text means the competition stands.
                return Annulé == null || Annulé.ToLower() != "oui";
            }
        }

        public DateTime StartTime { get; set; }

        public bool HasNotHour
        {
            get
            {
                // An hour of 4 or earlier is read as no time given, e.g. a start stored at 00:00;
                // a cancelled competition reports neither HasNotHour nor HasHour.
                return StartTime.Hour <= 4 && EstPasAnnulé;
            }
        }

        public bool HasHour
        {
            get
            {
                return StartTime.Hour > 4 && EstPasAnnulé;
            }
        }

        public DateTime EndTime { get; set; }
        public string Club { get; set; }
        public string ClubAvecDepartement
        {
            get
            {
                // "Nat." is what the constructor leaves for long codes, and then the club name is
                // shown alone; otherwise a club in "13" reads as the name followed by " (13)".
                if (Departement != "Nat.")
                {
                    return Club + " (" + Departement + ")";
                }

                return Club;
            }
        }
        public string Categorie { get; set; }
        public string Type { get; set; }
        public Color Color { get; set; }
        public string Partenaires { get; set; }
        public string Subject { get; set; }

        /// <summary>
        /// Written to JSON so a reloaded competition keeps the id it was first given instead of a
        /// new random one.
        /// </summary>
        [JsonProperty]
        public int IntId { get; private set; }
        public bool Interesse
        {
            get
            {
                // Reads false after EndTime even when the raw flag is true; ToJson serializes this
                // getter, so a competition serialized after its end stores false.
                return DateTime.Now < EndTime && _interesse;
            }
            set
            {
                // NotInteresse depends on this flag, so a change is raised for it by name as well.
                SetProperty(ref _interesse, value);
                OnPropertyChanged("NotInteresse");
            }
        }

        public bool InteresseAndNotParticipe
        {
            get
            {
                return DateTime.Now < EndTime && Interesse && !Participe;
            }
        }

        public bool NotInteresse
        {
            get
            {
                return DateTime.Now < EndTime && !Interesse;
            }
        }

        public bool Participe
        {
            get
            {
                return DateTime.Now < EndTime && _participe;
            }
            set
            {
                SetProperty(ref _participe, value);
                // NotParticipe depends on this flag, so a change is raised for it by name as well.
                OnPropertyChanged("NotParticipe");
            }
        }

        public bool NotParticipe
        {
            get
            {
                return DateTime.Now < EndTime && !Participe;
            }
        }


        public bool HasRappel
        {
            get
            {
                // True when at least one reminder is enabled and the competition has not ended; a
                // null list gives false instead of throwing.
                return (DateTime.Now < EndTime && Rappels != null) ? Rappels.FirstOrDefault(r => r.Enabled) != null : false;
            }
        }

        public bool NotHasRappel
        {
            get
            {
                return DateTime.Now < EndTime && !HasRappel;
            }
        }

        /// <summary>
        /// Joins Type and Categorie with " - ", e.g. "Doublette" and "Seniors" give "Doublette -
        /// Seniors"; with no Type the leading separator is cut, giving "Seniors", and with neither
        /// the result is empty.
        /// </summary>
        private string GetSubject()
        {
            var result = string.Empty;
            if (!string.IsNullOrEmpty(this.Type))
            {
                result = this.Type;
            }

            if (!string.IsNullOrEmpty(this.Categorie))
            {
                result += " - " + this.Categorie;
            }

            if (result.StartsWith(" - "))
            {
                result = result.Substring(3);
            }

            return result;
        }

        public bool HasData
        {
            get
            {
                // Tells whether any user data is present; since Participe, Interesse and HasRappel
                // read false after EndTime, a finished competition counts only notes and partners.
                return !string.IsNullOrEmpty(Partenaires) || !string.IsNullOrEmpty(Notes) || Participe || Interesse || HasRappel;
            }
        }

        public string Key
        {
            get
            {
                // Spaces are stripped from the whole joined text, including the end time text;
                // DateTime.ToString uses the current culture, so the key text depends on it.
                return (this.Departement + this.EndTime.ToString() + this.Club + this.Type).Replace(" ", "");
            }
        }

        public string Notes { get; set; }

        public string DateLongFrench
        {
            get
            {
                return CustomListAgendaView.DateToFrenchLongConverter.GetFrenchLongDate(this.StartTime);
            }
        }

        public string DateCourteFrench
        {
            get
            {
                // Numbers are not zero-padded, so the fifth of March reads "5/3/" followed by the
                // year.
                return StartTime.Day.ToString() + "/" + StartTime.Month.ToString() + "/" + StartTime.Year.ToString();
            }
        }

        /// <summary>
        /// Retourne la liste de départements avec le deptartement + les départements limitrophes
        /// </summary>
        public static List<string> GetDepartementAvecLimitrophes(string pays, string departement)
        {
            // At most one of these two strings is filled per call; both stay empty when pays is
            // null or empty, or when the code is not in the matching table.
            string lesDepartementsFrancais = string.Empty;
            string lesDepartementsMaroc = string.Empty;

            if (!string.IsNullOrEmpty(pays))
            {
                // France is matched as a case-insensitive substring, while the Morocco branch
                // below needs the exact text "Maroc".
                if (pays.ToLower().Contains("france"))
                {
                    // Each case lists the codes next to the given one, joined by hyphens; codes
                    // are compared as text, so "1" or "6" match nothing, and "20", "973" and "974"
                    // have no neighbours.
                    switch (departement)
                    {
                        case "01":
                            lesDepartementsFrancais = "38-39-69-71-73-74";
                            break;
                        case "02":
                            lesDepartementsFrancais = "08-51-59-60-77-80";
                            break;
                        case "03":
                            lesDepartementsFrancais = "18-23-42-58-63-71";
                            break;
                        case "04":
                            lesDepartementsFrancais = "05-06-26-83-84";
                            break;
                        case "05":
                            lesDepartementsFrancais = "04-26-38-73";
                            break;
                        case "06":
                            lesDepartementsFrancais = "04-83";
                            break;
                        case "07":
                            lesDepartementsFrancais = "26-30-38-42-43-48-84";
                            break;
                        case "08":
                            lesDepartementsFrancais = "02-51-55";
                            break;
                        case "09":
                            lesDepartementsFrancais = "11-31-66";
                            break;
                        case "10":
                            lesDepartementsFrancais = "21-51-52-77-89";
                            break;
                        case "11":
                            lesDepartementsFrancais = "09-31-34-66-81";
                            break;
                        case "12":
                            lesDepartementsFrancais = "15-30-34-46-48-81-82";
                            break;
                        case "13":
                            lesDepartementsFrancais = "30-83-84";
                            break;
                        case "14":
                            lesDepartementsFrancais = "27-50-61-76";
                            break;
                        case "15":
                            lesDepartementsFrancais = "12-19-43-46-48-63";
                            break;
                        case "16":
                            lesDepartementsFrancais = "17-24-79-86-87";
                            break;
                        case "17":
                            lesDepartementsFrancais = "16-24-33-79-85";
                            break;
                        case "18":
                            lesDepartementsFrancais = "03-36-41-45-58";
                            break;
                        case "19":
                            lesDepartementsFrancais = "15-23-24-46-63-87";
                            break;
                        case "20":
                            lesDepartementsFrancais = "";
                            break;
                        // 2A and 2B list each other, so either one returns both codes.
                        case "2A":
                            lesDepartementsFrancais = "2B";
                            break;
                        case "2B":
                            lesDepartementsFrancais = "2A";
                            break;
                        case "21":
                            lesDepartementsFrancais = "10-39-52-58-70-71-89";
                            break;
                        case "22":
                            lesDepartementsFrancais = "29-35-56";
                            break;
                        case "23":
                            lesDepartementsFrancais = "03-19-36-63-87";
                            break;
                        case "24":
                            lesDepartementsFrancais = "16-17-19-33-46-47-87";
                            break;
                        case "25":
                            lesDepartementsFrancais = "39-70-90";
                            break;
                        case "26":
                            lesDepartementsFrancais = "04-05-07-38-84";
                            break;
                        case "27":
                            lesDepartementsFrancais = "14-28-60-61-76-78-95";
                            break;
                        case "28":
                            lesDepartementsFrancais = "27-41-45-61-72-78-91";
                            break;
                        case "29":
                            lesDepartementsFrancais = "22-56";
                            break;
                        case "30":
                            lesDepartementsFrancais = "07-12-13-34-48-84";
                            break;
                        case "31":
                            lesDepartementsFrancais = "09-11-32-65-81-82-64";
                            break;
                        case "32":
                            lesDepartementsFrancais = "31-40-47-64-65-82";
                            break;
                        case "33":
                            lesDepartementsFrancais = "17-24-40-47";
                            break;
                        case "34":
                            lesDepartementsFrancais = "11-12-30-81";
                            break;
                        case "35":
                            lesDepartementsFrancais = "22-44-49-50-53-56";
                            break;
                        case "36":
                            lesDepartementsFrancais = "03-18-23-37-41-86-87";
                            break;
                        case "37":
                            lesDepartementsFrancais = "36-41-49-72-86";
                            break;
                        case "38":
                            lesDepartementsFrancais = "01-05-07-26-42-69-73";
                            break;
                        case "39":
                            lesDepartementsFrancais = "01-21-25-70-71";
                            break;
                        case "40":
                            lesDepartementsFrancais = "32-33-47-64";
                            break;
                        case "41":
                            lesDepartementsFrancais = "18-28-36-37-45-72";
                            break;
                        case "42":
                            lesDepartementsFrancais = "03-07-38-43-63-69-71";
                            break;
                        case "43":
                            lesDepartementsFrancais = "07-15-42-48-63";
                            break;
                        case "44":
                            lesDepartementsFrancais = "35-49-56-85";
                            break;
                        case "45":
                            lesDepartementsFrancais = "18-28-41-58-77-89-91";
                            break;
                        case "46":
                            lesDepartementsFrancais = "12-15-19-24-47-82";
                            break;
                        case "47":
                            lesDepartementsFrancais = "24-32-33-40-46-82";
                            break;
                        case "48":
                            lesDepartementsFrancais = "07-12-15-30-43";
                            break;
                        case "49":
                            lesDepartementsFrancais = "35-37-44-53-72-79-85-86";
                            break;
                        case "50":
                            lesDepartementsFrancais = "14-35-53-61";
                            break;
                        case "51":
                            lesDepartementsFrancais = "02-08-10-52-55-77";
                            break;
                        case "52":
                            lesDepartementsFrancais = "10-21-51-55-70-88";
                            break;
                        case "53":
                            lesDepartementsFrancais = "35-49-50-61-72";
                            break;
                        case "54":
                            lesDepartementsFrancais = "55-57-88";
                            break;
                        case "55":
                            lesDepartementsFrancais = "08-51-52-54-88";
                            break;
                        case "56":
                            lesDepartementsFrancais = "22-29-35-44";
                            break;
                        case "57":
                            lesDepartementsFrancais = "54-67";
                            break;
                        case "58":
                            lesDepartementsFrancais = "03-18-21-45-71-89";
                            break;
                        case "59":
                            lesDepartementsFrancais = "02-80-62";
                            break;
                        case "60":
                            lesDepartementsFrancais = "02-27-76-77-80-95";
                            break;
                        case "61":
                            lesDepartementsFrancais = "14-27-28-50-53-72";
                            break;
                        case "62":
                            lesDepartementsFrancais = "59-80";
                            break;
                        case "63":
                            lesDepartementsFrancais = "03-15-19-23-42-43";
                            break;
                        case "64":
                            lesDepartementsFrancais = "65-40-32-31";
                            break;
                        case "65":
                            lesDepartementsFrancais = "64-31-32";
                            break;
                        case "66":
                            lesDepartementsFrancais = "09-11";
                            break;
                        case "67":
                            lesDepartementsFrancais = "57-68-88";
                            break;
                        case "68":
                            lesDepartementsFrancais = "67-88-90";
                            break;
                        case "69":
                            lesDepartementsFrancais = "01-38-42-71";
                            break;
                        case "70":
                            lesDepartementsFrancais = "21-25-52-88-90";
                            break;
                        case "71":
                            lesDepartementsFrancais = "01-03-21-39-42-58-69";
                            break;
                        case "72":
                            lesDepartementsFrancais = "28-37-41-49-53-61";
                            break;
                        case "73":
                            lesDepartementsFrancais = "01-05-38-74";
                            break;
                        case "74":
                            lesDepartementsFrancais = "01-73";
                            break;
                        case "75":
                            lesDepartementsFrancais = "92-93-94-91-95-77-78";
                            break;
                        case "76":
                            lesDepartementsFrancais = "14-27-60-80";
                            break;
                        case "77":
                            lesDepartementsFrancais = "02-10-45-51-60-75-89-91-93-94-95";
                            break;
                        case "78":
                            lesDepartementsFrancais = "27-28-91-92-95";
                            break;
                        case "79":
                            lesDepartementsFrancais = "16-17-49-85-86";
                            break;
                        case "80":
                            lesDepartementsFrancais = "02-60-62-76";
                            break;
                        case "81":
                            lesDepartementsFrancais = "11-12-31-34-82";
                            break;
                        case "82":
                            lesDepartementsFrancais = "12-31-32-46-47-81";
                            break;
                        case "83":
                            lesDepartementsFrancais = "04-06-13-84";
                            break;
                        case "84":
                            lesDepartementsFrancais = "04-07-13-26-30-83";
                            break;
                        case "85":
                            lesDepartementsFrancais = "17-44-49-79";
                            break;
                        case "86":
                            lesDepartementsFrancais = "16-36-37-49-79-87";
                            break;
                        case "87":
                            lesDepartementsFrancais = "16-19-23-24-36-86";
                            break;
                        case "88":
                            lesDepartementsFrancais = "52-54-55-67-68-70";
                            break;
                        case "89":
                            lesDepartementsFrancais = "10-21-45-58-77";
                            break;
                        case "90":
                            lesDepartementsFrancais = "25-68-70";
                            break;
                        case "91":
                            lesDepartementsFrancais = "28-45-77-78-92-94";
                            break;
                        case "92":
                            lesDepartementsFrancais = "75-78-91-95-94";
                            break;
                        case "93":
                            lesDepartementsFrancais = "75-77-92-94-95";
                            break;
                        case "94":
                            lesDepartementsFrancais = "75-77-91-92-93";
                            break;
                        case "95":
                            lesDepartementsFrancais = "27-60-77-78-92-93";
                            break;
                        // 971 and 972 list each other, so either one returns both codes.
                        case "971":
                            lesDepartementsFrancais = "972";
                            break;
                        case "972":
                            lesDepartementsFrancais = "971";
                            break;
                        case "973":
                            lesDepartementsFrancais = "";
                            break;
                        case "974":
                            lesDepartementsFrancais = "";
                            break;
                    }
                }

                if (pays == "Maroc")
                {
                    // Each of the nine regions lists all eight others, so any listed region
                    // returns the full set of nine; names contain spaces but the separator is
                    // still a hyphen.
                    switch (departement)
                    {
                        case "Oriental":
                            lesDepartementsMaroc = "Tafilalt-Chaouia-Centre-Tadla Oum Rabie-Souss Sahara-Tensift Sud-Nord Ouest-Atlas Saïs";
                            break;
                        case "Tafilalt":
                            lesDepartementsMaroc = "Oriental-Chaouia-Centre-Tadla Oum Rabie-Souss Sahara-Tensift Sud-Nord Ouest-Atlas Saïs";
                            break;
                        case "Chaouia":
                            lesDepartementsMaroc = "Oriental-Tafilalt-Centre-Tadla Oum Rabie-Souss Sahara-Tensift Sud-Nord Ouest-Atlas Saïs";
                            break;
                        case "Centre":
                            lesDepartementsMaroc = "Oriental-Tafilalt-Chaouia-Tadla Oum Rabie-Souss Sahara-Tensift Sud-Nord Ouest-Atlas Saïs";
                            break;
                        case "Tadla Oum Rabie":
                            lesDepartementsMaroc = "Oriental-Tafilalt-Chaouia-Centre-Souss Sahara-Tensift Sud-Nord Ouest-Atlas Saïs";
                            break;
                        case "Souss Sahara":
                            lesDepartementsMaroc = "Oriental-Tafilalt-Chaouia-Centre-Tadla Oum Rabie-Tensift Sud-Nord Ouest-Atlas Saïs";
                            break;
                        case "Tensift Sud":
                            lesDepartementsMaroc = "Oriental-Tafilalt-Chaouia-Centre-Tadla Oum Rabie-Souss Sahara-Nord Ouest-Atlas Saïs";
                            break;
                        case "Nord Ouest":
                            lesDepartementsMaroc = "Oriental-Tafilalt-Chaouia-Centre-Tadla Oum Rabie-Souss Sahara-Tensift Sud-Atlas Saïs";
                            break;
                        case "Atlas Saïs":
                            lesDepartementsMaroc = "Oriental-Tafilalt-Chaouia-Centre-Tadla Oum Rabie-Souss Sahara-Tensift Sud-Nord Ouest";
                            break;
                    }
                }
            }

            // The given code always comes first, e.g. France with "06" gives "06-04-83"; an
            // unknown code or country gives just the code itself.
            var tous = departement;
            if (!string.IsNullOrEmpty(lesDepartementsFrancais))
                tous += "-" + lesDepartementsFrancais;
            else if (!string.IsNullOrEmpty(lesDepartementsMaroc))
                tous += "-" + lesDepartementsMaroc;
            // Settings.GetDepartmentsStringAsList turns the hyphen-joined text into the returned
            // list.
            return Settings.GetDepartmentsStringAsList(tous);
        }

        /// <summary>
        /// Rappels are included, but each reminder's Concours is marked JsonIgnore, so the output
        /// does not loop back to this competition.
        /// </summary>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Called by a reminder's Enabled setter so views bound to HasRappel and NotHasRappel
        /// re-read them; the Date and Hour setters do not call it, since they cannot change
        /// HasRappel.
        /// </summary>
        internal void NotifyHasRappelChanged()
        {
            OnPropertyChanged("HasRappel");
            OnPropertyChanged("NotHasRappel");
        }

        /// <summary>
        /// Compares listing fields and user data value by value, plus whether any reminder is on;
        /// EndTime, Subject, IntId, Color and reminder dates are not compared, and a null argument
        /// gives false.
        /// </summary>
        public bool IsSame(Concours concours)
        {
            return concours != null &&
                    (this.Adresse == concours.Adresse &&
                     this.Annulé == concours.Annulé &&
                     this.Categorie == concours.Categorie &&
                     this.Club == concours.Club &&
                     this.Contacts == concours.Contacts &&
                     this.Departement == concours.Departement &&
                     this.Détails == concours.Détails &&
                     this.Interesse == concours.Interesse &&
                     this.Partenaires == concours.Partenaires &&
                     this.Participe == concours.Participe &&
                     this.StartTime == concours.StartTime &&
                     this.Type == concours.Type &&
                     this.Notes == concours.Notes &&
                     this.HasRappel == concours.HasRappel);
        }
    }
}
