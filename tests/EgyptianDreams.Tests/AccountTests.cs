using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Aztec;
using Microsoft.Xna.Framework;
using RENNONEX.Core.Logic;
using RENNONEX.Core.Net;
using RENNONEX.Core.Store;
using RENNONEX.Objects;
using RENNONEX.UI;
using Xamarin.InAppBilling;
using Xunit;

namespace EgyptianDreams.Tests
{
    static class SaveLocation
    {
        // The account is saved in the user's data folder: for every test of this assembly a temporary one.
        [ModuleInitializer]
        internal static void Init()
        {
            // Runs before any test code, so every run starts with an empty data folder and no
            // saved account.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
        }
    }

    // PlayerAccount.Instance, the settings and the store are process-wide: these tests run one after another.
    [Collection("Account")]
    public class PlayerTests
    {
        [Fact]
        public void CreditsBelowTheBetLowerItToWhatTheyAllowOnTheGameBar()
        {
            // Joined as GameScreen joins them, because the bet is corrected through the game bar.
            Player player = new Player(null, null) { PlayerUI = new SlotGameBar2(null, null) };   // as GameScreen joins them
            player.UpdatePunkteKonto(1000);
            for (int i = 0; i < 3; i++) player.ActionBetUpdate(true);
            // After three raises with 1000 credits, 120 credits lower the bet to 100, a value of
            // the bar and not the credit figure itself.
            player.UpdatePunkteKonto(120);
            player.ActionUpdateEinsatz();
            Assert.Equal(100, player.PlayerUI.Einsatz);
        }
    }

    [Collection("Account")]
    public class AccountTests
    {
        /// <summary>
        /// Read after the module initializer has set it, so this is the temporary folder.
        /// </summary>
        static readonly string home = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        internal static string FreeUrl()
        {
            // Port 0 lets the OS pick a free loopback port. The listener is stopped so the server
            // or nobody can bind it later.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://localhost:" + port + "/";
        }

        [Fact]
        public void TheFreeVersionLogsInAgainWhenTheServerIsBack_APaidPurchaseEndsIt()
        {
            PlayerAccount account = PlayerAccount.Instance;
            account.LoadFromIsolatedStorage();
            string url = FreeUrl();
            account.Client = new CasinoClient(url);
            account.Net_Login();
            Assert.True(account.InternetIsNeeded);      // no server yet

            // the server comes up: the account logs in again by itself
            CasinoServer.Server server = new CasinoServer.Server(url, Path.Combine(home, "users.json"));
            server.Start();
            // One update with 10 s elapsed. The login then completes asynchronously, so it is
            // polled for up to 100 × 50 ms = 5 s.
            account.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(10)));
            for (int i = 0; i < 100 && account.InternetIsNeeded; i++) Thread.Sleep(50);
            // Stopped before the assert so a failing check does not leave the server running.
            server.Stop();
            Assert.False(account.InternetIsNeeded);

            // a paid answer of the billing service reaches the store through GameActivity.OnActivityResult
            int purchased = 0;
            EventHandler<PurchasedEventArgs> count = (s, e) => purchased++;
            StoreManager.OnPurchased += count;
            GameActivity activity = new GameActivity();
            // The private connection field is set as OnCreate sets it, so OnActivityResult can
            // reach the store.
            typeof(GameActivity).GetField("_serviceConnection", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(activity, StoreManager.Initialize(activity));   // as OnCreate
            InAppBillingServiceConnection.TestAnswerPaid = true;
            try { StoreManager.PurchaseFullversion(); }
            finally
            {
                // Reset in finally so later tests get unpaid answers and no extra OnPurchased
                // handler.
                InAppBillingServiceConnection.TestAnswerPaid = false;
                StoreManager.OnPurchased -= count;
                StoreManager.UnInitialize();
            }
            // Exactly one purchase event, and the account is no longer a trial.
            Assert.Equal((1, false), (purchased, account.Trial));
            account.Net_Login();                        // the full version plays without the server
            Assert.False(account.InternetIsNeeded);
        }
    }
}
