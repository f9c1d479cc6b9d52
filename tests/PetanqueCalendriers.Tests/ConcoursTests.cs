using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace PetanqueCalendriers.Tests
{
    /// <summary>
    /// Calendars, search, the competition page with its reminders, results and favourites, run
    /// through the phone on the server replacement's data (today 14 December 2026).
    /// </summary>
    public class ConcoursTests
    {
        /// <summary>What the phone printed at start (0) and after each command (1, 2, ...).</summary>
        private static string[] Steps(string properties, params string[] commands) =>
            PhoneRun.Run(properties, commands).Split("\n> ");

        private static string Voisins13() =>
            PhoneRun.Properties(("pays", "France - Pétanque"), ("mainDepartment", "13"), ("withLimitrophes", true), ("customDepartmentsMode", false));

        private static int Lignes(string step) => step.Split('\n').Count(l => l.Contains("ligne:"));

        /// <summary>A day lists its competitions, the up/down item folds the calendar away and back, a new month clears the day, a row opens.</summary>
        [Fact]
        public void Calendrier_JourRepliMoisEtConcours()
        {
            var s = Steps(PhoneRun.Departement13(), "tap 6", "tap 1", "tap 1", "tap 3", "tap 7");
            Assert.Contains("===== 14 DÉCEMBRE 2026 - 13 =====", s[0]);
            Assert.Contains("===== 19 DÉCEMBRE 2026 - 13 =====", s[1]);
            Assert.Contains("[8] ligne: Amicale Bouliste Salonaise | Concours Officiel - Doublette | 14:00\n[9] ligne: La Boule des Calanques | Concours de Noël - Triplette | 14:30\n===== fin", s[1]);
            Assert.Contains("[1] outil «collapseDown.png»\n[2] ligne: Amicale Bouliste Salonaise", s[2]);
            Assert.DoesNotContain("Mois suivant", s[2]);
            Assert.Contains("[1] outil «collapseUp.png»\ndécembre 2026\n[2] bouton «◀ Mois précédent»", s[3]);
            Assert.Contains("===== JANVIER 2027 - 13 =====", s[4]);
            Assert.Equal(3, Lignes(s[4]));
            Assert.Contains("Amicale Bouliste Salonaise (13)\nsamedi 9 janvier 2027\n14:30", s[5]);
        }

        /// <summary>With neighbours a day groups by département and the title drops them; the Nationaux keep their prefix across months.</summary>
        [Fact]
        public void CalendrierVoisins_GroupesPuisNationaux()
        {
            var s = Steps(Voisins13(), "tap 10", "tap 3", "menu", "tap 3", "tap 3", "tap 3", "tap 3", "tap 4");
            Assert.Contains("===== 20 DÉCEMBRE 2026 =====", s[1]);
            Assert.Contains("--- 30 ---\n[14] ligne: Boule des Arènes | Concours de Noël - Doublette | ?\n--- 83 ---\n[15] ligne: Boule du Mourillon", s[1]);
            Assert.Contains("===== JANVIER 2027 =====", s[2]);
            Assert.Contains("===== Nationaux du 14 DÉCEMBRE 2026 =====", s[4]);
            Assert.Contains("===== Nationaux MARS 2027 =====", s[7]);
            Assert.Contains("===== Nationaux du 20 MARS 2027 =====", s[8]);
            Assert.Contains("[5] ligne: Boule des Arènes (30) | National des Arènes - Doublette | 09:00", s[8]);
        }

        /// <summary>With the server out of reach the calendar says so, and the search then says so too instead of waiting for ever.</summary>
        [Fact]
        public void Recherche_ApresEchecDuCalendrier()
        {
            var s = PhoneRun.RunOn(PhoneRun.NoServer(), PhoneRun.Departement13(), "ok", "ok", "menu", "tap 4").Split("\n> ");
            Assert.Contains("Erreur sur le chargement du calendrier, vérifiez votre connexion.", s[0] + s[1]);
            Assert.Contains("===== Erreur chargement calendrier =====", s[4]);
        }

        /// <summary>Competitions to come by day; the text filters by subject (any case) and by contacts; a row opens.</summary>
        [Fact]
        public void Recherche_AVenirFiltreEtOuvre()
        {
            var s = Steps(PhoneRun.Departement13(), "menu", "tap 4", "type 1 noël", "type 1 Josette", "tap 5");
            Assert.Contains("[2] bouton «»\n--- mercredi 16 décembre 2026 ---", s[2]);
            Assert.Equal(9, Lignes(s[2]));
            Assert.Contains("--- samedi 19 décembre 2026 ---\n[3] ligne: 13 | La Boule des Calanques | Concours de Noël - Triplette | 14:30\n===== fin", s[3]);
            Assert.Equal(3, Lignes(s[4]));
            Assert.Contains("[5] ligne: 13 | Pétanque du Garlaban | Grand Prix de la Ville d'Aubagne", s[4]);
            Assert.Contains("Pétanque du Garlaban (13)\nsamedi 8 mai 2027", s[5]);
            Assert.Contains("Contacts : Josette Ricard : 06 00 00 01 57", s[5]);
        }

        /// <summary>
        /// The page's flags, reminders, sponsor and badge; the calendar reloads on return. After a
        /// restart the favourite whose only data is its reminders keeps them and their notification
        /// id; partners, notes and flags typed then are read back at the next start.
        /// </summary>
        [Fact]
        public void Concours_RappelsPuisFavoriApresRedemarrage()
        {
            var properties = PhoneRun.Departement13();
            var s = Steps(properties, "tap 6", "tap 8", "tap 1", "tap 4", "toggle 2", "toggle 6", "back", "tap 2", "tap 3",
                "tap 3", "tap 2", "tap 4", "pick 8 21:30", "pick 7 17/12/2026", "toggle 10", "toggle 14", "toggle 2", "back",
                "tap 8", "tap 7", "back", "back");
            Assert.Contains("map: Place des Platanes, 13300 Salon-de-Provence, France", s[3]);
            var id = int.Parse(Regex.Match(s[5], @"programmée #(\d+) le 19/12/2026 13:00").Groups[1].Value);
            Assert.Contains("programmée #" + (id + 1) + " le 18/12/2026 20:00", s[6]);
            Assert.Contains("[2] bouton «Je ne suis plus intéressé»", s[8]);
            Assert.Contains("[3] bouton «Je ne participe plus»", s[9]);
            Assert.Contains("[2] bouton «Je suis intéressé»\n[3] bouton «Je participe»\n[4] bouton «Modifier les rappels»", s[11]);
            Assert.Contains("programmée #" + (id + 1) + " le 18/12/2026 21:30", s[13]);
            Assert.Contains("programmée #" + (id + 1) + " le 17/12/2026 21:30", s[14]);
            Assert.Contains("programmée #" + (id + 3) + " le 12/12/2026 20:00", s[16]);
            // Four enabled, then the first disabled: the last id they held is cancelled, the
            // three left take the first three.
            Assert.Contains("annulée #" + (id + 3), s[17]);
            Assert.Contains("programmée #" + id + " le 17/12/2026 21:30", s[17]);
            Assert.Contains("programmée #" + (id + 2) + " le 12/12/2026 20:00", s[17]);
            Assert.DoesNotContain("programmée #" + (id + 3), s[17]);
            Assert.Contains("browser: https://www.facebook.com/sponsor.boules.example?locale=fr_FR", s[19]);
            Assert.Contains("===== Supprimer pubs / Membre =====", s[20]);
            Assert.Contains("analytics: Chargement_MonCalendrier_departements\n", s[22]);

            var f = Steps(properties, "menu", "tap 14", "type 1 zzz", "type 1 platanes", "tap 3", "tap 4", "back", "tap 2",
                "type 5 Marcel", "type 6 Apporter les boules");
            const string ligne = "[3] ligne: 14:00 | samedi 19 décembre 2026 | Concours Officiel - Doublette | Amicale Bouliste Salonaise | 13";
            Assert.Contains(ligne, f[2]);
            Assert.Equal(0, Lignes(f[3]));
            Assert.Contains("15 € par équipe + 50 % des mises.\n[2] bouton «Je suis intéressé»\n[3] bouton «Je participe»\n[4] bouton «Modifier les rappels»", f[5]);
            Assert.Contains("[2] interrupteur non", f[6]);
            Assert.Contains("[6] interrupteur oui\n  [7] date 17/12/2026\n  [8] heure 21:30", f[6]);
            Assert.Contains("programmée #" + id + " le 17/12/2026 21:30", f[6]);

            var g = Steps(properties, "menu", "tap 14", "type 1 platanes", "tap 3");
            Assert.Contains("[2] bouton «Je ne suis plus intéressé»\n[3] bouton «Je participe»\n[4] bouton «Modifier les rappels»", g[4]);
            Assert.Contains("[5] éditeur «Marcel»\nNotes :\n[6] éditeur «Apporter les boules»", g[4]);
        }

        /// <summary>A past competition shows its results as tabs with each level's players; one without results says so.</summary>
        [Fact]
        public void Resultats_NiveauxEtJoueursOuAucun()
        {
            var s = Steps(Voisins13(), "tap 4", "tap 14", "tap 2", "back", "back", "tap 5", "tap 14", "tap 2");
            Assert.Contains("===== LA BOULE DES CALANQUES le 5/12/2026 =====\n[1] onglet «Concours Officiel» (actif)\nNombre d'équipes :\n44\nNom du club :\nLa Boule des Calanques\nDépartemental\nDoublette Seniors", s[3]);
            Assert.Contains("[8] ligne: Demi-finalistes ( Pts Cat : 2, Pts Div : 1 )\n  [9] ligne: ESTÈVE | Claude", s[3]);
            Assert.Contains("===== Pas de résultats =====", s[8]);
        }
    }
}
