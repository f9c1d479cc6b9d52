// Stand-in for the phone (platform head): starts the app as a Xamarin.Forms head does (a French
// phone, its platform services, its main thread), then reads commands from standard input, one a
// line, and prints the screen as text once the app is idle after each one.
// Start: dotnet run --project stubs/Phone [-- --properties FILE]
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PetanqueCalendriers;
using PetanqueServer;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    static class Program
    {
        public static MainLoop Loop { get; private set; }

        public static volatile bool QuitRequested;

        static int Main(string[] args)
        {
            int at = Array.IndexOf(args, "--properties");
            var propertiesPath = at >= 0 && at + 1 < args.Length ? args[at + 1]
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".petanquecalendriers", "properties.json");

            // A phone in France.
            Environment.SetEnvironmentVariable("TZ", "Europe/Paris");
            TimeZoneInfo.ClearCachedData();
            var french = new CultureInfo("fr-FR");
            CultureInfo.DefaultThreadCurrentCulture = french;
            CultureInfo.DefaultThreadCurrentUICulture = french;
            CultureInfo.CurrentCulture = french;
            CultureInfo.CurrentUICulture = french;
            Console.OutputEncoding = new UTF8Encoding(false);
            Console.InputEncoding = new UTF8Encoding(false);
            DiagnosticListener.AllListeners.Subscribe(new HttpWatch());

            ServerHost server = null;
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PETANQUE_SERVER")))
            {
                server = new ServerHost();
                Environment.SetEnvironmentVariable("PETANQUE_SERVER", server.BaseAddress);
            }

            Loop = new MainLoop();
            var screen = new Screen();
            Loop.AfterEach = screen.Reconcile;
            Loop.Invoke(() =>
            {
                Device.PlatformServices = new PhonePlatformServices();
                Device.Info = new PhoneDeviceInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                DependencyService.RegisterSingleton<IDeserializer>(new PropertiesFile(propertiesPath));
                DependencyService.Register<IAdmobInterstitial, PhoneAd>();
                DependencyService.Register<IFirebaseAnalytics, PhoneAnalytics>();
                screen.Listen();
                var app = new App();
                app.SendStart();
            });
            WaitIdle();
            Loop.Invoke(screen.Print);

            string line;
            while (!QuitRequested && (line = Console.In.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                Console.WriteLine("> " + line);
                if (line == "quit")
                {
                    break;
                }
                Loop.Invoke(() => screen.Run(line));
                WaitIdle();
                Loop.Invoke(screen.Print);
            }

            // Leaving the app: it goes to sleep and its Properties are saved.
            Task saved = null;
            Loop.Invoke(() => saved = Application.Current.SendSleepAsync());
            saved.Wait();
            Console.Out.Flush();
            server?.Dispose();
            return 0;
        }

        /// <summary>
        /// Waits until the main loop has had nothing to do for 300 ms, no HTTP request has been in
        /// flight for 300 ms (the app reads the body after it ends) and no delay or timer ends within the
        /// next second; 20 s at most.
        /// </summary>
        static void WaitIdle()
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < 20000)
            {
                if (Loop.QuietFor(300) && HttpWatch.QuietFor(300) && !DelaySoon())
                {
                    return;
                }
                Thread.Sleep(20);
            }
        }

        static readonly BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        static readonly Type TimerQueueType = typeof(Timer).Assembly.GetType("System.Threading.TimerQueue");

        static object Field(object target, string name) => target.GetType().GetField(name, All).GetValue(target);

        /// <summary>
        /// Whether a Task.Delay (the app's waits, its timers) ends within a second: the runtime's timer queues say.
        /// A host's own wait for a process (a test host polls its parent every 100 ms) is not the app's.
        /// </summary>
        static bool DelaySoon()
        {
            foreach (var queue in (Array)TimerQueueType.GetProperty("Instances", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
            {
                lock ((Lock)TimerQueueType.GetProperty("SharedLock", All).GetValue(queue))
                {
                    foreach (var list in new[] { "_shortTimers", "_longTimers" })
                    {
                        for (var timer = Field(queue, list); timer != null; timer = Field(timer, "_next"))
                        {
                            var state = Field(timer, "_state");
                            if (state?.GetType().FullName.StartsWith("System.Threading.Tasks.Task+DelayPromise") == true
                                && typeof(Task).GetField("m_continuationObject", All).GetValue(state)?.GetType().FullName.Contains("ProcessWaitState") != true
                                && (long)Field(timer, "_startTicks") + (uint)Field(timer, "_dueTime") - Environment.TickCount64 <= 1000)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
    }

    /// <summary>The main thread: one queue of work, run in order, with its SynchronizationContext.</summary>
    sealed class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback, object)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
        int _pending;
        long _lastWork = Environment.TickCount64;

        public MainLoop()
        {
            Thread = new Thread(Run) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        public Thread Thread { get; }

        /// <summary>Runs after each piece of work, as a renderer follows the app's changes.</summary>
        public Action AfterEach { get; set; }

        public override SynchronizationContext CreateCopy() => this;

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref _pending);
            _queue.Add((d, state));
        }

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        /// <summary>Runs an action on the main thread and waits for it; its exception comes back here.</summary>
        public void Invoke(Action action)
        {
            if (Thread.CurrentThread == Thread)
            {
                action();
                return;
            }
            var done = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(_ =>
            {
                try
                {
                    action();
                    done.SetResult();
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }, null);
            done.Task.GetAwaiter().GetResult();
        }

        public bool QuietFor(int milliseconds)
            => Volatile.Read(ref _pending) == 0 && Environment.TickCount64 - Interlocked.Read(ref _lastWork) >= milliseconds;

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var (d, state) in _queue.GetConsumingEnumerable())
            {
                foreach (var work in new[] { () => d(state), AfterEach })
                {
                    try
                    {
                        work?.Invoke();
                    }
                    catch (Exception e)
                    {
                        Report(e);
                    }
                }
                Interlocked.Exchange(ref _lastWork, Environment.TickCount64);
                Interlocked.Decrement(ref _pending);
            }
        }

        /// <summary>What would crash the app on a phone is printed, and the phone goes on.</summary>
        public static void Report(Exception e)
        {
            Console.WriteLine("exception: " + e.GetType().Name + ": " + e.Message);
            Console.Error.WriteLine(e);
        }
    }

    /// <summary>Counts the app's HTTP requests in flight and when the last one ended.</summary>
    sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static int _inFlight;
        static long _lastEnd;

        public static bool QuietFor(int milliseconds)
            => Volatile.Read(ref _inFlight) == 0 && Environment.TickCount64 - Interlocked.Read(ref _lastEnd) >= milliseconds;

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
            {
                listener.Subscribe(this);
            }
        }

        public void OnNext(KeyValuePair<string, object> value)
        {
            if (value.Key == "System.Net.Http.HttpRequestOut.Start" || value.Key == "System.Net.Http.HttpRequestOut.Stop")
            {
                Interlocked.Exchange(ref _lastEnd, Environment.TickCount64);
                Interlocked.Add(ref _inFlight, value.Key.EndsWith(".Start") ? 1 : -1);
            }
        }

        public void OnCompleted() { }

        public void OnError(Exception error) { }
    }
}
