/*
 * Drives the game through taps and host events and checks what reaches past one screen: the menu's
 * switches and exit, the account saved on deactivation and exit, trial ads on each resume, the
 * store's purchase answer, credits sent to the casino server, the back key in each game state, and
 * the touch glitter. Each test first stores a starting account with JobGame.Save (credits, then
 * bet) and opens a JobGame in a using block, so it is disposed before the next test. The shared
 * "Jobs" collection keeps xUnit from running these tests in parallel over static state such as
 * PlayerAccount.Instance, GameSettings and the captured console. Private members are reached by
 * name through JobGame.Get and reflection, so renaming such a field breaks these tests at run
 * time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Aztec;
using Aztec.Core.Objects;
using Aztec.Core.Particles;
using Aztec.Logic;
using Aztec.Reels;
using EgyptianDreams.Tests;
using Microsoft.Xna.Framework;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Logic;
using RENNONEX.Core.Store;
using RENNONEX.Core.UI2;
using RENNONEX.Core.Widgets;
using RENNONEX.Menu;
using RENNONEX.UI;
using Xamarin.InAppBilling;
using Xunit;
using static Aztec.Logic.SlotSymbol;

namespace EgyptianDreams.JobTests
{
    // The menu, the saved account, trial and ads, the purchase, the casino server,
    // the back key and the touch glitter, on the game the host starts.
    [Collection("Jobs")]
    public class AppJobs
    {
        /// <summary>
        /// Set as the reel strips through game.Strips so the next spin ends on a win of Tens, which
        /// the tests then collect or report.
        /// </summary>
        static readonly SlotSymbol[] ThreeTens = { Ten, Ten, Ten, Ace, King, Ace, King, Queen, Jack, Nine };

        /// <summary>
        /// The menu dialog is a private field of the game screen, and its buttons are fields of the
        /// dialog, all read by name.
        /// </summary>
        static MainMenuDialog Menu(JobGame game) { return (MainMenuDialog)JobGame.Get(game.Screen, "menuDialog"); }
        static MainMenuButton Button(JobGame game, string name) { return (MainMenuButton)JobGame.Get(Menu(game), name); }

        // A tap on a menu button where it is drawn.
        static void TapMenu(JobGame game, string name)
        {
            game.TapOn(JobGame.Get(Menu(game), name));
        }

        /// <summary>
        /// Waits for the Menu state and for the dialog's animation to end, failing once the limit
        /// of 10 given to Until runs out.
        /// </summary>
        static void UntilMenu(JobGame game) { game.Until(() => game.State == "Menu" && !Menu(game).InAnimation, 10); }

        /// <summary>
        /// Reads the private _isExiting counter of the game's Platform object, which is above zero
        /// once an exit has been requested; the game object is still there, so tests can go on to
        /// check what was saved.
        /// </summary>
        static bool Exiting(JobGame game) { return (int)JobGame.Get(JobGame.Get(game.Game, "Platform"), "_isExiting") > 0; }

        static void Deactivate(JobGame game)
        {
            // Calls the game's non-public OnDeactivated handler through reflection inside
            // GameThread.Run, with the game as sender, as the platform does when the app is
            // deactivated.
            GameThread.Run(() => typeof(SlotmachineGame).GetMethod("OnDeactivated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(game.Game, new object[] { game.Game, EventArgs.Empty }));
        }

        /// <summary>
        /// Split gives one more piece than there are matches, hence the minus one: two messages
        /// give three pieces, so 2. The log spans all tests, so tests compare against a count taken
        /// at their start.
        /// </summary>
        static int Ads() { return JobGame.Console.ToString().Split("Interstitial ad shown").Length - 1; }

        [Fact]
        public void TheMenuSwitchesSoundAndMusicOpensFacebookClosesAndExitsSaving()
        {
            // Starts at 2000 credits and bet 50; the one raise below makes the bet 100, the value
            // expected after reloading.
            JobGame.Save(2000, 50);
            using (var game = new JobGame())
            {
                game.Tap(SlotGameBarButton2.BetInc);
                game.TapOn(JobGame.Get(game.Screen, "btnSettings"));
                UntilMenu(game);
                Assert.False(Button(game, "btnNewGame").Visible);                      // full version only
                TapMenu(game, "btnSound");
                TapMenu(game, "btnMusic");
                // Both the stored settings and the live sound manager must be off after one tap on
                // each button.
                Assert.False(GameSettings.SoundOn || game.Manager.SoundManager.SoundOn || GameSettings.MusicOn || game.Manager.SoundManager.MusicOn);
                Assert.Equal("SOUND OFF", Button(game, "btnSound").Caption);
                TapMenu(game, "btnFacebook");
                Assert.Contains("Activity: open http://www.facebook.com/ExampleSlotStudio", JobGame.Console.ToString());
                game.Back();                                                            // closes
                game.Until(() => game.State == "Normal" && !Menu(game).Visible, 5);
                game.Back();                                                            // opens
                UntilMenu(game);
                TapMenu(game, "btnBack");                                               // Exit game
                Assert.True(Exiting(game));
                // Clearing the in-memory values and settings before reloading means the checks
                // pass only if the exit wrote them to storage.
                PlayerAccount.Instance.Einsatz = 0;
                GameSettings.SoundOn = GameSettings.MusicOn = true;
                PlayerAccount.Instance.LoadFromIsolatedStorage();
                Assert.Equal(100, PlayerAccount.Instance.Einsatz);                     // saved
                Assert.False(GameSettings.SoundOn || GameSettings.MusicOn);
                // GameSettings is static, so it is switched back on here or it would carry over
                // into later tests.
                GameSettings.SoundOn = GameSettings.MusicOn = true;
            }
        }

        [Fact]
        public void TheAccountSavedOnDeactivationIsRestoredAtTheNextStart()
        {
            // 1000 credits with the bet raised to 100 and one spin started: the 900 expected later
            // is 1000 less that bet.
            JobGame.Save(1000, 50);
            using (var game = new JobGame())
            {
                game.Tap(SlotGameBarButton2.BetInc);
                game.Tap(SlotGameBarButton2.Start);
                // Only the live sound manager is switched off; the later check on GameSettings
                // shows deactivation carried this into the saved settings.
                game.Manager.SoundManager.SoundOn = game.Manager.SoundManager.MusicOn = false;
                Deactivate(game);
            }
            // Zeroing the static account and resetting the settings lets the second game show only
            // what was saved.
            PlayerAccount.Instance.Punktekonto = PlayerAccount.Instance.Einsatz = 0;
            GameSettings.SoundOn = GameSettings.MusicOn = true;
            using (var game = new JobGame())
            {
                Assert.Equal(900, game.Bar.Punktespeicher);
                Assert.Equal(100, game.Bar.Einsatz);
                Assert.False(GameSettings.SoundOn || GameSettings.MusicOn);
                GameSettings.SoundOn = GameSettings.MusicOn = true;
            }
        }

        [Fact]
        public void TheFreeVersionShowsAdsAndCannotBePlayedWithoutTheCasinoServer()
        {
            JobGame.Save(1000, 50);
            int ads = Ads();
            // untilLoaded: false returns before loading ends, so the test sends the first resume
            // itself and the ad comes once loading is done.
            using (var game = new JobGame(untilLoaded: false))
            {
                game.Activity.PerformResume();                                          // the start
                game.Until(() => Ads() == ads + 1 && game.Screen.Visible, 30);          // after loading
                game.Activity.PerformResume();                                          // back from that ad: none
                game.Activity.PerformResume();                                          // resumed later
                game.Until(() => Ads() == ads + 2, 5);
                game.Wait(0.5);
                Assert.Equal(ads + 2, Ads());
                game.Activity.PerformResume();                                          // back from that ad
                Android.Gms.Ads.InterstitialAd.NoFill = true;                           // resumed while no ad loads
                game.Activity.PerformResume();
                game.Wait(0.5);
                // The no-fill resume added no ad: the next wait expects exactly one more than
                // before it.
                Android.Gms.Ads.InterstitialAd.NoFill = false;
                game.Activity.PerformResume();                                          // the next resume has its ad
                game.Until(() => Ads() == ads + 3, 5);
            }
            // Without a server the free version cannot play: Start is disabled and the menu shows
            // the connection message with a purchase button.
            using (var game = new JobGame(online: false))
            {
                Assert.False(game.Player.CanPlay);
                Assert.False(game.Bar.ButtonIsEnabled(SlotGameBarButton2.Start));
                game.Back();
                UntilMenu(game);
                Assert.Equal(new[] { "FREE VERSION", "An Internet connection", "is required!" }, ((SimpleText)JobGame.Get(Menu(game), "textExpired")).Lines);
                Assert.Equal("PURCHASE", Button(game, "btnFullversion").Caption);
                Assert.True(Button(game, "btnFullversion").Visible && Button(game, "btnFullversion").Enabled);
            }
        }

        [Fact]
        public void RemoveAdsGoesThroughTheBillingServiceAnsweredUnpaid()
        {
            JobGame.Save(1000, 50);
            using (var game = new JobGame())
            {
                bool canceled = false;
                // The billing connection is a private static field of StoreManager; its canceled
                // event shows that the request reached the billing service and came back.
                var billing = (InAppBillingServiceConnection)typeof(StoreManager).GetField("connection", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                billing.BillingHandler.OnUserCanceled += () => canceled = true;
                game.Back();
                UntilMenu(game);
                Assert.Equal("REMOVE ADS", Button(game, "btnFullversion").Caption);
                TapMenu(game, "btnFullversion");
                // Checked right after the tap with no wait, so the store's answer has to arrive
                // during the tap itself.
                Assert.True(canceled);                                                 // the store's answer came back
                // A canceled purchase leaves the trial on, the thank-you text hidden and the
                // button still offered.
                Assert.True(PlayerAccount.Instance.Trial);
                Assert.False(((SimpleText)JobGame.Get(Menu(game), "textPurchased")).Visible);  // no "THANK YOU!"
                Assert.True(Button(game, "btnFullversion").Visible);
            }
        }

        [Fact]
        public void TheCasinoServerGetsTheLoginAndTheCreditsOnDeactivationAndExit()
        {
            // Starts from a new server user, so the credits read back come only from this test's
            // login and updates.
            JobGame.NewUser();
            JobGame.Save(1500, 50);
            using (var game = new JobGame())
            {
                Deactivate(game);                                                       // to the user the start's login made
                // The server keeps each posted field in the user's record, so the credits sent on
                // deactivation show as 1500.
                Assert.Equal("1500", JobGame.ServerUser()["credits"]);
                game.Strips(ThreeTens);
                game.Tap(SlotGameBarButton2.Start);
                game.Until(() => game.State == "Choose", 30);
                // The exit must send the starting credits less the bet plus the win: a win of 100,
                // for example, must show as 1550.
                int credits = 1500 - 50 + game.Slotmachine.PayLines.CalcTotalWin();
                game.Back();                                                            // takes the win, opens the menu
                UntilMenu(game);
                TapMenu(game, "btnBack");
                Assert.Equal(credits.ToString(), JobGame.ServerUser()["credits"]);
            }
        }

        [Fact]
        public void TheBackKeyClosesStopsCollectsLeavesTheLadderAndExitsFromTheMenu()
        {
            JobGame.Save(5000, 50);
            using (var game = new JobGame())
            {
                // backToMenu and closeMenu pair one back press with the wait for the menu to be
                // fully open or gone; spinToChoose waits for earlier collecting to finish, presses
                // Start and waits for the Choose state of a winning spin.
                Action backToMenu = () => { game.Back(); UntilMenu(game); };
                Action closeMenu = () => { game.Back(); game.Until(() => game.State == "Normal" && !Menu(game).Visible, 5); };
                Action spinToChoose = () => { game.Until(() => game.Player.CollectingDone, 10); game.Tap(SlotGameBarButton2.Start); game.Until(() => game.State == "Choose", 30); };
                game.Tap(SlotGameBarButton2.Paytable);
                // Back is pressed only after the paytable's transition has ended.
                game.Until(() => game.State == "PayTable" && !((IWidget)JobGame.Get(game.Screen, "payTableScreen")).InTransition, 10);
                game.Back();                                                            // closes the paytable
                game.Until(() => game.State == "Normal", 5);
                Assert.False(Menu(game).Visible);
                game.Strips(ThreeTens);
                game.Tap(SlotGameBarButton2.Autostart);
                game.Until(() => game.Slotmachine.SlotState == SlotMachineState.Spinning, 5);
                game.Back();                                                            // during a spin: stops autoplay,
                Assert.False((bool)JobGame.Get(game.Screen, "autoStart"));
                game.Until(() => game.State == "Choose", 30);                           // no menu over the reels (as its
                Assert.False(Menu(game).Visible);                                       // button): the spin's win waits
                // Computed while the win still waits on the reels, before the back press that
                // collects it.
                int credits = game.Player.Logic.PunkteKonto + game.Slotmachine.PayLines.CalcTotalWin();
                backToMenu();                                                           // collects
                game.Until(() => game.Player.Logic.PunkteKonto == credits, 10);
                closeMenu();
                spinToChoose();                                                         // and the game plays on
                game.Tap(SlotGameBarButton2.Gamble);
                game.Until(() => game.State == "GambleCards", 10);
                // Leaving the ladder must add its current points to the credits.
                credits = game.Player.Logic.PunkteKonto + ((Ladder)JobGame.Get(game.Screen, "ladder")).Punkte;
                backToMenu();                                                           // leaves the ladder, collecting
                game.Until(() => game.Player.CollectingDone && game.Player.Logic.PunkteGewinn == 0, 10);
                Assert.Equal(credits, game.Player.Logic.PunkteKonto);
                Assert.False(((Ladder)JobGame.Get(game.Screen, "ladder")).Visible);
                closeMenu();
                // Stopping the server and clearing JobGame's static field leaves the game without
                // a casino server for the rest of the test.
                var server = typeof(JobGame).GetField("server", BindingFlags.NonPublic | BindingFlags.Static);
                ((CasinoServer.Server)server.GetValue(null)).Stop();                   // offline from now:
                server.SetValue(null, null);
                Deactivate(game);                                                       // the credits update fails
                backToMenu();
                // After the failed update the menu cannot be closed, so the next back press exits
                // instead.
                Assert.False(Menu(game).CanClose);
                game.Back();                                                            // exits
                Assert.True(Exiting(game));
            }
        }

        [Fact]
        public void ATapOnTheGameScreenLeavesGlitter()
        {
            JobGame.Save(1000, 50);
            using (var game = new JobGame())
            {
                var glitter = (GlitterRainParticleEffects)JobGame.Get(game.Screen, "particlesTouch");
                Assert.False(glitter.Visible);
                // The glitter must turn visible and its private items list must already hold
                // particles straight after the tap.
                game.Tap(new Vector2(960, 400));
                Assert.True(glitter.Visible);
                Assert.NotEmpty((IList)JobGame.Get(glitter, "items"));
            }
        }
    }
}
