/*
 * Android launcher activity that hosts the game: OnCreate initializes the store and interstitial
 * ads, creates the game, installs its view and runs it. OnResume shows an interstitial to trial
 * accounts on every resume after the first, OnDestroy shuts the store down, and OnActivityResult
 * passes results to the billing handler.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using RENNONEX.Core.Store;
using Xamarin.InAppBilling;
using RENNONEX.Core.Logic;

using RENNONEX.Core.AdNetworks.AdMob;

namespace Aztec
{
	/// <summary>
	/// Listing orientation, screen size and keyboard in ConfigurationChanges makes Android hand
	/// those changes to the running activity instead of recreating it and the game.
	/// </summary>
	[Activity (Label = "Egyptian Dreams Slot",
            MainLauncher = true,
            Icon = "@drawable/icon",
            Theme = "@style/Theme.Splash",
            AlwaysRetainTaskState = true,
            LaunchMode = LaunchMode.SingleTop,
            ScreenOrientation = ScreenOrientation.SensorLandscape,
            ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.Keyboard | global::Android.Content.PM.ConfigChanges.KeyboardHidden)]
	public class GameActivity : Microsoft.Xna.Framework.AndroidGameActivity
    {
        /// <summary>
        /// Skips the ad on the OnResume that directly follows OnCreate.
        /// </summary>
        bool firstRun = true;
        InAppBillingServiceConnection _serviceConnection;
		
		protected override void OnCreate( Bundle bundle )
        {
			base.OnCreate(bundle);
			_serviceConnection = StoreManager.Initialize(this);

			AdMobInterstitial.Initialize(this, "YOUR_ADMOB_INTERSTITIAL_UNIT_ID");

            var game = new SlotmachineGame();
            // The game exposes its Android view as a service; it becomes the activity's content.
            SetContentView((Android.Views.View)game.Services.GetService(typeof(Android.Views.View)));
		    game.Run();
			
		}

        protected override void OnResume()
        {
            base.OnResume();
            if (!firstRun)
            {
                if (StoreManager.Initialized && PlayerAccount.Instance.Trial && !AdMobInterstitial.IsActive)
                {
                    AdMobInterstitial.ShowAd();
                }
            }
            firstRun = false;
        }

        protected override void OnDestroy()
        {
			StoreManager.UnInitialize();
			base.OnDestroy();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Android.Content.Intent data)
        {
			// Billing results arrive here and go to the connection kept from OnCreate.
			_serviceConnection.BillingHandler.HandleActivityResult(requestCode, resultCode, data);
			base.OnActivityResult(requestCode, resultCode, data);
        }
	}
}
