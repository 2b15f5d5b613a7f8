/*
 * When a page in a WebView calls clickPlay, this bridge moves to the UI thread, hides the floating
 * action button and requests an interstitial ad. A nested listener that holds the same ad shows it
 * as soon as loading finishes.
 */
using Android.App;
using Android.Gms.Ads;
using Android.Support.Design.Widget;
using Android.Webkit;
using Android.Views;

using Java.Interop;
using System;

namespace WormsZone
{
    public class WebViewJavaScriptInterface : Java.Lang.Object
    {
        // Variables
        private MainActivity activity;


        public WebViewJavaScriptInterface(MainActivity activity)
        {
            this.activity = activity;

        }

        /// <summary>
        /// Export publishes the method under the name clickPlay, which is the name the page's
        /// script calls.
        /// </summary>
        [JavascriptInterface]
        [Export("clickPlay")]
        public void clickPlay()
        {   
            // JavaScript interface methods do not run on the UI thread, so the view changes and ad
            // setup are posted to it.
            activity.RunOnUiThread(() =>
            {
                // Fab btn to hide 
                FloatingActionButton fab = (FloatingActionButton)activity.FindViewById(Resource.Id.fab);
                CoordinatorLayout.LayoutParams fabButtonLayoutParameters = (CoordinatorLayout.LayoutParams)fab.LayoutParameters;
                // Clearing the anchor detaches the button from its anchored view before it is
                // hidden.
                fabButtonLayoutParameters.AnchorId = Android.Views.View.NoId;
                fab.LayoutParameters = fabButtonLayoutParameters;
                fab.Visibility = ViewStates.Gone;

                // Advert
                InterstitialAd interstitialAd = new InterstitialAd(activity);
                interstitialAd.AdUnitId = activity.GetString(Resource.String.interstitial_full_screen);

                interstitialAd.LoadAd(new AdRequest.Builder().Build());

                // The listener keeps this ad instance so OnAdLoaded can show it.
                interstitialAd.AdListener = new AdListener(this.activity, interstitialAd);
            });
                
        }

        private class AdListener : Android.Gms.Ads.AdListener
        {   
            // Variables
            private MainActivity activity;
            private InterstitialAd _interstitialAd;

            public AdListener(MainActivity activity, InterstitialAd interstitialAd)
            {
                this.activity = activity;
                this._interstitialAd = interstitialAd;
            }

            public override void OnAdLoaded()
            {
                base.OnAdLoaded();
                // Runs only after a successful load, so the ad is shown fully loaded.
                _interstitialAd.Show();
            }

            /// <summary>
            /// Closing the ad leaves the page and the hidden button as they are.
            /// </summary>
            public override void OnAdClosed()
            {
                
            }
        }
    }
}
