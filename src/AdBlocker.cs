/*
 * Answers whether a URL's host, or any parent domain of it, appears in a host set that a
 * background AsyncTask started by init fills line by line from an asset file. isAd parses the URL
 * with OkHttp, then checks the host's dot-separated suffixes against the set. It holds a lock that
 * the loader also takes for each line it adds, so calls made before loading finishes simply see
 * fewer hosts. createEmptyResource gives a blank text response that a WebView can return in place
 * of a blocked request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Views.InputMethods;
using System.Timers;
using Android.Util;
using Uri = Android.Net.Uri;
using Environment = Android.OS.Environment;
using File = Java.IO.File;

using Square.OkHttp3;
using System.IO;
using Android.Text;
using System.Net.Sockets;
using Android.Preferences;
using Android.Media;
using Xamarin.Essentials;
using Android.Support.Design.Widget;
using Android.Webkit;
using Android.Support.V7.Widget;
using Android.Support.V4.App;
using static Android.Net.Wifi.WifiManager;
using static Android.Support.V4.App.ActivityCompat;
using static Android.Support.V4.Content.PermissionChecker;


using Android.Support.V4.Content;
using Android.Support.V7.App;
using static Android.Support.V7.Widget.DialogTitle;
using Java.Lang;
using Android.Support.Design.Card;
using static Android.Support.V7.Widget.RecyclerView;

namespace WormsZone
{
    public class AdBlocker
    {
        private const string AD_HOSTS_FILE = "pgl.yoyo.org.txt";
        /// <summary>
        /// Shared between the loader thread and callers of isAd; every access in this class locks
        /// on the set itself.
        /// </summary>
        private static readonly ISet<string> AD_HOSTS = new HashSet<string>();

        public static void init(Context context)
        {
            new AsyncTaskAdBlocker(context).Execute();
        }
        public static bool isAd(string url)
        {
            HttpUrl httpUrl = HttpUrl.Parse(url);
            lock (AD_HOSTS)
            {
                // An unparseable URL gives a null HttpUrl and falls back to an empty host, which
                // is never reported as an ad.
                return isAdHost(httpUrl != null ? httpUrl.Host() : "");
            }
        }    

        private static bool isAdHost(string host)
        {
            if (TextUtils.IsEmpty(host))
            {
                return false;
            }

            // Tries the full host, then recurses on the part after the first dot: "a.b.c" checks
            // "a.b.c", then "b.c", then stops at "c" because it has no dot, so a bare single label
            // never matches. The length test stops recursion on a trailing dot, as in "a.".
            int index = host.IndexOf(".", StringComparison.Ordinal);
            return index >= 0
                    && (AD_HOSTS.Contains(host)
                    || index + 1 < host.Length
                    && isAdHost(host.Substring(index + 1)));
        }


        public static Android.Webkit.WebResourceResponse createEmptyResource()
        {
            // A zero-byte body, so the page receives an empty response instead of the blocked
            // content.
            return new Android.Webkit.WebResourceResponse("text/plain", "utf-8",
                   new System.IO.MemoryStream(Encoding.ASCII.GetBytes("")));
        }

        private class AsyncTaskAdBlocker : AsyncTask
        {
            Context context;
            public AsyncTaskAdBlocker(Context context)
            {
                this.context = context;
            }
            protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
            {

                try
                {
                    // Only Java.IO.IOException is caught; the set then keeps whatever lines were
                    // added before the failure.
                    loadFromAssets(context);

                }
                catch (Java.IO.IOException)
                {
                }
                return null;
            }
            private static void loadFromAssets(Context context)
            {
                string line;
                using (var sr = new StreamReader(context.Assets.Open(AD_HOSTS_FILE)))
                {
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Each line is stored as read, untrimmed, and duplicates collapse in the
                        // set. Locking per line lets isAd callers interleave with the load.
                        lock (AD_HOSTS) AD_HOSTS.Add(line);
                    }
                }

            }
        }
    }
}
