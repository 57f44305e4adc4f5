/*
 * Adapts the Google Mobile Ads AdListener callbacks into .NET events, raising each only when a
 * handler is attached and passing this listener as the sender.
 */
using Android.App;
using Android.Content;
using Android.Gms.Ads;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;

namespace RENNONEX.Core.AdNetworks.AdMob
{
    class adListener: AdListener
    {
        public event EventHandler AdLoaded;
        public event EventHandler AdClosed;
        public event EventHandler AdOpend;
        public event EventHandler AdFailedToLoad;
        public override void OnAdLoaded()
        {
            if (AdLoaded != null)
                AdLoaded(this, EventArgs.Empty);
        }
        public override void OnAdClosed()
        {
            if (AdClosed != null)
                AdClosed(this, EventArgs.Empty);
        }
        public override void OnAdOpened()
        {
            if (AdOpend != null)
                AdOpend(this, EventArgs.Empty);
        }
        /// <summary>
        /// The error code is dropped; handlers receive only EventArgs.Empty.
        /// </summary>
        public override void OnAdFailedToLoad(int errorCode)
        {
            if (AdFailedToLoad != null)
                AdFailedToLoad(this, EventArgs.Empty);
        }
    }
}
