/*
 * Drives MainActivity through a simulated create, resume, pause and destroy on a reset Device,
 * then checks its views, adverts and the lines Device records. Start is the shared entry point,
 * and WebViewClientTests uses it too. Device, MainActivity.spinner, MainActivity.fab, Dialog.Shown
 * and InterstitialAd.Shown are static and shared by every test, so test parallelization is turned
 * off for the assembly.
 */
using System;
using System.Linq;
using Android;
using Android.App;
using Android.OS;
using Android.Gms.Ads;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using WormsZone;
using Xamarin.Essentials;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class MainActivityTests
    {
        /// <summary>Creates and resumes the activity on a fresh device, as the start does.</summary>
        internal static MainActivity Start(NetworkAccess network = NetworkAccess.Internet)
        {
            // Clearing Device first means Device.Lines and any queued work hold only what this
            // start produces.
            Device.Reset();
            // Set before PerformResume, because resuming checks the network and finishes the
            // activity when it is None.
            Connectivity.NetworkAccess = network;
            var activity = new MainActivity();
            // A null bundle makes this a fresh launch with no saved state.
            activity.PerformCreate(null);
            activity.PerformResume();
            // Runs the queued handler work so the page load and the banner request settle before
            // the caller asserts.
            Device.Run();
            return activity;
        }

        [Fact]
        public void StartShowsTheGameFullScreenWithBannerAndFab()
        {
            var activity = Start();
            var page = activity.FindViewById<WebView>(Resource.Id.wvMain);
            Assert.False(activity.SupportActionBar.IsShowing);
            Assert.Equal(WindowManagerFlags.Fullscreen, activity.Window.Flags);
            Assert.True(page.Settings.JavaScriptEnabled && page.Settings.DomStorageEnabled && page.Settings.AllowFileAccess && page.Settings.AllowContentAccess);
            Assert.Equal("https://worms.zone/game/noso/", page.Url);
            Assert.Equal(ViewStates.Visible, page.Visibility);
            Assert.Equal(ViewStates.Gone, MainActivity.spinner.Visibility);
            Assert.Contains("getElementById('overlay')", page.Scripts.Single());
            Assert.True(activity.FindViewById<AdView>(Resource.Id.av).IsLoaded);
            Assert.Equal(ViewStates.Visible, MainActivity.fab.Visibility);
        }

        [Fact]
        public void PauseAndDestroyReleaseTheAdverts()
        {
            var activity = Start();
            // One minute of simulated time lets delayed advert work run, so the last shown
            // interstitial exists and can be checked for disposal.
            Device.Run(60 * 1000);
            activity.PerformPause();
            activity.PerformDestroy();
            Assert.True(activity.FindViewById<AdView>(Resource.Id.av).IsDestroyed);
            Assert.True(InterstitialAd.Shown.Last().IsDisposed);
            // This activity is destroyed before any time passes, and the minute run afterwards
            // must log nothing, so no queued work may outlive destroy.
            var closedEarly = Start();
            closedEarly.PerformPause();
            closedEarly.PerformDestroy();
            Device.Run(60 * 1000);
            Assert.Empty(Device.Lines);
        }

        [Fact]
        public void ResumingWithoutInternetSaysSoAndFinishes()
        {
            var online = Start();
            Assert.False(online.IsFinishing);
            Assert.Empty(Device.Lines);
            Assert.True(online.FindViewById<AdView>(Resource.Id.av).IsResumed);
            // Going offline still resumes the banner, but it toasts the message and finishes the
            // activity in that order.
            var offline = Start(NetworkAccess.None);
            Assert.Equal(new[] { "Toast: Make sure to connect to the Internet", "Finished: MainActivity" }, Device.Lines);
            Assert.True(offline.IsFinishing);
            Assert.True(offline.FindViewById<AdView>(Resource.Id.av).IsResumed);
        }

        [Fact]
        public void FailingQueuedWorkIsLoggedAsACrashReport()
        {
            Start();
            // A zero delay still only queues the action, which then throws when Device.Run reaches
            // it.
            new Handler().PostDelayed(() => throw new InvalidOperationException("boom"), 0);
            Assert.Throws<InvalidOperationException>(() => Device.Run());
            // The exception leaves Device.Run, but a crash-report line with a time and the
            // exception text must already have been logged.
            Assert.Contains(Device.Lines, line => line.StartsWith("E/Crash Report: Time: ")
                && line.Contains("\nAndroidEnvironmentUnhandledExceptionRaiser\nSystem.InvalidOperationException: boom"));
        }

        [Fact]
        public void TheFabListsTheOtherAppsAndATapOpensItsStorePage()
        {
            Start();
            MainActivity.fab.PerformClick();
            Assert.Equal("Dialog: Apps", Device.Lines.Single());
            var list = Dialog.Shown.FindViewById<ListView>(Resource.Id.mylistview_listview);
            var apps = (AppsFragment.AppAdapter)list.Adapter;
            // Expected icons, listed in adapter order.
            var pictures = new[] { "s1.png", "s4.png", "s5.png", "s6.png" };
            Assert.Equal(pictures.Length, apps.Count);
            for (int position = 0; position < apps.Count; position++)
            {
                var row = apps.GetView(position, null, list);
                Assert.Equal(apps[position].Name, row.FindViewById<TextView>(Resource.Id.txtname).Text);
                Assert.Equal(pictures[position], row.FindViewById<ImageView>(Resource.Id.iconapp).Picture);
            }
            // Tapping position 2 must open apps[2].UrlApp as a VIEW intent in a new task.
            list.PerformItemClick(null, 2, 2);
            Assert.Equal($"Started activity: android.intent.action.VIEW {apps[2].UrlApp} NewTask", Device.Lines.Last());
        }
    }
}
