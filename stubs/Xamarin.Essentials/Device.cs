// Stand-in for Xamarin.Essentials' Connectivity and DeviceInfo (the portable build throws):
// the phone stand-in is an Android phone with Internet access.
using System;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Internet
    }

    public static class Connectivity
    {
        /// <summary>
        /// Fixed at Internet; Xamarin.Essentials reports the current connection.
        /// </summary>
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string _name;

        DevicePlatform(string name)
        {
            _name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public bool Equals(DevicePlatform other) => _name == other._name;

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => _name == null ? 0 : _name.GetHashCode();

        public override string ToString() => _name ?? string.Empty;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Fixed at Android; Xamarin.Essentials reports the running platform.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
    }
}
