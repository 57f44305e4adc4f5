using System;
using System.Linq;
using Android.App;
using RENNONEX.Core.Logic;
using Xamarin.InAppBilling;

namespace RENNONEX.Core.Store
{
    /// <summary>
    /// The purchase of the full version through the billing service (Xamarin.InAppBilling).
    /// The full version is known only from the service: a completed purchase or its inventory.
    /// </summary>
    public static class StoreManager
    {
        public const string FullVersionProduct = "fullversion";
        const string PublicKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

        static InAppBillingServiceConnection connection;

        public static event EventHandler OnInitialized;

        /// <summary>
        /// Raised when the full version has been bought.
        /// </summary>
        public static event EventHandler<PurchasedEventArgs> OnPurchased;

        /// <summary>
        /// The billing service is connected and the inventory checked.
        /// </summary>
        public static bool Initialized { get; private set; }

        /// <summary>
        /// Purchases can be made.
        /// </summary>
        public static bool Available { get { return Initialized && connection.Connected; } }

        /// <summary>
        /// Connects the billing service; the activity passes its results to the returned connection's BillingHandler.
        /// </summary>
        public static InAppBillingServiceConnection Initialize(Activity activity)
        {
            connection = new InAppBillingServiceConnection(activity, PublicKey);
            // OnConnected is hooked before Connect, so Connected runs however soon the service
            // answers.
            connection.OnConnected += Connected;
            connection.Connect();
            return connection;
        }

        public static void UnInitialize()
        {
            // Initialized is cleared first, so Available is false before the connection goes away.
            // This needs a prior Initialize, since connection is null until then.
            Initialized = false;
            connection.Disconnect();
        }

        public static void PurchaseFullversion()
        {
            // When purchases are unavailable this does nothing and raises no event.
            if (Available)
                connection.BillingHandler.BuyProduct(FullVersionProduct);
        }

        static void Connected()
        {
            // The inventory check unlocks a full version bought earlier without raising
            // OnPurchased. Only OnInitialized follows it.
            connection.BillingHandler.OnProductPurchased += Purchased;
            if (connection.BillingHandler.QueryInventory().Contains(FullVersionProduct))
                PlayerAccount.Instance.FullVersionPurchased();
            Initialized = true;
            // The sender is null because the class is static.
            if (OnInitialized != null) OnInitialized(null, EventArgs.Empty);
        }

        static void Purchased(string productId)
        {
            // Purchases of any other product id are ignored.
            if (productId != FullVersionProduct) return;
            PlayerAccount.Instance.FullVersionPurchased();
            if (OnPurchased != null) OnPurchased(null, new PurchasedEventArgs());
        }
    }
}
