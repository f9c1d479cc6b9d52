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

            var first = PhoneRun.RunAsReadme(properties, "menu", "tap 19", "type 1 100", "tap 7");
            var screens = first.Split("\n> ");
            Assert.Contains("Départements selectionnés :", screens[0]);
            Assert.Contains("{France - Pétanque | Maroc}", screens[0]);
            Assert.Contains("[19] ligne: Calculatrice Points de catégorisation", screens[1]);
            Assert.Contains("ALERTE: Points / Cela fait un concours A à 100 joueurs. / Le vainqueur gagne 4 points.", PhoneRun.LastScreen(first));

            Assert.True(File.Exists(properties));
            Assert.Contains("mainDepartment", File.ReadAllText(properties));
            var next = PhoneRun.Run(properties);
            Assert.Contains("DÉCEMBRE 2026 - 04", next);
            Assert.DoesNotContain("Départements selectionnés :", next);
        }
    }
}
