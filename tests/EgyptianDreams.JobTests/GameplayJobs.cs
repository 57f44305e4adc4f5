/*
 * Plays the slot rules through taps on the running game and checks credits, bets and screens
 * against values taken from the game's own tables. Each test stores a starting account, opens a
 * JobGame, fixes the reel strips with Strips or Alternating so spins win or lose as needed, and
 * waits with Until for states such as Normal, Choose, GambleCards, PayTable and FeatureEndWait
 * before the next tap. Expected amounts come from PayLines.CalcTotalWin and OddsTable instead of
 * constants, so they follow any change to the odds. One test edits OddsTable's static pays array
 * and restores it in a finally block, while the Jobs collection keeps the tests in it from running
 * alongside it.
 */
using System;
using System.Linq;
using System.Reflection;
using Aztec.Core.Objects;
using Aztec.GameScreens;
using Aztec.Logic;
using Aztec.Reels;
using Microsoft.Xna.Framework;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;
using RENNONEX.UI;
using Xunit;
using static Aztec.Logic.SlotSymbol;

namespace EgyptianDreams.JobTests
{
    // Gamble, bet, autoplay, paytable, free games and refill, played with taps on the game the host starts.
    [Collection("Jobs")]
    public class GameplayJobs
    {
        static readonly SlotSymbol[] ThreeTens = { Ten, Ten, Ten, Ace, King, Ace, King, Queen, Jack, Nine };
        /// <summary>
        /// Strips without Tens, used where spins are meant only to take the bet.
        /// </summary>
        static readonly SlotSymbol[] NoWin = { Ace, King, Ace, King, Ace, Queen, Jack, Queen, Jack, Queen };

        /// <summary>
        /// Reads a private member through JobGame.Get and casts it; a value of another type throws
        /// InvalidCastException.
        /// </summary>
        static T Field<T>(object o, string field) { return (T)JobGame.Get(o, field); }

        [Fact]
        public void GambleDoublesTheWinOrEndsAtZeroAndCollectTakesTheLaddersValue()
        {
            JobGame.Save(1000, 50);
            using (var game = new JobGame())
            {
                game.Strips(ThreeTens);
                var ladder = Field<Ladder>(game.Screen, "ladder");
                int switches = 0;                       // the ladder's random count of light switches: odd stops up, even on 0
                // Each tap on the gamble button first writes the test's count into the ladder's
                // private switches field, so the first round wins and the second loses.
                ladder.OnClickGamble += (s, e) => typeof(Ladder).GetField("switches", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ladder, switches);
                foreach (bool wins in new[] { true, false })
                {
                    game.Until(() => game.Player.CollectingDone, 10);
                    // Credits after the spin's bet of 50; the win is added only once it is
                    // collected.
                    int credits = game.Player.Logic.PunkteKonto - 50;
                    game.Tap(SlotGameBarButton2.Start);
                    game.Until(() => game.Slotmachine.CanStop, 30);
                    game.Tap(SlotGameBarButton2.StartSkip);                                   // skips the win lines
                    game.Until(() => game.State == "Choose", 30);
                    int win = game.Slotmachine.PayLines.CalcTotalWin();
                    game.Tap(SlotGameBarButton2.Gamble);
                    game.Until(() => game.State == "GambleCards" && !ladder.InTransition, 5);
                    // The ladder starts from the spin's whole win.
                    Assert.Equal(win, ladder.Punkte);
                    switches = wins ? 13 : 12;
                    game.TapOn(JobGame.Get(ladder, "btnGamble"));
                    game.Until(() => ladder.Punkte != win, 5);
                    if (wins)
                    {
                        Assert.Equal(2 * win, ladder.Punkte);                                // won: doubled
                        game.TapOn(JobGame.Get(ladder, "btnCollect"));
                        game.Until(() => game.State == "Normal" && game.Player.CollectingDone, 5);
                        // Collecting the doubled points: a win of 40, for example, adds 80.
                        Assert.Equal(credits + 2 * win, game.Player.Logic.PunkteKonto);
                        continue;
                    }
                    Assert.True(ladder.GameOver);                                            // lost: 0, back to normal
                    Assert.Equal(0, ladder.Punkte);
                    game.Until(() => game.State == "Normal" && !ladder.Visible, 5);
                    // A lost gamble adds nothing and leaves no pending win.
                    Assert.Equal(credits, game.Player.Logic.PunkteKonto);
                    Assert.Equal(0, game.Player.Logic.PunkteGewinn);
                }
            }
        }

