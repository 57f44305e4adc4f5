using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using Android.App;
using Android.Content;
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
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
        }
    }

    // PlayerAccount.Instance, the settings and the store are process-wide: these tests run one after another.
    [Collection("Account")]
    public class PlayerTests
    {
        class Bar : PlayerUserInterface
        {
            public Bar() : base(null, null) { }
        }

        static Player NewPlayer(int credits)
        {
            Player player = new Player(null, null);
            player.PlayerUI = new Bar();
            player.UpdatePunkteKonto(credits);
            return player;
        }

        static void Frame(Player player, double seconds)
        {
            player.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds)));
        }

        [Fact]
        public void StartTakesTheBetAndCollectBooksTheWinCountingUp()
        {
            Player player = NewPlayer(1000);
            PlayerUserInterface bar = player.PlayerUI;
            player.ActionStartGame(false);
            Assert.Equal(950, bar.Punktespeicher);

            player.ActionPunkteGewinn(300, 1500f);
            Assert.Equal(300, bar.Punktegewinn);
            player.ActionUpdatePunkteKonto(false);
            Assert.Equal((1250, 1250, 0), (PlayerAccount.Instance.Punktekonto, bar.Punktespeicher, bar.Punktegewinn));
            Frame(player, 0.3);
            Assert.False(player.CollectingDone);
            Frame(player, 2);
            Assert.True(player.CollectingDone);

            player.ActionPunkteGewinn(100, 0f);
            player.ActionUpdatePunkteKonto(false);
            player.ActionAbortUpdatePunkteKonto();
            Assert.True(player.CollectingDone);
            Assert.Equal(1350, player.Logic.PunkteKonto);

            // a lost game books nothing and leaves nothing to wait for
            player.ActionStartGame(false);
            player.ActionUpdatePunkteKonto(false);
            Assert.True(player.CollectingDone);
            Assert.Equal(1300, bar.Punktespeicher);
        }

        [Fact]
        public void FreeGamesTakeNoBetAndTheirWinsAddUp()
        {
            Player player = NewPlayer(20);
            // as GameScreen.CheckBonusGame and its FeatureStart state
            player.Logic.FreispieleTotal = 2;
            player.Logic.UpdateFreispiele(2);
            player.ActionUpdateFeature(true);
            for (int i = 0; i < 2; i++)
            {
                Assert.True(player.CanPlay);
                player.ActionStartGame(true);
                player.ActionUpdateFreispiele(); // Slotmachine.Start
                player.ActionPunkteGewinn(40, 0f);
            }
            Assert.Equal((20, 2, 80), (player.Logic.PunkteKonto, player.Logic.FreispieleGespielt, player.Logic.PunkteGewinn));
            Assert.False(player.CanPlay);

            player.ActionUpdateFeature(false);
            player.ActionUpdatePunkteKonto(false);
            Assert.Equal(100, PlayerAccount.Instance.Punktekonto);
        }

        [Fact]
        public void BetStepsBy50UpTo200NeverAboveTheCredits()
        {
            Player player = NewPlayer(1000);
            PlayerUserInterface bar = player.PlayerUI;
            for (int i = 0; i < 4; i++) player.ActionBetUpdate(true);
            Assert.Equal(200, bar.Einsatz);
            Assert.Equal(200, PlayerAccount.Instance.Einsatz);
            player.ActionBetUpdate(false);
            Assert.Equal(150, bar.Einsatz);

            player.UpdatePunkteKonto(120);
            player.ActionBetUpdate(true);
            Assert.Equal(50, bar.Einsatz);
            player.ActionBetUpdate(true);
            player.UpdatePunkteKonto(60);
            player.ActionUpdateEinsatz();
            Assert.Equal(50, bar.Einsatz);

            player.UpdatePunkteKonto(30);
            Assert.False(player.CanPlay);
            player.ActionRefill(2500);
            Assert.Equal((2530, 2530), (bar.Punktespeicher, PlayerAccount.Instance.Punktekonto));
            Assert.True(player.CanPlay);
            Assert.False(player.CollectingDone);
        }
    }

    [Collection("Account")]
    public class AccountTests
    {
        static readonly string home = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        class HostActivity : Activity
        {
            public InAppBillingServiceConnection Connection;

            protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
            {
                Connection.BillingHandler.HandleActivityResult(requestCode, resultCode, data);
            }
        }

        static string FreeUrl()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://localhost:" + port + "/";
        }

        static CasinoClientResponse Wait(Func<Action<CasinoClientResponse>, bool> call)
        {
            CasinoClientResponse answer = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            Assert.True(call(r => { answer = r; done.Set(); }));
            Assert.True(done.Wait(10000));
            return answer;
        }

        [Fact]
        public void SaveAndLoadRoundTrip()
        {
            PlayerAccount account = PlayerAccount.Instance;
            account.Punktekonto = 777;
            account.Einsatz = 150;
            GameSettings.SoundOn = false;
            account.SaveToIsolatedStorage();
            Assert.Single(Directory.GetFiles(home, "account.txt", SearchOption.AllDirectories));

            account.Punktekonto = 1;
            account.Einsatz = 50;
            GameSettings.SoundOn = true;
            account.LoadFromIsolatedStorage();
            Assert.Equal((777, 150, false, true), (account.Punktekonto, account.Einsatz, GameSettings.SoundOn, GameSettings.MusicOn));
            Assert.True(account.Enabled);
            GameSettings.SoundOn = true;
        }

        [Fact]
        public void ClientTalksToTheCasinoServer()
        {
            Assert.True(new Uri(CasinoClient.ServerFromSettings()).IsLoopback);
            string url = FreeUrl(), users = Path.Combine(home, "users.json");
            CasinoServer.Server server = new CasinoServer.Server(url, users);
            server.Start();
            PlayerAccount account = PlayerAccount.Instance;
            account.LoadFromIsolatedStorage();
            account.Client = new CasinoClient(url);
            account.Net_Login();
            account.Punktekonto = 4321;
            account.Net_UpdateCredits(true);
            Assert.False(Wait(r => new CasinoClient(url).ApiUpdateCredits("nobody", 1, r)).Success);
            server.Stop();

            // stored in the server's file: a server started anew reads the credits back at the next login
            url = FreeUrl();
            server = new CasinoServer.Server(url, users);
            server.Start();
            CasinoClientResponse login = Wait(r => new CasinoClient(url).ApiLogin(account.UserID, "player", "en", r));
            server.Stop();
            Assert.True(login.Success);
            Assert.Equal("4321", login.Data["credits"]);
        }

        [Fact]
        public void OnlyAPaidPurchaseEndsTheFreeVersion()
        {
            PlayerAccount account = PlayerAccount.Instance;
            account.LoadFromIsolatedStorage();
            Assert.True(account.Trial);

            // the free version without the casino server: the account is there, the game cannot be played
            string url = FreeUrl();
            account.Client = new CasinoClient(url);
            account.Net_Login();
            Assert.True(account.InternetIsNeeded);
            Assert.True(account.Enabled);
            Assert.False(new Player(null, null).CanPlay);

            // the server comes up: the account logs in again by itself
            CasinoServer.Server server = new CasinoServer.Server(url, Path.Combine(home, "users2.json"));
            server.Start();
            account.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(10)));
            for (int i = 0; i < 100 && account.InternetIsNeeded; i++) Thread.Sleep(50);
            server.Stop();
            Assert.False(account.InternetIsNeeded);

            int purchased = 0;
            EventHandler<PurchasedEventArgs> count = (s, e) => purchased++;
            StoreManager.OnPurchased += count;
            HostActivity activity = new HostActivity();
            activity.Connection = StoreManager.Initialize(activity);
            Assert.True(StoreManager.Available);
            StoreManager.PurchaseFullversion();
            Assert.Equal(0, purchased);
            Assert.True(account.Trial);

            InAppBillingServiceConnection.TestAnswerPaid = true;
            try { StoreManager.PurchaseFullversion(); }
            finally { InAppBillingServiceConnection.TestAnswerPaid = false; }
            StoreManager.OnPurchased -= count;
            StoreManager.UnInitialize();
            Assert.Equal(1, purchased);
            Assert.False(account.Trial);
            account.Net_Login();
            Assert.False(account.InternetIsNeeded);
        }
    }
}
