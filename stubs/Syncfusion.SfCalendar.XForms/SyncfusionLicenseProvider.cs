// Stand-in for Syncfusion.Licensing (not served here): a licence check that accepts no key as valid and says
// so once on the error output; it never throws.
using System;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        static bool _reported;

        public static void RegisterLicense(string key)
        {
            if (!_reported)
            {
                _reported = true;
                Console.Error.WriteLine("Syncfusion : clé de licence non valide (stand-in : aucune clé n'est acceptée)");
            }
        }
    }
}
