// Stands in for the Xamarin.InAppBilling component (Google Play in-app billing).
// It ALWAYS answers a purchase unpaid (Result.Canceled); only a test may make it answer paid
// (TestAnswerPaid is internal, visible to EgyptianDreams.Tests only).
// Members:
//   new InAppBillingServiceConnection(Activity activity, string publicKey)
//   Connect(): connects at once: Connected = true, BillingHandler set, OnConnected raised.
//   Disconnect(): Connected = false, OnDisconnected raised.
//   InAppBillingHandler.BuyProduct(string productId): runs the purchase flow; as on Android it
//     ends in the activity's OnActivityResult(PurchaseRequestCode, result, data), which passes it
//     to HandleActivityResult.
//   HandleActivityResult(int requestCode, Result resultCode, Intent data): raises
//     OnProductPurchased(productId) for a paid, validly signed answer, else OnUserCanceled().
//   QueryInventory(): the product ids paid so far (none unless paid).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Android.App;
using Android.Content;

[assembly: InternalsVisibleTo("EgyptianDreams.Tests")]

namespace Xamarin.InAppBilling
{
    public class InAppBillingServiceConnection
    {
        internal static bool TestAnswerPaid;
        readonly Activity activity;

        public InAppBillingServiceConnection(Activity activity, string publicKey)
        {
            this.activity = activity;
        }

        public bool Connected { get; private set; }
        public InAppBillingHandler BillingHandler { get; private set; }
        public event Action OnConnected;
        public event Action OnDisconnected;

        public void Connect()
        {
            BillingHandler = new InAppBillingHandler(activity);
            Connected = true;
            if (OnConnected != null) OnConnected();
        }

        public void Disconnect()
        {
            Connected = false;
            if (OnDisconnected != null) OnDisconnected();
        }
    }

    public class InAppBillingHandler
    {
        public const int PurchaseRequestCode = 1001;
        static readonly List<string> inventory = new List<string>();
        static readonly string signature = Guid.NewGuid().ToString();
        readonly Activity activity;

        internal InAppBillingHandler(Activity activity) { this.activity = activity; }

        public event Action<string> OnProductPurchased;
        public event Action OnUserCanceled;

        public void BuyProduct(string productId)
        {
            var data = new Intent().PutExtra("INAPP_PURCHASE_DATA", productId);
            if (InAppBillingServiceConnection.TestAnswerPaid) data.PutExtra("INAPP_DATA_SIGNATURE", signature);
            activity.DispatchActivityResult(PurchaseRequestCode, InAppBillingServiceConnection.TestAnswerPaid ? Result.Ok : Result.Canceled, data);
        }

        public void HandleActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode != PurchaseRequestCode) return;
            if (resultCode == Result.Ok && data != null && data.GetStringExtra("INAPP_DATA_SIGNATURE") == signature)
            {
                string productId = data.GetStringExtra("INAPP_PURCHASE_DATA");
                if (!inventory.Contains(productId)) inventory.Add(productId);
                if (OnProductPurchased != null) OnProductPurchased(productId);
            }
            else if (OnUserCanceled != null) OnUserCanceled();
        }

        public IList<string> QueryInventory() { return inventory.ToArray(); }
    }

    public partial class Resource
    {
        public partial class String
        {
            public static int library_name;
        }
    }
}
