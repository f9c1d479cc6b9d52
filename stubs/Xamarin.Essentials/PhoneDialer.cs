// Stand-in for Xamarin.Essentials' PhoneDialer (the phone's dialer; the portable build throws):
// it says which number the dialer would be opened with.
using System;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException()
        {
        }

        public FeatureNotSupportedException(string message)
            : base(message)
        {
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
                throw new ArgumentNullException(nameof(number));

            Console.Out.WriteLine("phone: " + number);
        }
    }
}
