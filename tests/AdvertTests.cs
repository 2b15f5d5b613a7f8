/*
 * Checks MainActivity's adverts against the shared device clock, starting the activity through
 * MainActivityTests.Start. One test runs the clock to just under and then just over one minute,
 * and the other calls the page's clickPlay interface and expects the fab to be gone and the
 * full-screen interstitial shown.
 */
using System.Linq;
using Android;
using Android.Gms.Ads;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Webkit;
using WormsZone;
using Xunit;

namespace Tests
{
    public class AdvertTests
    {
        [Fact]
        public void AMinuteAfterStartAnInterstitialShowsAndTheFabHides()
        {
            var activity = MainActivityTests.Start();
            // Running 59 000 ms and then 1 000 ms more tests both sides of the 60 000 ms mark.
            Device.Run(59 * 1000);
            Assert.DoesNotContain(Device.Lines, line => line.StartsWith("Interstitial shown"));
            Assert.Equal(ViewStates.Visible, MainActivity.fab.Visibility);
            Device.Run(1000);
            Assert.Equal(activity.GetString(Resource.String.interstitial_ad_unit_id), InterstitialAd.Shown.Last().AdUnitId);
            Assert.Contains("Interstitial shown: " + InterstitialAd.Shown.Last().AdUnitId, Device.Lines);
            Assert.Equal(ViewStates.Gone, MainActivity.fab.Visibility);
        }

        [Fact]
        public void PlayFromThePageHidesTheFabAndShowsAnInterstitial()
        {
            var activity = MainActivityTests.Start();
            activity.FindViewById<WebView>(Resource.Id.wvMain).CallScript("Android", "clickPlay");
            Device.Run();
            var fab = activity.FindViewById<FloatingActionButton>(Resource.Id.fab);
            Assert.Equal(View.NoId, ((CoordinatorLayout.LayoutParams)fab.LayoutParameters).AnchorId);
            Assert.Equal(ViewStates.Gone, fab.Visibility);
            // Single also requires that this is the only line the device has shown.
            Assert.Equal("Interstitial shown: " + activity.GetString(Resource.String.interstitial_full_screen), Device.Lines.Single());
        }
    }
}