        [Fact]
        public void BetStepsBy50From50To200NeverAboveTheCredits()
        {
            JobGame.Save(1000, 50);
            using (var game = new JobGame())
            {
                // From 50 each raise adds 50 up to 200, where a further raise keeps 200; lowering
                // mirrors it down to 50.
                foreach (int bet in new[] { 100, 150, 200, 200 })
                {
                    game.Tap(SlotGameBarButton2.BetInc);
                    Assert.Equal(bet, game.Bar.Einsatz);
                }
                foreach (int bet in new[] { 150, 100, 50, 50 })
                {
                    game.Tap(SlotGameBarButton2.BetDec);
                    Assert.Equal(bet, game.Bar.Einsatz);
                }
                // With 120 credits a raise to 100 is allowed, but the next one, to 150, would pass
                // the credits and the bet goes back to 50 in both logic and bar.
                game.Player.UpdatePunkteKonto(120);
                game.Tap(SlotGameBarButton2.BetInc);
                Assert.Equal(100, game.Bar.Einsatz);
                game.Tap(SlotGameBarButton2.BetInc);                                        // 150 > 120 credits: never
                Assert.Equal(50, game.Player.Logic.Einsatz);
                Assert.Equal(50, game.Bar.Einsatz);
            }
        }

        [Fact]
        public void AutoplaySpinsCollectsAndStopsOnStopOrOutOfCredits()
        {
            JobGame.Save(250, 50);
            // OddsTable's private static pays table is shared by every game in the process, so a
            // copy is kept and written back in the finally block.
            var pays = (float[,])typeof(OddsTable).GetField("pays", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var odds = (float[,])pays.Clone();
            for (int symbol = 0; symbol < pays.GetLength(0); symbol++)                         // only Tens pay: a random mystery
                for (int count = 0; count < 3 && symbol != (int)Ten; count++)                  // cannot win thousands of credits
                    pays[symbol, count] = 0;
            try
            {
                using (var game = new JobGame())
                {
                    game.Strips(NoWin);
                    int spins = 0, wins = 0;
                    // Counts finished spins and sums their wins for the final credit check.
                    game.Slotmachine.OnFinished += (s, e) => { spins++; wins += game.Slotmachine.PayLines.CalcTotalWin(); };
                    var notifier = Field<Notifier>(game.Screen, "playerNotifier");
                    game.Tap(SlotGameBarButton2.Autostart);
                    Assert.Equal("AUTOSPIN ACTIVATED", Field<string>(notifier, "text"));
                    game.Until(() => spins >= 2, 30);                                            // again and again
                    game.Tap(SlotGameBarButton2.Stop);
                    Assert.Equal("AUTOSPIN DEACTIVATED", Field<string>(notifier, "text"));
                    game.Until(() => game.Slotmachine.SlotState == SlotMachineState.Ready && game.Player.CollectingDone, 10);
                    int stopped = spins;
                    // No new spin during one and a half seconds shows that Stop ended autoplay.
                    game.Wait(1.5);
                    Assert.Equal(stopped, spins);
                    // The first autoplay spin wins with Tens and every finished spin then sets
                    // NoWin, so the credits run down.
                    game.Strips(ThreeTens);                                                      // one win, then none
                    game.Slotmachine.OnFinished += (s, e) => game.Strips(NoWin);
                    game.Tap(SlotGameBarButton2.Autostart);
                    game.Until(() => !Field<bool>(game.Screen, "autoStart"), 60);                 // out of credits
                    Assert.True(wins > 0);
                    // A spin still running has taken its bet but is not yet counted by OnFinished.
                    // Example: 4 spins counted, 1 running and a win of 40 give 250 - 250 + 40 = 40
                    // credits, below the bet of 50.
                    int running = game.Slotmachine.SlotState == SlotMachineState.Ready ? 0 : 1;    // the spin that took the last bet
                    Assert.Equal(250 - 50 * (spins + running) + wins, game.Player.Logic.PunkteKonto); // the bet each spin, wins collected
                    Assert.True(game.Player.Logic.PunkteKonto < 50);
                }
            }
            finally { Array.Copy(odds, pays, odds.Length); }
        }

        [Fact]
        public void PaytableShowsTheOddsTimesTheBetOnTwoPages()
        {
            JobGame.Save(1000, 100);
            using (var game = new JobGame())
            {
                object table = JobGame.Get(game.Screen, "payTableScreen");
                // The paytable's row order comes from PayTableHelper.SymbolMap, reached through
                // reflection in the game's assembly.
                var symbols = (SlotSymbol[])table.GetType().Assembly.GetType("Aztec.GameScreens.PayTableHelper").GetField("SymbolMap").GetValue(null);
                // Each of the 12 rows has three columns for 5, 4 and 3 symbols, showing the
                // multiplier times the bet cut to an int: a multiplier of 2.5 at bet 150 shows
                // 375.
                Action<int> figures = bet =>
                {
                    var text = Field<string[,]>(table, "text");
                    for (int i = 0; i < 12; i++)
                        for (int j = 0; j < 3; j++)
                            Assert.Equal(((int)(OddsTable.GetMultiplier(symbols[i], 5 - j) * bet)).ToString(), text[i, j]);
                };
                game.Tap(SlotGameBarButton2.Paytable);
                game.Until(() => game.State == "PayTable" && ((WidgetBase)table).Visible && !((WidgetBase)table).InTransition, 5);
                figures(100);
                // Raising the bet while the paytable is open must update its figures to the new
                // bet.
                game.Tap(SlotGameBarButton2.BetInc);
                figures(150);
                game.TapOn(JobGame.Get(table, "btnNext"));
                game.Until(() => Field<int>(table, "pageIndex") == 1, 5);
                // The button on the second page leads back to the normal game.
                game.TapOn(JobGame.Get(table, "btnRTG"));
                game.Until(() => game.State == "Normal" && !((WidgetBase)table).Visible, 5);
            }
        }

        [Fact]
        public void ThreeScattersStartFreeGamesWhoseTotalWinIsCollected()
        {
            JobGame.Save(1000, 50);
            using (var game = new JobGame())
            {
                // Lays out scatters with Alternating so the first spin shows the three the feature
                // needs.
                game.Alternating(3, Scatter1, Scatter2);
                // The free games draw from the PAR sheet's private freeStrips; without scatter
                // symbols there they cannot add more free games.
                var free = Field<SlotSymbol[][]>(game.Slotmachine.PARSheet, "freeStrips");
                for (int i = 0; i < free.Length; i++)                                             // no retrigger
                    free[i] = free[i].Where(x => x != Scatter1 && x != Scatter2).ToArray();
                int total = 0;
                // Sums the win of every spin that starts winning, the scatter spin and each free
                // game, for comparison with the end dialog's total and the final credits.
                game.Slotmachine.OnStartWinning += (s, e) => total += game.Slotmachine.PayLines.CalcTotalWin();
                game.Tap(SlotGameBarButton2.Start);
                game.Until(() => game.Slotmachine.CanStop, 30);
                game.Tap(SlotGameBarButton2.StartSkip);                                       // skips the scatter win's show
                game.Until(() => Field<bool>(game.Screen, "feature"), 30);
                int scatters = game.Slotmachine.ScatterCount;
                // The count of free games and the pay line multiplier both follow from OddsTable
                // for the scatters shown.
                Assert.Equal(OddsTable.FreeSpins(scatters), game.Slotmachine.FreeGames);
                var dialog = Field<IWidget>(game.Screen, "dialogbox");
                game.Until(() => dialog.Visible, 10);
                game.Until(() => game.Slotmachine.SlotState == SlotMachineState.Spinning, 15);  // the free games run
                Assert.Equal(OddsTable.FreeSpinsMultiplier(scatters), Field<int>(game.Slotmachine.PayLines, "multiplier"));
                Assert.Equal(1000 - 50, game.Player.Logic.PunkteKonto);                          // no bet
                game.Slotmachine.FreeGames = 0;                                                   // this free game is the last
                game.Until(() => game.Slotmachine.DialogBox.Visible && game.State == "FeatureEndWait", 40);
                Assert.Equal(total.ToString(), Field<string>(game.Slotmachine.DialogBox, "number"));
                game.Back();                                                                      // no menu over the feature's end
                game.Until(() => !Field<bool>(game.Screen, "feature") && game.State == "Normal" && game.Player.CollectingDone, 15);
                Assert.Equal(1000 - 50 + total, game.Player.Logic.PunkteKonto);
            }
        }

        [Fact]
        public void CreditsBelowTheMinimumBetAreRefilledAndTheTrialSeesAnAd()
        {
            // Counts log lines starting with the ad message, taking the count before the game
            // starts as the shared log spans all tests.
            Func<int> ads = () => JobGame.Console.ToString().Split('\n').Count(l => l.StartsWith("Interstitial ad shown"));
            int before = ads();
            // 30 credits are below the minimum bet of 50, so the start refills 2500, giving 2530.
            JobGame.Save(30, 50);
            using (var game = new JobGame())
            {
                game.Until(() => game.State == "Normal" && game.Player.Logic.PunkteKonto > 30, 10);
                Assert.Equal(30 + 2500, game.Player.Logic.PunkteKonto);
                // The bar counts its shown credits up to the total the account already holds.
                game.Until(() => game.Bar.Punktespeicher == 30 + 2500, 5);                     // counted up
                game.Until(() => ads() == before + 2, 5);                                      // the loading's ad and the refill's
            }
        }
    }
}
