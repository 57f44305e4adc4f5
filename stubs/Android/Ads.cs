// Stands in for Google Play Services Ads (Xamarin binding, namespace Android.Gms.Ads).
// No ad network here: LoadAd 'loads' a moment later (as the real one does, off the caller's
// call), then calls the listener's OnAdLoaded, or OnAdFailedToLoad with no fill while a test
// sets NoFill; Show prints the shown interstitial on the console, then calls OnAdOpened and OnAdClosed.
using System;
using System.Threading.Tasks;
using Android.Content;

namespace Android.Gms.Ads
{
    public abstract class AdListener
    {
        public virtual void OnAdLoaded() { }
        public virtual void OnAdOpened() { }
        public virtual void OnAdClosed() { }
        public virtual void OnAdFailedToLoad(int errorCode) { }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class InterstitialAd
    {
        public static bool NoFill;

        /// <summary>
        /// This stub ignores the context, which the real InterstitialAd uses.
        /// </summary>
        public InterstitialAd(Context context) { }

        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }
        public bool IsLoaded { get; private set; }

        public void LoadAd(AdRequest request)
        {
            Task.Delay(200).ContinueWith(t =>
            {
                if (NoFill)
                {
                    if (AdListener != null) AdListener.OnAdFailedToLoad(3);       // ERROR_CODE_NO_FILL
                    return;
                }
                IsLoaded = true;
                if (AdListener != null) AdListener.OnAdLoaded();
            });
        }

        public void Show()
        {
            if (!IsLoaded) return;
            IsLoaded = false;
            Console.WriteLine("Interstitial ad shown (" + AdUnitId + ")");
            if (AdListener != null) { AdListener.OnAdOpened(); AdListener.OnAdClosed(); }
        }
    }
}
