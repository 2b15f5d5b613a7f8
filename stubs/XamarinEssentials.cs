// Stand-in for Xamarin.Essentials' Platform and Connectivity, whose net10.0 build has no device:
// the network state is this machine's, unless the host sets it as a device's network is switched off.
using System.Linq;
using System.Net.NetworkInformation;
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public static class Connectivity
    {
        static NetworkAccess? access;
        /// <summary>Internet while an interface other than loopback is up, else None.</summary>
        public static NetworkAccess NetworkAccess
        {
            get => access ?? (NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up
                && n.NetworkInterfaceType != NetworkInterfaceType.Loopback) ? NetworkAccess.Internet : NetworkAccess.None);
            set => access = value;
        }
    }

    public static class Platform
    {
        public static void Init(Activity activity, Bundle bundle) { }
        /// <summary>Completes the permission requests that Essentials made; it makes none here.</summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }
}
