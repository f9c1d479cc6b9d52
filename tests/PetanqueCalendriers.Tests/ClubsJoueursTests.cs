/*
 * Drives the phone app from its menu with scripted commands through PhoneRun and checks the
 * printed club directory, club pages, national club ranking, players list, six top lists and a
 * player page. Screens cuts the output at each "\n> " prompt, so index n is the screen after the
 * n-th command. List reduces a screen to group headers and each row's first cell, so that whole
 * lists can be compared as one string. Several tests type a search and then an empty one to check
 * that the full list comes back.
 */
using System.Linq;
using Xunit;

namespace PetanqueCalendriers.Tests
{
    /// <summary>
    /// Clubs, club page, national ranking, players, top lists and player page, run from the menu of a
    /// user of département 13 (menu rows: 5 players, 6-11 top lists, 12 clubs, 13 ranking).
    /// </summary>
    public class ClubsJoueursTests
    {
        /// <summary>What the phone printed after each command: [0] at start, [n] after the n-th.</summary>
        private static string[] Screens(params string[] commands)
            => PhoneRun.Run(PhoneRun.Departement13(), commands).Split("\n> ");

        /// <summary>Group headers and the first text of each row, one a line.</summary>
        private static string List(string screen)
            => string.Join("\n", screen.Split('\n').Where(l => l.StartsWith("---") || l.Contains("] ligne: "))
                .Select(l => l.StartsWith("---") ? l : l.Substring(l.IndexOf("ligne: ") + 7).Split(" | ")[0]));

        /// <summary>
        /// Screens: [2] the directory, [3] to [5] after the three searches, [6] after the search is
        /// emptied, [7] after tapping row 5. 'cevennes' finding 'Pétanque des Cévennes' shows the
        /// search ignores case and accents, and 'Manosque' finding 'Boule de la Durance', whose
        /// address is in Manosque, shows it looks beyond the club's name.
        /// </summary>
        [Fact]
        public void Annuaire_GroupsByDepartement_Search_OpensClub()
        {
            var s = Screens("menu", "tap 12", "type 1 cevennes", "type 1 Manosque", "type 1 84", "type 1 ", "tap 5");
            // Groups run in ascending département order, and the clubs within each group are in
            // alphabetical order.
            var all = "--- 04 ---\nBoule de la Durance\n--- 13 ---\nAmicale Bouliste Salonaise\nLa Boule des Calanques\n"
                + "Pétanque du Garlaban\n--- 30 ---\nBoule des Arènes\nLes Cigales d'Uzès\nPétanque des Cévennes\n--- 83 ---\n"
                + "Boule du Mourillon\n--- 84 ---\nBoule du Palais\nLa Boule du Luberon\nPétanque du Ventoux";
            Assert.Contains("===== Annuaire des Clubs =====", s[2]);
            Assert.Equal(all, List(s[2]));
            Assert.Equal("--- 30 ---\nPétanque des Cévennes", List(s[3]));
            Assert.Equal("--- 04 ---\nBoule de la Durance", List(s[4]));
            Assert.Equal("--- 84 ---\nBoule du Palais\nLa Boule du Luberon\nPétanque du Ventoux", List(s[5]));
            Assert.Equal(all, List(s[6]));
            // The directory's order is not a ranking: the club keeps its national rank.
            Assert.Contains("===== La Boule des Calanques =====", s[7]);
            // Rows are numbered from [3], so tap 5 opened the third club listed.
            Assert.Contains("Class. National : 1\nClass. Dep : 1\nPoints : 215", s[7]);
        }

