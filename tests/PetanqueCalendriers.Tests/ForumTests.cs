using System.Linq;
using Xunit;

namespace PetanqueCalendriers.Tests
{
    public class ForumTests
    {
        /// <summary>
        /// From a competition of the calendar, the forum signs in through the stand-in sign-in page,
        /// shows the club with its département and the subject with the date, posts a message under
        /// the member's name, and "Recharger..." finds nothing new.
        /// </summary>
        [Fact]
        public void Forum_SignIn_Post_Reload()
        {
            var properties = PhoneRun.Departement13();
            var calendar = PhoneRun.LastScreen(PhoneRun.Run(properties));
            var day = "tap " + PhoneRun.Number(calendar, "«16 décembre (1)»");
            // The day's rows come right after the day buttons.
            var row = "tap " + (calendar.Split('\n').Count(l => l.StartsWith("[")) + 1);
            var concours = PhoneRun.LastScreen(PhoneRun.Run(properties, day, row));
            var forum = "tap " + PhoneRun.Number(concours, "«Forum»");

            var output = PhoneRun.Run(properties, day, row, forum, "type 2 Bonjour à tous", "tap 3", "tap 2");
            var screens = output.Split("\n> ");
            var opened = PhoneRun.LastScreen(screens[3]);
            Assert.Contains("/login?response_type=code&client_id=YOUR_CLIENT_ID&redirect_uri=petanquecalendriers://", screens[3]);
            Assert.Contains("===== Forum =====\nPétanque du Garlaban (13)\nConcours Vétérans - Triplette - mercredi 16 décembre 2026\n"
                + "Recharger...\n[1] bouton «Recharger...»\n[2] saisie «» (Votre message...)\n[3] bouton «Envoyer»", opened);

            var posted = PhoneRun.LastScreen(screens[5]);
            var message = posted.Split('\n').Single(l => l.Contains("ligne:"));
            Assert.Matches(@"^\[1\] ligne: Camille Roux \| \d\d/\d\d/\d{4} \d\d:\d\d:\d\d \| Bonjour à tous$", message);

            var reloaded = PhoneRun.LastScreen(output);
            Assert.Contains("Pas de nouveaux messages...", reloaded);
            Assert.Contains(message, reloaded);
        }
    }
}
