using System.Collections.Generic;

namespace RENNONEX.Core.Net
{
    /// <summary>
    /// Answer of the casino server to one ICasinoClient call.
    /// </summary>
    public class CasinoClientResponse
    {
        /// <summary>
        /// True when the server was reached and accepted the call.
        /// </summary>
        public bool Success;

        /// <summary>
        /// The fields the server answered (e.g. the user's record: userNo, credits...), or the error.
        /// </summary>
        public Dictionary<string, string> Data = new Dictionary<string, string>();
    }
}