        [Fact]
        public void ClubPage_Itineraire_Appel_Joueurs()
        {
            var s = Screens("menu", "tap 12", "tap 5", "tap 1", "ok", "tap 1", "cancel", "tap 2", "ok", "tap 2", "cancel",
                "tap 3", "back", "back", "tap 3", "tap 1", "tap 2");
            // Button 1 asks club or ground, and button 2 asks club or president. Ok takes the club
            // and cancel takes the other, so s[5] and s[9] give the club's address and number,
            // s[7] the ground and s[11] the president.
            Assert.Contains("ALERTE: Itinéraire / Voulez-vous aller au club ou au terrain ? / [ok: Club] [cancel: Terrain]", s[4]);
            Assert.Contains("\nmap: 12 traverse des Pêcheurs, 13008 Marseille, France\n", s[5]);
            Assert.Contains("\nmap: Boulodrome des Goudes, Marseille, France\n", s[7]);
            Assert.Contains("ALERTE: Appel / Voulez-vous appeler le club ou le président ? / [ok: Club] [cancel: Président]", s[8]);
            Assert.Contains("\nphone: 06 00 00 02 00\n", s[9]);
            Assert.Contains("\nphone: 06 00 00 01 00\n", s[11]);
            Assert.Contains("===== La Boule des Calanques: 215 pts =====", s[12]);
            // The club's players come in the same order as in the département's Joueurs list, and
            // the title carries the club's 215 points.
            Assert.Equal("GUÉRIN Nicolas\nGAUTIER Julien\nTARDIEU Louis\nGRANIER Jean", List(s[12]));
            // One address (club and ground alike) and only the president's number: no question.
            Assert.Contains("===== Boule de la Durance =====", s[15]);
            Assert.Contains("\nmap: Boulodrome des Iris, 04100 Manosque, France\n", s[16]);
            Assert.Contains("\nphone: 06 00 00 01 09\n", s[17]);
            Assert.DoesNotContain("ALERTE", s[16] + s[17]);
        }

        [Fact]
        public void ClassementClubs_ByPoints_Search_OpensClub()
        {
            // The directory opened in between must not reorder the ranking.
            var s = Screens("menu", "tap 13", "menu", "tap 12", "menu", "tap 13", "type 1 cevennes", "type 1 ", "tap 4");
            Assert.Contains("===== Class. National Clubs 2023 =====", s[6]);
            Assert.Equal("La Boule des Calanques\nBoule de la Durance\nBoule du Palais\nPétanque du Garlaban\n"
                + "Pétanque des Cévennes\nAmicale Bouliste Salonaise\nBoule des Arènes\nBoule du Mourillon\n"
                + "Les Cigales d'Uzès\nLa Boule du Luberon\nPétanque du Ventoux", List(s[6]));
            // The per-player figure is the points divided by a count: 166 / 3 = 55,3333 and 98 / 2
            // = 49,0. It is written with a decimal comma and at least one decimal.
            Assert.Contains("[4] ligne: Boule de la Durance | #2 | Points/Joueur : 55,3333 | Points : 166", s[6]);
            // Filtered, the club is the first row, [3], yet it keeps its national rank #5.
            Assert.Contains("\n[3] ligne: Pétanque des Cévennes | #5 | Points/Joueur : 49,0 | Points : 98\n=====", s[7]);
            Assert.Equal(List(s[6]), List(s[8]));
            Assert.Contains("===== Boule de la Durance =====", s[9]);
            Assert.Contains("Class. National : 2", s[9]);
        }

