// Stand-in for Xamarin.Essentials' Browser (the phone's web browser; the portable build throws):
// the phone stand-in has no browser, so it says which address it would open.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri)
        {
            return OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
        }

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            Console.Out.WriteLine("browser: " + uri);
            return Task.CompletedTask;
        }
    }
}
