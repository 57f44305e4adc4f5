/*
 * Plays the game end to end through JobGame. Each test saves an account and starts a JobGame,
 * which by default runs frames until the game screen is visible. Where the outcome matters, the
 * test then rigs the reel strips. It taps game bar buttons and polls with Until, which runs frames
 * until a condition holds or fails once its seconds are up. Game state is read through reflection
 * on private fields of the game, screen, bar and slot machine, so names such as "gameState" or
 * "loadingScreen" must match the game's fields. The class is in the "Jobs" collection, so its
 * tests run one at a time over the process-wide account and store.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aztec.Logic;
using Aztec.Objects;
using Aztec.Reels;
using Microsoft.Xna.Framework.Media;
using RENNONEX.Core.Logic;
using RENNONEX.Core.UI2;
using RENNONEX.UI;
using SpriteSheetRuntime;
using Xunit;
using static Aztec.Logic.SlotSymbol;

namespace EgyptianDreams.JobTests
{
    // Start, spin, win and collect, one test each, played with taps and the back key on the game the host starts.
    [Collection("Jobs")]
    public class SpinJobs
    {
        // Main reels 0..2 Ten, then no match: every main line pays three Tens; the mini reels pay nothing.
        static readonly SlotSymbol[] ThreeTens = { Ten, Ten, Ten, Ace, King, Ace, King, Queen, Jack, Nine };

        /// <summary>
        /// Checks the first start: a loading screen first, then the game screen with the saved
        /// account and a login on the casino server.
        /// </summary>
        [Fact]
        public void StartLoadsThenShowsTheGameWithTheSavedAccount()
        {
            // A new user ID means the server record that ServerUser finds at the end can only come
            // from this game's login.
            JobGame.NewUser();
            JobGame.Save(3000, 100);
            // With untilLoaded false the constructor runs no frames, so after one frame the
            // loading screen is still up and the game screen still hidden.
            using (var game = new JobGame(untilLoaded: false))
            {
                game.Frame();
                Assert.NotNull(JobGame.Get(game.Game, "loadingScreen"));
                Assert.False(game.Screen.Visible);
                game.Until(() => MediaPlayer.State == MediaState.Playing, 5);                    // the intro song
                // Loading is over once the game has dropped its loadingScreen field and shows the
                // game screen; 20 seconds is the same limit the constructor uses.
                game.Until(() => JobGame.Get(game.Game, "loadingScreen") == null && game.Screen.Visible, 20);

                // The bar shows what Save stored above: 3000 credits and a bet of 100.
                Assert.Equal(3000, game.Bar.Punktespeicher);
                Assert.Equal(100, game.Bar.Einsatz);
                Assert.Equal("Game Over - Start new game", game.Bar.StatusText);
                Assert.Contains("reelstop9", SoundNames(game));                                   // the sounds
                Assert.Equal(Environment.UserName, JobGame.ServerUser()["userName"]);           // this player logged in
            }
        }

        /// <summary>
        /// The names of the loaded sounds, which are the keys of the sound manager's private
        /// "sounds" dictionary; the cast to the non-generic IDictionary lets this ignore the
        /// dictionary's value type.
        /// </summary>
        static IEnumerable<string> SoundNames(JobGame game)
        {
            return ((System.Collections.IDictionary)JobGame.Get(game.Manager.SoundManager, "sounds")).Keys.Cast<string>();
        }

        /// <summary>
        /// Checks that one Start tap takes the bet, starts all reels and stops them in turn, and
        /// that a second tap stops the rest at once.
        /// </summary>
        [Fact]
        public void StartTakesTheBetAndSpinsTheReelsWhichStopOneAfterAnother()
        {
            // 1000 credits and a bet of 50, so after the bet is taken 950 remain.
            JobGame.Save(1000, 50);
            using (var game = new JobGame())
            {
                game.NoScatters();                                                     // random stops, no free games
                List<SlotLine> reels = game.Slotmachine.SlotLines;
                game.Tap(SlotGameBarButton2.Start);
                // Tap already ran its frames, and by then the bet is off the credits: 1000 - 50 =
                // 950.
                Assert.Equal(950, game.Player.Logic.PunkteKonto);
                Assert.Equal("GOOD LUCK!", game.Bar.StatusText);
                // The reels may reach Spinning only after a few more frames, so this waits up to 2
                // seconds instead of asserting at once.
                game.Until(() => game.Slotmachine.SlotState == SlotMachineState.Spinning, 2);
                Assert.True(reels.All(r => !r.Stopped));
                game.Until(() => reels[0].Stopped, 5);
                Assert.False(reels[4].Stopped);                                        // one after another
                game.Tap(SlotGameBarButton2.StartSkip);                                // Start again: all stop at once
                game.Until(() => reels.All(r => r.Stopped), 1);
                // Random stops may still win, and a win leaves the game in "Choose" instead of
                // Ready, so either state ends the test.
                game.Until(() => game.Slotmachine.SlotState == SlotMachineState.Ready || game.State == "Choose", 30);
            }
        }

        /// <summary>
        /// Rigs a sure big win, then checks the status text, particle sizes, the line-by-line
        /// display, the automatic collect and a second win in a row.
        /// </summary>
        [Fact]
        public void WinsAreShownLineByLineAndABigWinAlertsAndIsCollected()
        {
            JobGame.Save(5000, 50);
            using (var game = new JobGame())
            {
                game.Alternating(5, Wild, Coins);                                      // every line pays five Coins or more; a wild in any two rows: no random mystery
                game.NoScatters();                                                     // the mini reels start no free games
                var lines = new List<string>();
                string status = null;
                // The status is taken at the moment OnWin fires, so the assertion sees the text of
                // that moment rather than whatever the bar shows later.
                game.Slotmachine.OnWin += (s, e) => status = game.Bar.StatusText;
                // The same line text can be added more than once, so the wait below counts
                // distinct texts.
                game.Slotmachine.OnLineWin += (s, e) => lines.Add(((SpriteFontText)JobGame.Get(game.Bar, "textLineWin")).Text);
                game.Tap(SlotGameBarButton2.Start);
                // The big win has started once the win alert is set and both the fireworks and the
                // coins are visible.
                game.Until(() => game.Slotmachine.PayLines.WinAlert && game.Slotmachine.Fireworks.Visible && game.Slotmachine.Coins.Visible, 30);
                // Every later credit check is derived from this total.
                int win = game.Slotmachine.PayLines.CalcTotalWin();
                Assert.Equal("WINNER!", status);
                // The width of each coin and glow in flight: a coin's animation width times its
                // scale, and a glow's texture width times its private scale.
                var flying = ((List<Aztec.Core.Particles.ParticleCoin>)JobGame.Get(game.Slotmachine.Coins, "items")).Select(c => c.Animation.Width * c.Animation.Scale)
                    .Concat(((List<Aztec.Core.Particles.ParticleGlow>)JobGame.Get(game.Slotmachine.Glows, "items")).Select(g => g.Texture.Width * (float)JobGame.Get(g, "scale")));
                Assert.InRange(flying.Max(), 1, ReelInfo.ScaledWidth(1));              // coins, diamonds and glows no wider than a symbol slot
                game.Until(() => lines.Distinct().Count() >= 2, 20);                    // lines one by one
                Assert.Matches(@"^Line \d+ pays = \d+$", lines[0]);
                Assert.Equal("Game pays = " + win + " Credits", ((SpriteFontText)JobGame.Get(game.Bar, "textGameWin")).Text);
                game.Until(() => game.Player.Logic.PunkteKonto == 5000 - 50 + win, 30); // above 12000: collected by itself
                // The second spin starts only after collecting has finished and the game is back
                // in its Normal state.
                game.Until(() => game.Player.CollectingDone && game.State == "Normal", 30);
                game.Tap(SlotGameBarButton2.Start);                                    // a second win in a row
                game.Until(() => game.Slotmachine.SlotState == SlotMachineState.Spinning, 2);
                // The coins animation is fetched once and then polled until the second win enables
                // it.
                SlotAnimation coins = game.Slotmachine.AnimationPlayer.GetAnimation(SlotAnimationType.Coins);
                game.Until(() => coins.Enabled, 30);
                Assert.False(((SpriteSheet)JobGame.Get(coins, "sheet")).Texture.IsDisposed); // its symbols blink on a loaded texture
            }
        }

        /// <summary>
        /// Checks that Collect after an ordinary win adds the win to the credits, both in the
        /// player logic and on the bar.
        /// </summary>
        [Fact]
        public void CollectBooksTheWinIntoTheCredits()
        {
            JobGame.Save(1000, 50);
            using (var game = new JobGame())
            {
                // Each strip holds a single symbol, so the stops are fixed: Tens on the first
                // three reels and a win on every main line.
                game.Strips(ThreeTens);
                game.Tap(SlotGameBarButton2.Start);
                // A win without a big-win alert stops in "Choose", where the player may gamble or
                // take the win.
                game.Until(() => game.State == "Choose", 30);
                int win = game.Slotmachine.PayLines.CalcTotalWin();
                Assert.True(win > 0);
                Assert.Equal("Game Over - Gamble or take win", game.Bar.StatusText);
                game.Tap(SlotGameBarButton2.Collect);
                game.Until(() => game.Player.CollectingDone && game.State == "Normal", 5);
                // The player logic holds the new total as soon as collecting is done, while the
                // bar's Punktespeicher counts up to it over the following frames.
                Assert.Equal(1000 - 50 + win, game.Player.Logic.PunkteKonto);
                game.Until(() => game.Bar.Punktespeicher == 1000 - 50 + win, 5);      // counted up on the bar
            }
        }
    }
}
