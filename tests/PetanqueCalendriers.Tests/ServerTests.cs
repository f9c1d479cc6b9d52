using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using PetanqueCalendriers.Models;
using PetanqueCalendriers.ViewModels.SocialLogin;
using PetanqueServer;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace PetanqueCalendriers.Tests
{
    /// <summary>Tests that run the app's own code in this process share Xamarin.Forms' static state.</summary>
    [CollectionDefinition("EnProcessus", DisableParallelization = true)]
    public class EnProcessus
    {
    }

    [Collection("EnProcessus")]
    public class ServerTests
    {
        /// <summary>An Android platform that only says which platform it is.</summary>
        public class AndroidOnly : DispatchProxy
        {
            protected override object Invoke(MethodInfo method, object[] args) =>
                method.Name == "get_RuntimePlatform" ? Device.Android : throw new NotSupportedException(method.Name);
        }

        /// <summary>
        /// With PETANQUE_SERVER pointing at the server replacement, ConcoursFactory reads the
        /// calendar of 13 as a phone in France does: each date joined with its hour, the cancelled
        /// mark and the details kept.
        /// </summary>
        [Fact]
        public async Task ConcoursFactory_ReadsDepartementCalendar()
        {
            Environment.SetEnvironmentVariable("TZ", "Europe/Paris");
            TimeZoneInfo.ClearCachedData();
            Device.PlatformServices = DispatchProxy.Create<IPlatformServices, AndroidOnly>();
            using var server = new ServerHost(Path.Combine(PhoneRun.RepoRoot, "stubs", "Server", "data"));
            Environment.SetEnvironmentVariable("PETANQUE_SERVER", server.BaseAddress);
            try
            {
                var concours = await ConcoursFactory.GetConcoursForDepartment("Petanque", "13", "France - Pétanque");

                Assert.Equal(15, concours.Count);
                var garlaban = concours.Single(c => c.StartTime == new DateTime(2025, 9, 14, 14, 30, 0));
                Assert.Equal("Pétanque du Garlaban", garlaban.Club);
                Assert.Equal("13", garlaban.Departement);
                Assert.Contains("Josette Ricard", garlaban.Contacts);
                Assert.Equal(2, concours.Count(c => c.StartTime.Date == new DateTime(2026, 12, 19)));
                Assert.Equal("oui", concours.Single(c => c.StartTime.Date == new DateTime(2027, 1, 30)).Annulé);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PETANQUE_SERVER", null);
                // Settings read no Properties here: the next app in this process starts afresh.
                typeof(Settings).GetField("_singleton", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
        }

        /// <summary>A sign-in whose login page could not be reached opens it again at the next try, and signs in.</summary>
        [Fact]
        public async Task Connexion_ApresEchecRouvreLaPage()
        {
            var login = new SocialLoginViewModel();
            Environment.SetEnvironmentVariable("PETANQUE_SERVER", PhoneRun.NoServer());
            try
            {
                await login.Login(null);
                Assert.False(login.IsConnected);

                using var server = new ServerHost(Path.Combine(PhoneRun.RepoRoot, "stubs", "Server", "data"));
                Environment.SetEnvironmentVariable("PETANQUE_SERVER", server.BaseAddress);
                await login.Login(null);
                Assert.True(login.IsConnected);
                Assert.Equal("camille.roux", login.CurrentUser.UserName);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PETANQUE_SERVER", null);
            }
        }
    }
}
