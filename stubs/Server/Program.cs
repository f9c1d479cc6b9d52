// Replacement for the servers the app calls (its API, the federation's results site, sign-in),
// run on its own: `dotnet run --project stubs/Server [dossier de données] [port]`. It prints its
// address, to be given to the app as PETANQUE_SERVER, and serves until stopped (Ctrl+C).
using System;
using System.Threading;

namespace PetanqueServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string dataDir = args.Length > 0 ? args[0] : null;
            int port = args.Length > 1 ? int.Parse(args[1]) : 0;
            using (var host = new ServerHost(dataDir, port))
            {
                Console.WriteLine("Serveur : " + host.BaseAddress);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
