using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Newtonsoft.Json;

namespace PetanqueCalendriers.Tests
{
    /// <summary>
    /// Runs the phone stand-in (stubs/Phone) as a user starts it, with its own server replacement,
    /// one command a line, and returns what it printed.
    /// </summary>
    public static class PhoneRun
    {
        public static readonly string RepoRoot = FindRoot();

        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "PetanqueCalendriers.sln")))
            {
                dir = dir.Parent;
            }
            return dir.FullName;
        }

        /// <summary>
        /// A new Properties file in the phone's format holding the given values (bool, string or
        /// DateTime); with none, the app starts as at its first launch.
        /// </summary>
        public static string Properties(params (string Key, object Value)[] values)
        {
            var path = Path.Combine(Path.GetTempPath(), "petanque-tests-" + Guid.NewGuid().ToString("N") + ".json");
            if (values.Length > 0)
            {
                var typed = values.ToDictionary(v => v.Key, v => new[] { v.Value.GetType().FullName,
                    v.Value is DateTime d ? d.ToString("o", CultureInfo.InvariantCulture) : Convert.ToString(v.Value, CultureInfo.InvariantCulture) });
                File.WriteAllText(path, JsonConvert.SerializeObject(typed));
            }
            return path;
        }

        /// <summary>Properties of a user who chose département 13 in France, with no neighbours.</summary>
        public static string Departement13() =>
            Properties(("pays", "France - Pétanque"), ("mainDepartment", "13"), ("withLimitrophes", false), ("customDepartmentsMode", false));

        static readonly string FakeTime = Directory.GetDirectories("/usr/lib").Select(d => Path.Combine(d, "faketime", "libfaketime.so.1")).FirstOrDefault(File.Exists)
            ?? throw new FileNotFoundException("libfaketime manque : apt-get install faketime");

        /// <summary>
        /// Starts the phone (Phone.dll, built beside the tests; or `dotnet run` as the README does),
        /// types the commands, and returns everything it printed. The phone exits at end of input.
        /// </summary>
        public static string Run(string propertiesFile, params string[] commands) => Start(propertiesFile, false, commands);

        public static string RunAsReadme(string propertiesFile, params string[] commands) => Start(propertiesFile, true, commands);

        /// <summary>As Run, with the app pointed at the given server instead of its own replacement.</summary>
        public static string RunOn(string server, string propertiesFile, params string[] commands) => Start(propertiesFile, false, commands, server);

        /// <summary>An address on this machine where no server listens: every call to it is refused.</summary>
        public static string NoServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + port;
        }

        static string Start(string propertiesFile, bool asReadme, string[] commands, string server = null)
        {
            var config = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
            var phoneDll = Path.Combine(RepoRoot, "stubs", "Phone", "bin", config, "net10.0", "Phone.dll");
            var info = new ProcessStartInfo("dotnet")
            {
                WorkingDirectory = RepoRoot,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = System.Text.Encoding.UTF8,
                StandardInputEncoding = new System.Text.UTF8Encoding(false),
            };
            if (asReadme)
            {
                foreach (var arg in new[] { "run", "--no-build", "-c", config, "--project", "stubs/Phone", "--" })
                    info.ArgumentList.Add(arg);
            }
            else
            {
                info.ArgumentList.Add(phoneDll);
            }
            info.ArgumentList.Add("--properties");
            info.ArgumentList.Add(propertiesFile);
            // The phone starts its own server replacement when this is unset.
            info.Environment.Remove("PETANQUE_SERVER");
            if (server != null)
                info.Environment["PETANQUE_SERVER"] = server;
            // The phone's clock starts on 14 December 2026 (libfaketime), the day the tests read
            // the data from: some competitions past, with results, some to come.
            info.Environment["LD_PRELOAD"] = FakeTime;
            info.Environment["FAKETIME"] = "@2026-12-14 10:00:00";
            info.Environment["FAKETIME_DONT_FAKE_MONOTONIC"] = "1";
            // Under `dotnet run` only the phone (its apphost) gets that clock: MSBuild's node
            // start-up under it fails now and then.
            if (asReadme)
                info.Environment["FAKETIME_ONLY_CMDS"] = "Phone";

            using var process = Process.Start(info);
            var error = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEndAsync();
            foreach (var command in commands)
            {
                process.StandardInput.WriteLine(command);
            }
            process.StandardInput.Close();
            if (!process.WaitForExit(240000))
            {
                process.Kill(true);
                throw new TimeoutException("Le téléphone n'a pas fini : " + output.Result);
            }
            if (process.ExitCode != 0)
            {
                throw new Exception("Le téléphone a quitté avec " + process.ExitCode + " : " + error.Result + output.Result);
            }
            return output.Result;
        }

        /// <summary>The screen printed after the last command (from its last title line).</summary>
        public static string LastScreen(string output) => output.Substring(output.LastIndexOf("\n=====", output.LastIndexOf("===== fin =====", StringComparison.Ordinal) - 1, StringComparison.Ordinal));

        /// <summary>The number that the last screen gives an element whose line contains text.</summary>
        public static int Number(string screen, string text)
        {
            var line = screen.Split('\n').First(l => l.TrimStart().StartsWith("[") && l.Contains(text));
            line = line.TrimStart();
            return int.Parse(line.Substring(1, line.IndexOf(']') - 1));
        }
    }
}
