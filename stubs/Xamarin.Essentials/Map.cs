// Stand-in for Xamarin.Essentials' Map and Placemark (the phone's maps app; the portable build throws):
// it says which place the maps app would be asked to find.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class Placemark
    {
        public string Thoroughfare { get; set; }

        public string CountryName { get; set; }
    }

    public class MapLaunchOptions
    {
    }

    public static class Map
    {
        public static Task OpenAsync(Placemark placemark, MapLaunchOptions options)
        {
            if (placemark == null)
                throw new ArgumentNullException(nameof(placemark));

            var parts = new[] { placemark.Thoroughfare, placemark.CountryName }.Where(p => !string.IsNullOrWhiteSpace(p));
            Console.Out.WriteLine("map: " + string.Join(", ", parts));
            return Task.CompletedTask;
        }
    }
}
