// Stand-in for the phone (platform head): the platform services a Xamarin.Forms head gives the
// shared code (main thread, timers, sizes, device info, system resources), the file that keeps
// Application.Properties, and the platform's ad and analytics services, which print what they
// are asked.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using PetanqueCalendriers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    sealed class PhonePlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => Thread.CurrentThread != Program.Loop.Thread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light in this stub, whereas Android reports the system's light or dark setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Program.Loop.Post(_ => action(), null);

        public Ticker CreateTicker() => new PhoneTicker();

        public Assembly[] GetAssemblies()
        {
            var app = typeof(App).Assembly;
            var stubs = app.GetReferencedAssemblies()
                .Where(n => !n.Name.StartsWith("System") && !n.Name.StartsWith("Microsoft") && n.Name != "netstandard" && n.Name != "mscorlib")
                .Select(Assembly.Load);
            return new[] { app, typeof(View).Assembly, typeof(PhonePlatformServices).Assembly }.Concat(stubs).Distinct().ToArray();
        }

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            var sizes = new Dictionary<NamedSize, double>
            {
                [NamedSize.Micro] = 10, [NamedSize.Small] = 14, [NamedSize.Medium] = 17, [NamedSize.Large] = 22,
                [NamedSize.Body] = 16, [NamedSize.Caption] = 12, [NamedSize.Title] = 24, [NamedSize.Subtitle] = 16,
            };
            return sizes.TryGetValue(size, out var points) ? points : 14;
        }

        /// <summary>
        /// Always Color.Default here, whereas Android resolves the names of its system colours.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        // Images are never drawn here, so nothing downloads them.
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            => throw new NotSupportedException("Pas de téléchargement d'images sur ce téléphone.");

        /// <summary>
        /// Throws here, whereas Android gives the app its isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        /// <summary>
        /// Only prints the URI, whereas Android starts an activity to open it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("browser: " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Program.Loop.Post(async _ =>
            {
                do
                {
                    await Task.Delay(interval);
                }
                while (callback());
            }, null);
        }

        /// <summary>
        /// Only sets the flag that ends Program's input loop, whereas Android finishes the
        /// activity.
        /// </summary>
        public void QuitApplication() => Program.QuitRequested = true;

        /// <summary>
        /// Every view measures at most 100 wide and exactly 20 high, whereas Android measures the
        /// native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            => new SizeRequest(new Size(double.IsInfinity(widthConstraint) ? 100 : Math.Min(widthConstraint, 100), 20));
    }

    /// <summary>Animation frames every 16 ms on the main loop while something animates.</summary>
    sealed class PhoneTicker : Ticker
    {
        bool _enabled;

        protected override void EnableTimer()
        {
            if (_enabled)
            {
                return;
            }
            _enabled = true;
            Program.Loop.Post(async _ =>
            {
                while (_enabled)
                {
                    await Task.Delay(16);
                    if (_enabled)
                    {
                        SendSignals();
                    }
                }
            }, null);
        }

        protected override void DisableTimer() => _enabled = false;
    }

    /// <summary>A 1080 x 2340 phone at 3 pixels per unit, held upright.</summary>
    sealed class PhoneDeviceInfo : DeviceInfo
    {
        public PhoneDeviceInfo() => CurrentOrientation = DeviceOrientation.Portrait;

        public override Size PixelScreenSize => new Size(1080, 2340);

        public override Size ScaledScreenSize => new Size(360, 780);

        public override double ScalingFactor => 3;
    }

    sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// Keeps Application.Properties in a JSON file: each value as its type name and its invariant
    /// text, so bools, strings and dates come back as they went in.
    /// </summary>
    sealed class PropertiesFile : IDeserializer
    {
        readonly string _path;

        public PropertiesFile(string path) => _path = path;

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> properties = new Dictionary<string, object>();
            if (File.Exists(_path))
            {
                var stored = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(_path));
                foreach (var pair in stored)
                {
                    properties[pair.Key] = FromText(pair.Value[0], pair.Value[1]);
                }
            }
            return Task.FromResult(properties);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            var stored = properties.ToDictionary(p => p.Key, p => ToText(p.Value));
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
            var options = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            File.WriteAllText(_path, JsonSerializer.Serialize(stored, options));
            return Task.CompletedTask;
        }

        static string[] ToText(object value)
        {
            var text = value is DateTime date ? date.ToString("o", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
            return new[] { value?.GetType().FullName ?? "null", text ?? "" };
        }

        static object FromText(string type, string text)
        {
            if (type == typeof(DateTime).FullName)
            {
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            return type == "null" ? null : Convert.ChangeType(text, Type.GetType(type), CultureInfo.InvariantCulture);
        }
    }

    /// <summary>The platform's interstitial ad: says which ad unit it would show.</summary>
    public sealed class PhoneAd : IAdmobInterstitial
    {
        public void Show(string adUnit) => Console.WriteLine("ad: interstitiel " + adUnit);
    }

    /// <summary>The platform's analytics: says which event it would send.</summary>
    public sealed class PhoneAnalytics : IFirebaseAnalytics
    {
        public void SendEvent(string eventId) => Console.WriteLine("analytics: " + eventId);

        public void SendEvent(string eventId, string paramName, string value)
            => Console.WriteLine("analytics: " + eventId + " " + paramName + "=" + value);

        public void SendEvent(string eventId, IDictionary<string, string> parameters)
            => Console.WriteLine("analytics: " + eventId + string.Concat((parameters ?? new Dictionary<string, string>()).Select(p => " " + p.Key + "=" + p.Value)));
    }
}
