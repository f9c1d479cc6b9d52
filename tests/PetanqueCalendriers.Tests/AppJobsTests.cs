using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using PetanqueCalendriers.Models;
using Plugin.InAppBilling;
using Xamarin.Forms;
using Xunit;

namespace PetanqueCalendriers.Tests
{
    public class AppJobsTests
    {
        /// <summary>
        /// First launch: Maroc gives ligues and no expert mode; neighbours of 13; expert mode alerts when
        /// empty, keeps known typed codes; "Joueurs" shows an ad, the calendar right after none. Back
        /// in Réglages, Maroc leaves the typed list behind.
        /// </summary>
        [Fact]
        public void Reglages_PaysVoisinsExpert_PuisJoueurs()
        {
            var output = PhoneRun.Run(PhoneRun.Properties(), "pick 1 Maroc", "pick 1 France - Pétanque", "pick 3 13", "toggle 4",
                "toggle 2", "tap 4", "ok", "type 3 4-13-99-83x", "tap 5", "menu", "tap 1", "menu", "tap 2", "pick 1 Maroc");
            var screens = output.Split("\n> ");
            Assert.Contains("Ligue :\n[2] choix «Atlas Saïs» {Atlas Saïs | Chaouia | Oriental}", screens[1]);
            Assert.DoesNotContain("Mode expert", screens[1]);
            Assert.Contains("Mode expert\n[2] interrupteur non\nDépartement :\n[3] choix «04» {04 | 13 | 30 | 83 | 84}", screens[2]);
            Assert.Contains("Départements selectionnés :\n13-30-83-84\n", screens[4]);
            Assert.Contains("[3] saisie «»\nDépartements selectionnés :\n[4] bouton «Calendrier»", screens[5]);
            Assert.Contains("ALERTE: Alerte / Veuillez selectionner au moins un département / [cancel: OK]", screens[6]);
            Assert.Contains("[3] saisie «4-13-99-83»\nDépartements selectionnés :\n04-13-83\n", screens[8]);
            Assert.Contains("ad: interstitiel YOUR-ANDROID-AD-UNIT-ID\n", screens[9]);
            Assert.Contains("===== 14 DÉCEMBRE 2026 =====", screens[11]);
            Assert.Contains("Ligues selectionnées :\nAtlas Saïs-Oriental-", screens[14]);
            Assert.Single(Regex.Matches(output, "ad: interstitiel"));
        }

        /// <summary>Unpaid store: donation and restore fail, a wrong code is refused; no badge, ads at the next start.</summary>
        [Fact]
        public void Membre_StoreNonPaye_RestaurationEtCodeInvalide()
        {
            var properties = PhoneRun.Departement13();
            var output = PhoneRun.Run(properties, "menu", "tap 16", "tap 1", "ok", "tap 5", "ok", "ok",
                "tap 6", "type 7 0", "tap 8", "ok", "menu", "tap 1", "tap 5", "tap 8");
            var screens = output.Split("\n> ");
            Assert.Contains("store: achat petanque_don_1.99 non payé", screens[3]);
            Assert.Contains("ALERTE: Erreur / Achat annulé : aucun paiement n'a été effectué. / [cancel: OK]", screens[3]);
            Assert.Contains("ALERTE: Subcriptions / Nous n'avons trouvé aucun achat / [cancel: OK]", screens[5]);
            Assert.Contains("ALERTE: Désolé / Nous ne trouvons pas votre achat précédent, peut-être était ce avec un autre compte ?", screens[6]);
            Assert.Contains("ALERTE: Code invalide / Code invalide / [cancel: OK]", screens[10]);
            Assert.Contains("===== Concours =====\nSoutenez l'application en cliquant ici !\n", screens[15]);

            Assert.Contains("ad: interstitiel", PhoneRun.Run(properties));
        }

        /// <summary>The three Contact buttons open their addresses.</summary>
        [Fact]
        public void Contact_TroisBoutons()
        {
            var output = PhoneRun.Run(PhoneRun.Departement13(), "menu", "tap 17", "tap 1", "tap 2", "tap 3");
            Assert.Contains("browser: https://www.facebook.com/exampleboulesapp\n===== Contact =====", output);
            Assert.Contains("> tap 2\nbrowser: https://www.boules-agenda.example/concours\n", output);
            Assert.Contains("> tap 3\nbrowser: https://www.boules-agenda.example/affiche-application\n", output);
        }

        /// <summary>The partners with their images; "J'en profite !" sends its event and opens the address.</summary>
        [Fact]
        public void BonsPlans_JenProfite()
        {
            var output = PhoneRun.Run(PhoneRun.Departement13(), "menu", "tap 20", "tap 4");
            Assert.Contains("===== Bons plans partenaires =====\nProfitez des bons plans négociés pour vous\n"
                + "[1] ligne: image: broutybonplans.png | image: profites2.png\n  [2] bouton «J'en profite !»\n"
                + "[3] ligne: image: bonusQualetia.jpg | image: profites2.png\n  [4] bouton «J'en profite !»\n", output);
            var link = "https://boutique-partenaire.example/products/petanque-tout-terrain";
            Assert.Contains("> tap 4\nanalytics: " + link + "\nbrowser: " + link + "\n", output);
        }

        /// <summary>The shop: its web view, its title, and the toolbar item opening it in the browser.</summary>
        [Fact]
        public void Boutique_WebViewEtNavigateur()
        {
            var output = PhoneRun.Run(PhoneRun.Departement13(), "menu", "tap 18", "tap 1");
            Assert.Contains("===== Boutique Pétanque Calendriers =====\n[1] outil «Ouvrir dans le navigateur»\n"
                + "web: https://www.calendar-shop.example/boutique\n", output);
            Assert.Contains("> tap 1\nbrowser: https://www.calendar-shop.example/boutique\n", output);
        }

