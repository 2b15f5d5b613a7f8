/*
 * The activity shows a full-screen landscape WebView that loads a browser game page and passes its
 * network requests through AdBlocker. It also shows the app's own banner ad, and after a minute an
 * interstitial ad. OnCreate attaches GameWebViewClient, which hides the view while a page loads,
 * answers one audio asset with an empty body and replaces ad URLs with an empty resource, caching
 * each URL's verdict. When loading finishes the client reveals the page and hides the spinner and
 * an overlay element. The spinner and floating button are static fields set in OnCreate and read
 * by the client and the delayed callback. Global exception handlers are added in OnCreate and
 * removed in OnDestroy.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Ads;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Square.OkHttp3;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using Xamarin.Essentials;
using MediaPlayer = Android.Media.MediaPlayer;
using Uri = Android.Net.Uri;

namespace WormsZone
{
    /// <summary>
    /// Declaring screen size and orientation changes makes the activity handle rotation itself
    /// instead of being recreated, so the WebView and the running game are not reloaded.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme", MainLauncher = true, HardwareAccelerated = true,
         ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,
        ScreenOrientation=ScreenOrientation.Landscape)]
    public class MainActivity : AppCompatActivity
    {
        /// <summary>
        /// Created in OnCreate and stopped in OnPause, so OnPause relies on OnCreate having
        /// assigned it.
        /// </summary>
        Timer timer;
        AdView adView;
        /// <summary>
        /// Holds the one-minute interstitial callback; it is set to null once that callback runs,
        /// so OnDestroy only clears it if it is still pending.
        /// </summary>
        Handler handler;
        /// <summary>
        /// Shows the interstitial as soon as it finishes loading, rather than waiting for a later
        /// trigger.
        /// </summary>
        private class AdListener : Android.Gms.Ads.AdListener
        {
            private MainActivity activity;
            Android.Gms.Ads.InterstitialAd _interstitialAd;
            public AdListener(MainActivity activity, Android.Gms.Ads.InterstitialAd interstitialAd)
            {
                this.activity = activity;
                _interstitialAd = interstitialAd;
            }
            public override void OnAdLoaded()
            {
                base.OnAdLoaded();
                _interstitialAd.Show();
            }
            public override void OnAdClosed()
            {
            }
        }
        /// <summary>
        /// Stays null until the delayed callback creates it about sixty seconds after OnCreate,
        /// which is why OnDestroy checks it before disposing.
        /// </summary>
        Android.Gms.Ads.InterstitialAd mInterstitialAd;
        private class GameWebViewClient : WebViewClient
        {
            Android.Gms.Ads.InterstitialAd _interstitialAd;
            MainActivity _mainActivity;
            string url = "";
            /// <summary>
            /// Maps each requested URL to its ad verdict so that AdBlocker.isAd runs once per
            /// distinct URL; the WebView calls ShouldInterceptRequest off the UI thread, so access
            /// is locked.
            /// </summary>
            private readonly IDictionary<string, bool> mLoadedUrls = new Dictionary<string, bool>();
            /// <summary>
            /// Only the overload that takes a request object reads this flag.
            /// </summary>
            private readonly bool mAdBlockEnabled;
            public GameWebViewClient(String url , Android.Gms.Ads.InterstitialAd interstitialAd , MainActivity mainActivity , bool adBlockEnabled)
            {
                this.url = url;
                this._interstitialAd=interstitialAd;
                _mainActivity = mainActivity;
                mAdBlockEnabled = adBlockEnabled;
            }

            /// <summary>
            /// Hides the WebView entirely so the WebView's own error page is not shown to the user.
            /// </summary>
            public override void OnReceivedError(WebView view, [GeneratedEnum] ClientError errorCode, string description, string failingUrl)
            {
                failingUrl = ""; description = "";
                view.Visibility = ViewStates.Gone;
                base.OnReceivedError(view, errorCode, description, failingUrl);
            }

            /// <summary>
            /// For the theme audio URL this returns an empty plain-text response, so the track gets
            /// no data and no network request is made for it.
            /// </summary>
            public override WebResourceResponse ShouldInterceptRequest(WebView view, string url)
            {
                try
                {
                    if (url == "https://worms.zone/game/noso/assets/sounds/theme3.mp3")
                    {
                        return new Android.Webkit.WebResourceResponse("text/plain", "utf-8", new System.IO.MemoryStream(Encoding.ASCII.GetBytes("")));
                    }
                    bool ad;
                    // The lock covers both the lookup and the Add, so two threads cannot add the
                    // same key; Dictionary.Add throws on a duplicate key.
                    lock (mLoadedUrls)
                    if (!mLoadedUrls.ContainsKey(url))
                    {
                        ad = AdBlocker.isAd(url);
                        mLoadedUrls.Add(url, ad);
                    }
                    else
                    {
                        // Reads the stored verdict. For example, if the first request for a URL
                        // stored true, a second request takes this branch and gets true without
                        // calling isAd again.
                        var cachedEntries = mLoadedUrls.Where(h => h.Key == url);
                        if (cachedEntries.Count()>0)
                        {
                            ad = cachedEntries.FirstOrDefault().Value;
                        }
                        else
                        {
                            ad = false;
                        }
                    }
                    // A blocked URL gets AdBlocker's empty resource; otherwise the base call lets
                    // the WebView load the resource normally.
                    return ad ? AdBlocker.createEmptyResource() : base.ShouldInterceptRequest(view, url);
                }catch(Exception)
                {
                    // Any failure during the lookup falls back to normal loading, so an error here
                    // never stops a resource from loading.
                    return base.ShouldInterceptRequest(view, url);
                }
            }

            /// <summary>
            /// Follows the same steps as the string overload, but returns early when ad blocking is
            /// off, which leaves the cache untouched.
            /// </summary>
            public override WebResourceResponse ShouldInterceptRequest(WebView view, IWebResourceRequest request)
            {
                try
                {
                    string url = request.Url.ToString();
                    if(url == "https://worms.zone/game/noso/assets/sounds/theme3.mp3")
                    {
                        return new Android.Webkit.WebResourceResponse("text/plain", "utf-8", new System.IO.MemoryStream(Encoding.ASCII.GetBytes("")));
                    }
                    
                    if (!mAdBlockEnabled)
                    {
                        return base.ShouldInterceptRequest(view,request);
                    }
                   
                        bool ad;
                    lock (mLoadedUrls)
                        if (!mLoadedUrls.ContainsKey(url))
                        {
                            ad = AdBlocker.isAd(url);
                            mLoadedUrls.Add(url, ad);
                        }
                        else
                        {
                            var cachedEntries = mLoadedUrls.Where(h => h.Key == url);
                            if (cachedEntries.Count()>0)
                            {
                                ad = cachedEntries.FirstOrDefault().Value;
                            }
                            else
                            {
                                ad = false;
                            }
                        }
                        return ad ? AdBlocker.createEmptyResource() : base.ShouldInterceptRequest(view, request);
                    
           
                }catch(Exception)
                {
                    return base.ShouldInterceptRequest(view, request);
                }

               

            }

            /// <summary>
            /// Returning true keeps every navigation inside this WebView, so links never open
            /// another app. Every URL except the privacy page is loaded here, and the privacy link
            /// does nothing.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView view, String url)
            {
                if (url.Equals(url) && !url.Equals("https://worms.zone/privacy")) {
                    view.LoadUrl(url);
                }
                return true;
            }
            public override void OnLoadResource(WebView view, string url)
            {
                base.OnLoadResource(view, url);
            }
            public override void OnUnhandledInputEvent(WebView view, InputEvent e)
            {
                base.OnUnhandledInputEvent(view, e);
            }

            /// <summary>
            /// Hidden while loading so a partly drawn page is not shown; OnPageFinished makes it
            /// visible again.
            /// </summary>
            public override void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon)
            {
                
                view.Visibility = ViewStates.Invisible;
            }
            public override void OnPageFinished(WebView view, string url)
            {
                // Reads the static spinner that OnCreate assigned before the page was first
                // loaded.
                MainActivity.spinner.Visibility=ViewStates.Gone;
                view.Visibility = ViewStates.Visible;
                base.OnPageFinished(view, url);
                // Injected script that hides the page element with id overlay; if the page has no
                // such element the script fails inside the page only.
                view.LoadUrl("javascript:(function() {  var x = document.getElementById('overlay');  x.style.display = 'none'; })()");
            }

        }
        protected override void OnPause()
        {
            timer.Stop();
            
            base.OnPause();

        }
        /// <summary>
        /// Checks connectivity on each resume. Without Internet access it shows a toast and calls
        /// Finish, but the method carries on, so adView.Resume still runs.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
           
            NetworkAccess networkAccess = Connectivity.NetworkAccess;

            if (networkAccess != NetworkAccess.Internet)
            {
                Toast.MakeText(this, "Make sure to connect to the Internet", ToastLength.Short).Show();
                Finish();
            }
            if (adView != null)
            {
                adView.Resume();
            }
        }
        protected override void OnDestroy()
        {
            // Removes the delayed interstitial callback if it has not run yet.
            if (handler != null)
            {
                // A null token removes every pending callback and message, including the delayed
                // interstitial setup.
                handler.RemoveCallbacksAndMessages(null);
            }
            // Unsubscribing stops the static events from keeping a reference to this destroyed
            // activity.
            AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException -= TaskSchedulerOnUnobservedTaskException;
            Android.Runtime.AndroidEnvironment.UnhandledExceptionRaiser -= AndroidEnvironment_UnhandledExceptionRaiser;
            if (adView != null)
            {
                adView.Destroy();
            }
            if (mInterstitialAd != null)
            {
                mInterstitialAd.Dispose();
            }
            
            base.OnDestroy();
        }

        FragmentManager fm;
        AppsFragment apps;
        /// <summary>
        /// These are static so the nested WebView client and the delayed callback can reach them
        /// without holding an activity reference.
        /// </summary>
        public static ProgressBar spinner;
        public static FloatingActionButton fab;
        protected override void OnCreate(Bundle savedInstanceState)
        {            
            base.OnCreate(savedInstanceState);
            // Xamarin.Essentials must be initialised before Connectivity is read in OnResume and
            // before it handles permission results.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            SupportActionBar.Hide();
            Window.AddFlags(WindowManagerFlags.Fullscreen);
            SetContentView(Resource.Layout.activity_main);
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;
            Android.Runtime.AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironment_UnhandledExceptionRaiser;

            spinner = (ProgressBar)FindViewById(Resource.Id.progressBar1);
            
            
            
            WebView wb = FindViewById<WebView>(Resource.Id.wvMain);
            WebSettings webSettings = wb.Settings;
            webSettings.JavaScriptEnabled = true;
            webSettings.DomStorageEnabled = true;
            wb.SetWebChromeClient(new WebChromeClient());
            webSettings.AllowFileAccess = true;
            webSettings.AllowContentAccess = true;
            
            String url = "https://worms.zone/game/noso/";
            // AdBlocker is initialised before the client is attached and the page is loaded,
            // because request interception starts with LoadUrl.
            AdBlocker.init(this);
            // Passing true turns on ad filtering in the request-object overload.
            wb.SetWebViewClient(new GameWebViewClient(url, mInterstitialAd, this, true));
            // Exposes WebViewJavaScriptInterface to the page's scripts under the global name
            // Android.
            wb.AddJavascriptInterface(new WebViewJavaScriptInterface(this), "Android");
            wb.LoadUrl(url);
            timer = new Timer();
           
            adView = FindViewById<AdView>(Resource.Id.av);
            var adRequest = new AdRequest.Builder().Build();
          
            adView.LoadAd(adRequest);
            handler = new Handler();
            // The delay is 1000*60 = 60000 ms, one minute. The callback creates and loads the
            // interstitial, attaches the listener that shows it once loaded, and hides the
            // floating button. It then clears and disposes the handler and sets it to null so
            // OnDestroy skips it.
            handler.PostDelayed(() =>
            {
                RunOnUiThread(() =>
                {
                    mInterstitialAd = new Android.Gms.Ads.InterstitialAd(this);
                    mInterstitialAd.AdUnitId = GetString(Resource.String.interstitial_ad_unit_id);
                    mInterstitialAd.LoadAd(new AdRequest.Builder().Build());
                    mInterstitialAd.AdListener = new AdListener(this, mInterstitialAd);
                    fab.Visibility=ViewStates.Gone;
                });
                handler.RemoveCallbacksAndMessages(null);
                handler.Dispose();
                handler = null;
            }, 1000*60);
            // Assigned after PostDelayed is scheduled, but the callback only reads fab a minute
            // later.
            fab = FindViewById<FloatingActionButton>(Resource.Id.fab);
            fab.Click += FabOnClick;

            // Hides the floating button while the device's local time is earlier than a fixed
            // cutoff date.
            if (DateTime.Now < DateTime.ParseExact("31/03/2020", "dd/MM/yyyy", CultureInfo.InvariantCulture))
            {
                fab.Visibility = ViewStates.Gone;

            }

            fm = FragmentManager;
            apps = new AppsFragment();


        }

        /// <summary>
        /// Each of the three handlers wraps the reported exception in one labelled with its source
        /// before logging it.
        /// </summary>
        public void AndroidEnvironment_UnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs e)
        {
            var exception = new Exception("AndroidEnvironmentUnhandledExceptionRaiser", e.Exception);
            LogUnhandledException(exception);
        }
        public void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            var exception = new Exception("TaskSchedulerOnUnobservedTaskException", e.Exception);
            LogUnhandledException(exception);
        }
        public void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var exception = new Exception("CurrentDomainOnUnhandledException", e.ExceptionObject as Exception);
            LogUnhandledException(exception);
        }
        /// <summary>
        /// Writes the time, the wrapper, its message and the inner exception to the Android log
        /// under the tag Crash Report. When the inner exception is null the formatting throws and
        /// the empty catch drops the report, so logging never throws from inside a crash handler.
        /// </summary>
        private void LogUnhandledException(Exception exception)
        {
            try
            {
              
                string errorMessage = String.Format(
                    "Time: {0}\r\nError: Unhandled Exception\r\n{1}\n{2}\n{3}",
                    DateTime.Now, exception.ToString(), exception.Message, exception.InnerException.ToString());
                Android.Util.Log.Error("Crash Report", errorMessage);
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Shows AppsFragment as a dialog, using the fragment manager stored in OnCreate.
        /// </summary>
        void FabOnClick(object sender, EventArgs eventArgs)
        {
            apps.Show(fm, "Apps_tag");
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Passes permission results to Xamarin.Essentials so that its pending permission
            // requests can complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
