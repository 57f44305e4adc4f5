/*
 * Loads and shows a single AdMob interstitial through static state: Initialize must run first to
 * create the ad and wire listener events, ShowAd starts a load, and the loaded callback shows the
 * ad. A flag blocks new loads until the ad closes or fails to load.
 */
using System;
using Android.Content;
using Android.Gms.Ads;
using Android.Runtime;

namespace RENNONEX.Core.AdNetworks.AdMob
{
    public class AdMobInterstitial
    {
        static InterstitialAd ad;
        static adListener listener;
        static bool active = false;
        /// <summary>
        /// Counts requests not yet read; a failed load and each IsActive read take one back, never
        /// below zero.
        /// </summary>
        static int counter = 0;
        public static void Initialize(Context c, string adId)
        {
            
            ad = new InterstitialAd(c);
            ad.AdUnitId = adId;
            listener = new adListener();
            listener.AdLoaded += Listener_AdLoaded;
            listener.AdClosed += listener_AdClosed;
            listener.AdFailedToLoad += listener_AdFailedToLoad;
            ad.AdListener = listener;
        }

        static void listener_AdClosed(object sender, EventArgs e)
        {
            active = false;
        }

        static void listener_AdFailedToLoad(object sender, EventArgs e)
        {
            active = false;
            if (counter > 0) counter--;
        }

        static void Listener_AdLoaded(object sender, EventArgs e)
        {
            if (ad.IsLoaded)
            {
                ad.Show();
            }
        }
        public static void ShowAd()
        {
            if (active) return;
            // Loading alone does not show the ad; Listener_AdLoaded shows it once the load
            // completes.
            ad.LoadAd(new AdRequest.Builder().Build());
            active = true;
            counter++;
        }

        public static bool IsActive
        {
            get { 
                // Each read consumes one count: after one ShowAd, the first read returns true and
                // the next false.
                var res=counter>0;
                if (counter > 0) counter--;
                return  res; }
        }
    }
}
