using System;

namespace RENNONEX.Core.Net
{
    /// <summary>
    /// Internet Casino interface
    /// </summary>
    public interface ICasinoClient
    {
        /// <summary>
        /// Queries the random.
        /// </summary>
        /// <param name="min">The min.</param>
        /// <param name="max">The max.</param>
        /// <param name="num">The num.</param>
        /// <param name="user">The user.</param>
        /// <param name="response">The response.</param>
        /// <returns>true if success</returns>
        bool QueryRandom(int min, int max, int num, int user,Action<CasinoClientResponse> response);
        
        /// <summary>
        /// As with QueryRandom, the bool reports success and the result arrives through the
        /// response callback.
        /// </summary>
        bool ApiLogin(string userID, string userName, string culture, Action<CasinoClientResponse> response);
        bool ApiUpdateCredits(string userID, int credits, Action<CasinoClientResponse> response);
        bool ApiLogPurchase(string userID, string productID, string appID, string receipt, Action<CasinoClientResponse> response);
        /// <summary>
        /// Same parameter list as ApiLogPurchase, so the compiler cannot catch a call to the wrong
        /// one.
        /// </summary>
        bool ApiLogPurchase2(string userID, string productID, string appID, string receipt, Action<CasinoClientResponse> response);
        bool ApiUpdateUnlocked(string userID, string unlocked, Action<CasinoClientResponse> response);
        bool ApiUpdateWait(string userID, int waitState, Action<CasinoClientResponse> response);
        bool ApiUpdateProducts(string userID, string products, Action<CasinoClientResponse> response);
        bool ApiUpdateUserID(int userNo, string userID, Action<CasinoClientResponse> response);
    }
}