        [Fact]
        public void Joueurs_RanksWithTies_Search_TitleTotal()
        {
            // Screens: [2] the full list, [3] 'gar', [4] 'ga', [5] the first player found, [6]
            // back, [7] to [9] three more searches, [10] emptied.
            var s = Screens("menu", "tap 5", "type 1 gar", "type 1 ga", "tap 3", "back", "type 1 60 ans", "type 1 hommes",
                "type 1 elite", "type 1 ");
            Assert.Contains("===== Joueurs du 13: 439 pts =====", s[2]);
            // Equal points share a rank, and the next rank skips one. GRANIER and OLIVE both have
            // 36 points and are #6, so MARTEL is #8. GRANIER, sixth in the list, is row [8]
            // because rows start at [3].
            Assert.Contains("[8] ligne: GRANIER Jean | La Boule des Calanques | Non Classé | + de 60 ans | # | 6 | Points : | 36", s[2]);
            Assert.Contains("[9] ligne: OLIVE Yvette | Pétanque du Garlaban | Promotion | + de 60 ans | # | 6 | Points : | 36", s[2]);
            Assert.Contains("[10] ligne: MARTEL Chloé | Pétanque du Garlaban | Non Classé | Senior | # | 8 |", s[2]);
            Assert.Equal("GAUDIN Monique\nGUÉRIN Nicolas\nGAUTIER Julien\nAUDIBERT Olivier\nTARDIEU Louis\nGRANIER Jean\n"
                + "OLIVE Yvette\nMARTEL Chloé\nROUBAUD Thomas\nTEISSIER Christian", List(s[2]));
            // 'gar' keeps GAUDIN, whose name does not contain it, so the search looks beyond the
            // name. The title sums only the rows kept: 134 pts.
            Assert.Contains("===== Joueurs du 13: 134 pts =====", s[3]);
            Assert.Equal("GAUDIN Monique\nOLIVE Yvette\nMARTEL Chloé", List(s[3]));
            // The shorter 'ga' leaves the same three rows as 'gar'.
            Assert.Equal(List(s[3]), List(s[4]));
            Assert.Contains("===== GAUDIN Monique =====", s[5]);
            // Back from the player, the search still applies and so does its total.
            Assert.Contains("===== Joueurs du 13: 134 pts =====", s[6]);
            Assert.Equal(List(s[3]), List(s[6]));
            // '60 ans' matches the '+ de 60 ans' group. With GRANIER and OLIVE at 36 points each,
            // GAUDIN accounts for the other 76 of the 148.
            Assert.Contains("===== Joueurs du 13: 148 pts =====", s[7]);
            Assert.Equal("GAUDIN Monique\nGRANIER Jean\nOLIVE Yvette", List(s[7]));
            Assert.Contains("===== Joueurs du 13: 305 pts =====", s[8]);
            Assert.Equal("GAUDIN Monique\nGUÉRIN Nicolas", List(s[9]));
            Assert.Contains("===== Joueurs du 13: 439 pts =====", s[10]);
            Assert.Equal(List(s[2]), List(s[10]));
        }

        [Fact]
        public void TopFrance_SixLists()
        {
            var s = Screens("menu", "tap 6", "menu", "tap 7", "menu", "tap 8", "menu", "tap 9", "menu", "tap 10", "menu", "tap 11");
            var expected = new[]
            {
                ("Seniors Hommes", 5, "FOUQUE Antoine"), ("Seniors Femmes", 5, "BONNET Lucienne"),
                ("Vétérans Hommes", 3, "CAUVIN Fernand"), ("Vétérans Femmes", 4, "GAUDIN Monique"),
                ("Seniors Promotions", 5, "RICARD Serge"), ("Seniors Non Classés", 5, "TARDIEU Louis"),
            };
            for (int i = 0; i < 6; i++)
            {
                // Each list takes two commands, menu then tap, so list i is on screen 2i + 2:
                // screens 2, 4, 6, 8, 10 and 12.
                var screen = s[2 * i + 2];
                Assert.Contains("===== Top France " + expected[i].Item1 + " =====", screen);
                Assert.Equal(expected[i].Item2, List(screen).Split('\n').Length);
                Assert.StartsWith(expected[i].Item3 + "\n", List(screen));
            }
        }

        [Fact]
        public void JoueurPage_DetailsAndResults()
        {
            var s = Screens("menu", "tap 5", "tap 5");
            // Tap 5 opens the third player, GAUTIER Julien, because rows start at [3].
            Assert.Contains("===== GAUTIER Julien =====\nGAUTIER Julien\nLicence : 13000106\nLa Boule des Calanques\nHonneur\n"
                + "Senior\nPoints : 60\nRang : #3\nRésultats :\n"
                + "[1] ligne: 05/12/26 | PETANQUE - Départemental Doublette Seniors | Concours N° : 26190 | La Boule des Calanques"
                + " | Demi-finaliste - 44 équipes | 2 Points Catégorisés\n", s[3]);
            // Results are newest first: 05/12/26 comes before 04/07/26.
            Assert.Contains("[2] ligne: 04/07/26 | PETANQUE - National Triplette Seniors |", s[3]);
        }
    }
}
