/*
 * Runs these rules in this process, without the phone. Points builds a fresh
 * PointCalculatorViewModel from a player count, a contest type and a grid letter, and the tests
 * check phrases in the text that CalculerPoints returns. The other tests call
 * Concours.GetDepartementAvecLimitrophes, Club.NbPointsNumber and
 * ResultatsConcoursListApi.CalculateSimilarity directly on literal inputs.
 */
using System.Collections.Generic;
using System.Globalization;
using PetanqueCalendriers;
using PetanqueCalendriers.Geslico;
using PetanqueCalendriers.ViewModels;
using Xunit;

namespace PetanqueCalendriers.Tests
{
    /// <summary>
    /// The rules the jobs rest on: the points calculator's bands and grids, the neighbouring
    /// départements, and the similarity that matches a result to a competition.
    /// </summary>
    public class RulesTests
    {
        /// <summary>
        /// Grid 'A' sets neither flag, so "grid A" here means the view model's own default.
        /// </summary>
        private static string Points(int nbJoueurs, bool concoursB, char grille)
        {
            var vm = new PointCalculatorViewModel { NbJoueurs = nbJoueurs };
            // Flags are only ever set to true; each call starts from a new model, so nothing
            // carries over from an earlier call.
            if (concoursB) vm.IsConcoursB = true;
            if (grille == 'B') vm.IsGrilleB = true;
            if (grille == 'C') vm.IsGrilleC = true;
            return vm.CalculerPoints();
        }

        [Fact]
        public void ConcoursA_BandsAndGrids()
        {
            // 100 players under grid C: winner 6 points, quarter-finalists 3, and no eighth-finals
            // in this band.
            var c = Points(100, false, 'C');
            Assert.Contains("concours A à 100 joueurs", c);
            Assert.Contains("Le vainqueur gagne 6 points.", c);
            Assert.Contains("Les quarts de finalistes gagnent 3 points.", c);
            Assert.DoesNotContain("huitièmes", c);

            var a = Points(100, false, 'A');
            Assert.Contains("Le vainqueur gagne 4 points.", a);
            Assert.Contains("Les quarts de finalistes gagnent 1 points.", a);

            // 300 players reaches the band that also scores the eighth-finalists.
            var b = Points(300, false, 'B');
            Assert.Contains("Le vainqueur gagne 7 points.", b);
            Assert.Contains("Les huitièmes de finalistes gagnent 3 points.", b);

            // Band edges: 32 stays in the first band, 33 opens the semi-finals.
            Assert.DoesNotContain("Demi", Points(32, false, 'C'));
            Assert.Contains("Les Demi-finalistes gagnent 3 points.", Points(33, false, 'C'));
        }

        [Fact]
        public void ConcoursB_CountsFewerPlayers()
        {
            // A B contest is announced with fewer players than entered. The asserted pairs are 100
            // to 75, 21 to 16 and 20 to 15, which fit three quarters rounded to the nearest whole
            // number.
            var c = Points(100, true, 'C');
            Assert.Contains("concours B à 75 joueurs", c);
            Assert.Contains("Le vainqueur gagne 4 points.", c);
            Assert.Contains("Les quarts de finalistes gagnent 1 points.", c);

            // Under grid A the B winner of 75 keeps 2 points and the quarter-finalists none.
            var a = Points(100, true, 'A');
            Assert.Contains("Le vainqueur gagne 2 points.", a);
            Assert.DoesNotContain("quarts", a);
        }

        [Fact]
        public void FewerThanSixteen_NoPoints()
        {
            const string none = "Il n'y a pas de points à prendre en dessous de 16 joueurs.";
            // Equal, not Contains: below 16 players the whole text is this one sentence.
            Assert.Equal(none, Points(15, false, 'A'));
            Assert.Contains("16 joueurs", Points(16, false, 'C'));
            // 21 B players count as 16, 20 as 15.
            Assert.Equal(none, Points(20, true, 'C'));
            Assert.Contains("concours B à 16 joueurs", Points(21, true, 'C'));
        }

        [Fact]
        public void Limitrophes_FranceAndMaroc()
        {
            // The chosen code comes first, then its neighbours in the asserted order.
            Assert.Equal(new List<string> { "13", "30", "83", "84" }, Concours.GetDepartementAvecLimitrophes("France - Pétanque", "13"));
            Assert.Equal(new List<string> { "86", "16", "36", "37", "49", "79", "87" }, Concours.GetDepartementAvecLimitrophes("France - Pétanque", "86"));
            // For Maroc the codes are region names; Oriental comes back with eight neighbours
            // after it.
            Assert.Equal(9, Concours.GetDepartementAvecLimitrophes("Maroc", "Oriental").Count);
            Assert.Equal("Oriental", Concours.GetDepartementAvecLimitrophes("Maroc", "Oriental")[0]);
            // An unknown code comes back alone.
            Assert.Equal(new List<string> { "Nationaux" }, Concours.GetDepartementAvecLimitrophes("France - Pétanque", "Nationaux"));
        }

        /// <summary>A club's points read the same whatever the phone's decimal separator.</summary>
        [Fact]
        public void ClubPoints_MemeValeurSousToutesLesCultures()
        {
            // CurrentCulture is changed for this thread, so the finally block puts the saved
            // culture back for whatever runs next on it.
            var culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                // The same string gives 123 with '.' or ',' as the decimal separator, and the
                // fractional part is dropped.
                Assert.Equal(123, new Club { NbPoints = "123.75" }.NbPointsNumber);
                CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
                Assert.Equal(123, new Club { NbPoints = "123.75" }.NbPointsNumber);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Similarity_IgnoresCommonWordsAndRanksCloseNames()
        {
            // The extra words of the longer name and the leading space do not lower the score,
            // which stays at the maximum of 1.
            Assert.Equal(1, ResultatsConcoursListApi.CalculateSimilarity("Pétanque Club de la Boule Joyeuse", " Boule Joyeuse"));
            var close = ResultatsConcoursListApi.CalculateSimilarity("Boule Joyeuse", "Boule Joyeux");
            var far = ResultatsConcoursListApi.CalculateSimilarity("Boule Joyeuse", "Amicale Bouliste");
            Assert.True(close > far);
            Assert.True(close < 1);
            // With no word in common beyond the ignored ones, the score is 0.
            Assert.Equal(0, ResultatsConcoursListApi.CalculateSimilarity("Boule Joyeuse", "La Pétanque"));
        }
    }
}
