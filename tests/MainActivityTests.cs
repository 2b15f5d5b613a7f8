using System.Linq;
using Android;
using Android.Gms.Ads;
using Android.Views;
using Android.Webkit;
using WormsZone;
using Xamarin.Essentials;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class MainActivityTests
    {
        /// <summary>Creates and resumes the activity on a fresh device, as the start does.</summary>
        internal static MainActivity Start()
        {
            Device.Reset();
            Connectivity.NetworkAccess = NetworkAccess.Internet;
            var activity = new MainActivity();
            activity.PerformCreate(null);
            activity.PerformResume();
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
            Device.Run(60 * 1000);
            activity.PerformPause();
            activity.PerformDestroy();
            Assert.True(activity.FindViewById<AdView>(Resource.Id.av).IsDestroyed);
            Assert.True(InterstitialAd.Shown.Last().IsDisposed);
        }
    }
}
