// Stand-in for Google Mobile Ads (the Xamarin binding Android.Gms.Ads): a plain ad service with no
// network and no real adverts. It records what the app asks of it and prints each interstitial shown.
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Android.Gms.Ads
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdListener : Java.Lang.Object
    {
        public virtual void OnAdLoaded() { }
        public virtual void OnAdClosed() { }
    }

    public class AdView : View
    {
        public bool IsLoaded { get; private set; }
        public bool IsResumed { get; private set; }
        public bool IsDestroyed { get; private set; }
        public void LoadAd(AdRequest request) => IsLoaded = true;
        public void Resume() => IsResumed = true;
        public void Destroy() => IsDestroyed = true;
    }

    /// <summary>A load completes later, through the main queue, and then tells the listener.</summary>
    public class InterstitialAd : Java.Lang.Object
    {
        public static readonly List<InterstitialAd> Shown = new List<InterstitialAd>();
        public InterstitialAd(Context context) { }
        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }
        public void LoadAd(AdRequest request) => Device.Post(0, () => AdListener?.OnAdLoaded());
        public void Show()
        {
            Shown.Add(this);
            Device.Show("Interstitial shown: " + AdUnitId);
        }
    }
}
