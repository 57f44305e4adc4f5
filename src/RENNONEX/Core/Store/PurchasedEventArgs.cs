using System;

namespace RENNONEX.Core.Store
{
    /// <summary>
    /// Arguments of StoreManager.OnPurchased (the full version has been bought).
    /// </summary>
    public class PurchasedEventArgs : EventArgs
    {
    }
}
