using System.IO;
using Xunit;

namespace PetanqueCalendriers.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Started as the README says: the first launch opens Réglages once the server answered, the
        /// menu leads to the calculator, and the Properties saved at quit are read back at the next
        /// start, which opens the calendar.
        /// </summary>
        [Fact]
        public void FirstLaunch_Calculatrice_ThenPropertiesReadBack()
        {
            var properties = PhoneRun.Properties();

            var first = PhoneRun.RunAsReadme(properties, "menu");
            Assert.Contains("Départements selectionnés :", first);
            Assert.Contains("{France - Pétanque | Maroc}", first);
            var menu = PhoneRun.LastScreen(first);
            var calculette = PhoneRun.Number(menu, "Calculatrice Points de catégorisation");

            var output = PhoneRun.Run(properties, "menu", "tap " + calculette, "type 1 100", "show");
            var page = PhoneRun.LastScreen(output);
            var alert = PhoneRun.LastScreen(PhoneRun.Run(properties, "menu", "tap " + calculette, "type 1 100",
                "tap " + PhoneRun.Number(page, "bouton")));
            Assert.Contains("ALERTE: Points / Cela fait un concours A à 100 joueurs. / Le vainqueur gagne 4 points.", alert);

            Assert.True(File.Exists(properties));
            Assert.Contains("mainDepartment", File.ReadAllText(properties));
            var next = PhoneRun.Run(properties);
            Assert.Contains("DÉCEMBRE 2026 - 04", next);
            Assert.DoesNotContain("Départements selectionnés :", next);
        }
    }
}
