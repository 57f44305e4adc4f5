/*
 * Wraps the casino server's HTTP API. Each public method names an endpoint and passes its
 * arguments as name/value pairs to Call. Call builds a form, posts it on a thread-pool task and
 * always returns true before the request finishes. The parsed answer reaches the callback as a
 * CasinoClientResponse, so a caller that needs the result must wait for its own signal, as
 * PlayerAccount.Send does with an event. All instances share one HttpClient.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;

namespace RENNONEX.Core.Net
{
    /// <summary>
    /// HTTP client of the casino server: each call posts its arguments as a form to {server}api/{name}
    /// and hands the server's JSON answer to the callback on a worker thread.
    /// </summary>
    public class CasinoClient : ICasinoClient
    {
        /// <summary>
        /// Shared by every instance and thread. With the 5-second timeout, a server that does not
        /// answer becomes a failed response after at most 5 seconds instead of blocking the task.
        /// </summary>
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        readonly string server;

        public CasinoClient(string server)
        {
            this.server = server;
        }

        /// <summary>
        /// The casino server's address, the setting shipped with the game in Content/CasinoServer.txt.
        /// </summary>
        public static string ServerFromSettings()
        {
            // Only the first line of the file is used, with surrounding whitespace trimmed. Call
            // appends "api/" directly, so the address must end with a slash.
            using (StreamReader reader = new StreamReader(TitleContainer.OpenStream("Content/CasinoServer.txt")))
                return reader.ReadLine().Trim();
        }

        public bool QueryRandom(int min, int max, int num, int user, Action<CasinoClientResponse> response)
        {
            return Call("queryrandom", response, "min", min, "max", max, "num", num, "user", user);
        }

        /// <summary>
        /// The culture goes as the full culture name, for example "de-DE", not the two-letter
        /// language.
        /// </summary>
        public bool ApiLogin(string userID, string userName, string culture, Action<CasinoClientResponse> response)
        {
            return Call("login", response, "userID", userID, "userName", userName, "culture", culture);
        }

        public bool ApiUpdateCredits(string userID, int credits, Action<CasinoClientResponse> response)
        {
            return Call("updatecredits", response, "userID", userID, "credits", credits);
        }

        public bool ApiLogPurchase(string userID, string productID, string appID, string receipt, Action<CasinoClientResponse> response)
        {
            return Call("logpurchase", response, "userID", userID, "productID", productID, "appID", appID, "receipt", receipt);
        }

        public bool ApiLogPurchase2(string userID, string productID, string appID, string receipt, Action<CasinoClientResponse> response)
        {
            return Call("logpurchase2", response, "userID", userID, "productID", productID, "appID", appID, "receipt", receipt);
        }

        public bool ApiUpdateUnlocked(string userID, string unlocked, Action<CasinoClientResponse> response)
        {
            return Call("updateunlocked", response, "userID", userID, "unlocked", unlocked);
        }

        public bool ApiUpdateWait(string userID, int waitState, Action<CasinoClientResponse> response)
        {
            return Call("updatewait", response, "userID", userID, "waitState", waitState);
        }

        public bool ApiUpdateProducts(string userID, string products, Action<CasinoClientResponse> response)
        {
            return Call("updateproducts", response, "userID", userID, "products", products);
        }

        public bool ApiUpdateUserID(int userNo, string userID, Action<CasinoClientResponse> response)
        {
            return Call("updateuserid", response, "userNo", userNo, "userID", userID);
        }

        /// <param name="args">name, value, name, value...</param>
        /// <returns>true when the call was sent (its answer comes to response)</returns>
        bool Call(string api, Action<CasinoClientResponse> response, params object[] args)
        {
            // Arguments come as name, value pairs: each even index is cast to string as the field
            // name, and an odd count throws when the missing value is read. A repeated name keeps
            // its last value.
            Dictionary<string, string> form = new Dictionary<string, string>();
            for (int i = 0; i < args.Length; i += 2)
                form[(string)args[i]] = Convert.ToString(args[i + 1], CultureInfo.InvariantCulture);

            Task.Run(async () =>
            {
                CasinoClientResponse answer = new CasinoClientResponse();
                try
                {
                    using (HttpResponseMessage message = await http.PostAsync(server + "api/" + api, new FormUrlEncodedContent(form)))
                    {
                        // Success only reflects the HTTP status. The body is parsed even for an
                        // error status, so the server's own error fields still reach Data.
                        answer.Success = message.IsSuccessStatusCode;
                        // The body must be a flat JSON object whose values are all strings. A
                        // number or nested object makes deserialization throw, which ends in the
                        // catch below.
                        answer.Data = JsonSerializer.Deserialize<Dictionary<string, string>>(await message.Content.ReadAsStringAsync());
                    }
                }
                catch (Exception e)
                {
                    // Timeouts, network errors and unparsable bodies all end here, with the
                    // exception's message stored under "error".
                    answer.Success = false;
                    answer.Data["error"] = e.Message;
                }
                // The callback runs on the thread-pool thread, not the game thread. A null
                // callback is allowed and the answer is then dropped.
                if (response != null) response(answer);
            });
            return true;
        }
    }
}