        /// <summary>The viewer holds the embedded rules PDF.</summary>
        [Fact]
        public void Reglement_PdfEmbarque()
        {
            var size = new FileInfo(Path.Combine(PhoneRun.RepoRoot, "src", "REGLEMENT2022.pdf")).Length;
            var screen = PhoneRun.LastScreen(PhoneRun.Run(PhoneRun.Departement13(), "menu", "tap 15"));
            Assert.Contains("===== Règlement =====\nDocument PDF : 1 page(s), " + size + " octets", screen);
        }

        /// <summary>A B contest under grid B counts 100 teams as 75; 20 teams of a B contest are below 16.</summary>
        [Fact]
        public void Calculatrice_ConcoursB_GrilleB()
        {
            var output = PhoneRun.Run(PhoneRun.Departement13(), "menu", "tap 19", "type 1 100", "toggle 3", "toggle 5", "tap 7", "ok",
                "type 1 20", "tap 7");
            Assert.Contains("ALERTE: Points / Cela fait un concours B à 75 joueurs. / Le vainqueur gagne 3 points. / "
                + "Le finaliste gagne 2 points. / Les Demi-finalistes gagnent 1 points. / [cancel: OK]", output);
            Assert.Contains("ALERTE: Points / Il n'y a pas de points à prendre en dessous de 16 joueurs.", PhoneRun.LastScreen(output));
        }

        /// <summary>With ShowPub off, neither the calendar nor the players page shows an ad; analytics still go out.</summary>
        [Fact]
        public void Pubs_AucuneSansShowPub_AnalyticsEnvoyes()
        {
            var properties = PhoneRun.Properties(("pays", "France - Pétanque"), ("mainDepartment", "13"), ("withLimitrophes", false),
                ("customDepartmentsMode", false), ("showPub", false));
            var output = PhoneRun.Run(properties, "menu", "tap 5");
            Assert.DoesNotContain("ad:", output);
            Assert.Contains("analytics: Affichage_MonCalendrier\n", output);
            Assert.Contains("analytics: Affichage_JoueursPage\n", output);
        }
    }

    /// <summary>The one app run in this process: the store answers paid, as only a test may set it.</summary>
    [Collection("EnProcessus")]
    public class AppJobsEnProcessusTests
    {
        /// <summary>Phone commands; an action runs on the phone's main loop before the command after it.</summary>
        class Commands : TextReader
        {
            readonly Queue<object> _items;

            public Commands(params object[] items) => _items = new Queue<object>(items);

            public override string ReadLine()
            {
                while (_items.Count > 0 && _items.Peek() is Action action)
                {
                    ((Action)_items.Dequeue())();
                }
                return _items.Count > 0 ? (string)_items.Dequeue() : null;
            }
        }

        /// <summary>What the phone prints; as the phone sets Console.InputEncoding (dropping Console.In) before it prints, In is set then.</summary>
        class Output : TextWriter
        {
            readonly StringBuilder _text = new StringBuilder();
            readonly TextReader _commands;

            public Output(TextReader commands) => _commands = commands;

            public override Encoding Encoding => Encoding.UTF8;

            public override void Write(char value)
            {
                if (_text.Length == 0)
                {
                    Console.SetIn(_commands);
                }
                _text.Append(value);
            }

            public override string ToString() => _text.ToString();
        }

        /// <summary>
        /// A paid donation switches the ads off and gives the bronze badge; NavigateFromMenu(7), which
        /// no menu row reaches, shows AboutPage. The next start shows no ad and the badge.
        /// </summary>
        [Fact]
        public void DonPaye_SansPubAvecBadge_PuisAbout()
        {
            var properties = PhoneRun.Departement13();
            var program = Assembly.Load("Phone").GetType("Phone.Program");
            Action about = () => ((SynchronizationContext)program.GetProperty("Loop").GetValue(null)).Send(
                _ => ((Views.MainPage)Application.Current.MainPage).NavigateFromMenu(7), null);
            var writer = new Output(new Commands("menu", "tap 16", "tap 1", "ok", about, "show"));
            var (stdin, stdout, culture, uiCulture) = (Console.In, Console.Out, CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture);
            var server = Environment.GetEnvironmentVariable("PETANQUE_SERVER");
            InAppBillingStandIn.AnswerPaid = true;
            try
            {
                Environment.SetEnvironmentVariable("PETANQUE_SERVER", null);
                Console.SetOut(writer);
                var main = program.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
                Assert.Equal(0, main.Invoke(null, new object[] { new[] { "--properties", properties } }));
            }
            finally
            {
                InAppBillingStandIn.AnswerPaid = false;
                Console.SetIn(stdin);
                Console.SetOut(stdout);
                Environment.SetEnvironmentVariable("PETANQUE_SERVER", server);
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = null;
                (CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture) = (culture, uiCulture);
                typeof(Settings).GetField("_singleton", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
            var screens = writer.ToString().Split("\n> ");
            Assert.Contains("store: achat petanque_don_1.99 payé\nstore: achat petanque_don_1.99 confirmé\n", screens[3]);
            Assert.Matches(@"ALERTE: Merci / Merci pour votre soutien, les publicités sont maintenant désactivées jusqu'au \d\d/\d\d/\d{4}\. /", screens[3]);
            Assert.Contains("===== About =====\nimage: xamarin_logo.png\nAppName 1.0\n", screens[5]);

            var next = PhoneRun.Run(properties, "tap 5", "tap 8");
            Assert.DoesNotContain("ad:", next);
            Assert.Contains("===== Concours =====\nimage: badgeBronze.png\nMembre Bronze, je soutiens l'application !\n", next);
        }
    }
}
