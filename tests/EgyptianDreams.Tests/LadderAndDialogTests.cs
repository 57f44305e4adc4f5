/*
 * Runs the real game once for the test class, then tests widgets of its game screen one at a time.
 * SlotGameFixture builds SlotmachineGame on the GameThread, runs frames until the widget manager
 * reports loading complete, and keeps the private game screen. Each test takes a widget from a
 * private field of that screen and advances it with its own Update calls in 20 ms steps, so timing
 * does not depend on real time. The static clock in Run keeps the total game time rising across
 * tests. The class is in the "Game" collection, so no other game test runs beside it.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Aztec;
using Aztec.Core.Objects;
using Aztec.GameScreens;
using Aztec.Objects;
using Microsoft.Xna.Framework;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Logic;
using RENNONEX.Core.Net;
using RENNONEX.Core.Widgets;
using RENNONEX.Objects;
using Xunit;

namespace EgyptianDreams.Tests
{
    // The game (SlotmachineGame, as GameActivity.OnCreate makes it) run until its widgets are loaded (needs X: tools/test.sh).
    public sealed class SlotGameFixture : IDisposable
    {
        /// <summary>
        /// Created on the GameThread, where its frames and its Dispose also run.
        /// </summary>
        public SlotmachineGame Game;
        public object Screen;

        public SlotGameFixture()
        {
            PlayerAccount.Instance.Client = new CasinoClient(AccountTests.FreeUrl());   // its login finds no server
            GameThread.Run(() =>
            {
                Game = new SlotmachineGame();
                bool loaded = false;
                ((IWidgetManager)Field(Game, "widgetManager")).OnLoadingComplete += (s, e) => loaded = true;
                // Runs frames with a 5 ms pause until loading completes or 20 seconds pass; the
                // assertion then fails the fixture.
                for (var sw = Stopwatch.StartNew(); !loaded && sw.ElapsedMilliseconds < 20000; Thread.Sleep(5))
                    GameThread.Frame(Game);
                Assert.True(loaded, "the game did not load");
                // The screen is read only once loading has completed.
                Screen = Field(Game, "gamescreen");
            });
        }

        /// <summary>
        /// Looks only on the object's own type, not its base classes as JobGame.Get does; an
        /// unknown name leaves a null FieldInfo and the call throws.
        /// </summary>
        public static object Field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>
        /// GameThread.Dispose also clears the GL contexts queued for deletion, so a later game can
        /// start.
        /// </summary>
        public void Dispose() { GameThread.Run(() => GameThread.Dispose(Game)); }
    }

    // The game screen's gamble ladder, feature dialogs, notifier and paytable, driven through their public members and Update.
    [Collection("Game")]
    public class LadderAndDialogTests : IClassFixture<SlotGameFixture>
    {
        readonly object screen;

        public LadderAndDialogTests(SlotGameFixture fixture)
        {
            screen = fixture.Screen;
        }

        T Field<T>(string name) => (T)SlotGameFixture.Field(screen, name);

        /// <summary>
        /// The total game time shared by every Run call, so each GameTime given to a widget moves
        /// forward across steps and across tests.
        /// </summary>
        static TimeSpan total;

        /// <summary>
        /// Updates the widget in 20 ms steps until the time budget is used or until returns true; a
        /// part step still counts as a whole one, so both 390 ms and 400 ms give 20 updates.
        /// </summary>
        static void Run(IWidget widget, TimeSpan time, Func<bool> until = null)
        {
            var step = TimeSpan.FromMilliseconds(20);
            for (var t = TimeSpan.Zero; t < time && (until == null || !until()); t += step)
            {
                total += step;
                widget.Update(new GameTime(total, step));
            }
        }

        /// <summary>
        /// Gambles until one round is won. Each try restarts the ladder, pushes once and runs it
        /// until it can collect or the gamble is lost. A lost try starts over, up to 100 tries.
        /// </summary>
        static void WinOnce(Ladder ladder, int win)
        {
            for (int n = 0; n < 100; n++)
            {
                ladder.Start(win);
                ladder.Push();
                Run(ladder, TimeSpan.FromSeconds(5), () => ladder.CanCollect || ladder.GameOver);
                if (!ladder.GameOver)
                    return;
            }
            Assert.Fail("no win in 100 gambles");
        }

        [Fact]
        public void LadderTopStepOnlyCollects()
        {
            var ladder = Field<Ladder>("ladder");
            int limit = Field<Player>("player").Logic.GambleLimit;
            ladder.Start(limit);                    // at the gamble limit: nothing to gamble
            ladder.Push();
            Assert.True(ladder.CanCollect);

            // Winning once with half the limit brings the points to the limit itself.
            WinOnce(ladder, limit / 2);
            Assert.Equal(limit, ladder.Punkte);
            // At the top step a push offers only collecting, and three more seconds of updates
            // leave the points unchanged.
            ladder.Push();
            Assert.True(ladder.CanCollect);
            Run(ladder, TimeSpan.FromSeconds(3));
            Assert.Equal(limit, ladder.Punkte);
        }

        [Fact]
        public void FeatureDialogRetriggerFadesEndHidesAtOnce()
        {
            var dlg = Field<Aztec.Reels.Slotmachine>("slotMachine").DialogBox;
            dlg.FreeSpins = 5;
            dlg.Show(FeatureDlgType.Retrigger);
            Assert.True(dlg.Visible);
            dlg.Hide(false);                                                 // retrigger: fades out
            Assert.True(dlg.Visible);
            // 400 ms of updates finish the fade-out.
            Run(dlg, TimeSpan.FromMilliseconds(400));
            Assert.False(dlg.Visible);
            // A Win dialog is still up after 4 seconds of updates, so it does not close by itself
            // in that time.
            dlg.Show(FeatureDlgType.Win);
            Run(dlg, TimeSpan.FromSeconds(4));
            Assert.True(dlg.Visible);
            dlg.Hide(true);                                                  // end: gone at once
            Assert.False(dlg.Visible);
        }

        [Fact]
        public void DialogBoxOpensOnceAndClosesAfterItsTime()
        {
            var box = Field<DialogBox>("dialogbox");
            var outs = 0;
            box.AfterOutTransition += (s, e) => outs++;
            // Two rounds show that the box opens again after it has closed, raising
            // AfterOutTransition each time.
            for (int round = 0; round < 2; round++)
            {
                Assert.True(box.ShowMessageBox(DialogBoxType.FeatureEnd));   // opens: true once
                Assert.False(box.ShowMessageBox(DialogBoxType.FeatureEnd));  // open: false
                // Just under ShowTime the box refuses to close and stays visible.
                Run(box, DialogBox.ShowTime - TimeSpan.FromMilliseconds(100));
                Assert.False(box.EndMessageBox(false));
                Assert.True(box.Visible);
                // 200 ms more takes it 100 ms past ShowTime.
                Run(box, TimeSpan.FromMilliseconds(200));
                Assert.True(box.EndMessageBox(false));                       // shown long enough: closes
                // The fade-out is done within 400 ms.
                Run(box, TimeSpan.FromMilliseconds(400));
                Assert.False(box.Visible);
                Assert.Equal(round + 1, outs);
                // DialogType keeps the last type after the box has closed.
                Assert.Equal(DialogBoxType.FeatureEnd, box.DialogType);
            }
        }

        [Fact]
        public void NotifierHidesAfterTheDuration()
        {
            var notifier = Field<Notifier>("playerNotifier");
            notifier.Show("AUTOSPIN ACTIVATED", TimeSpan.FromMilliseconds(1000));
            Assert.True(notifier.Visible);
            Run(notifier, TimeSpan.FromMilliseconds(900));
            notifier.Show("AUTOSPIN DEACTIVATED", TimeSpan.FromMilliseconds(1000));   // a new message restarts the time
            // 1800 ms have passed since the first Show, well past its 1000 ms, and the notifier is
            // still visible.
            Run(notifier, TimeSpan.FromMilliseconds(900));
            Assert.True(notifier.Visible);
            // 1300 ms after the second Show, past its 1000 ms, the notifier is hidden.
            Run(notifier, TimeSpan.FromMilliseconds(400));
            Assert.False(notifier.Visible);
        }

        // GameScreen.ShowPayTable(true/false) slides the paytable (Widget2HorzSlideTransition) in from the left and out to the right.
        [Fact]
        public void PaytableSlidesInFromTheLeftAndOutToTheRightThenHides()
        {
            var table = Field<Widget2>("payTableScreen");
            // ShowPayTable is private on the screen, so it is called through reflection.
            MethodInfo show = screen.GetType().GetMethod("ShowPayTable", BindingFlags.NonPublic | BindingFlags.Instance);
            float width = table.Width;
            Func<int, GameTime> frame = ms => new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(ms));

            show.Invoke(screen, new object[] { true });
            // The table starts one width to the left: 150 ms in, its left edge is at -width/2, so
            // the slide-in takes 300 ms.
            table.Update(frame(150));
            Assert.Equal(-width / 2, table.TopLeft.X);
            // 350 ms in total passes the end: the left edge is at 0 and the transition is over.
            table.Update(frame(200));
            Assert.Equal((0f, false, true), (table.TopLeft.X, table.InTransition, table.Visible));

            show.Invoke(screen, new object[] { false });
            // 75 ms out is a quarter of 300 ms, so the table has moved a quarter width to the
            // right.
            table.Update(frame(75));
            Assert.Equal(width / 4, table.TopLeft.X);
            // The slide-out ends one width to the right, with the table hidden.
            table.Update(frame(300));
            Assert.Equal((width, false, false), (table.TopLeft.X, table.InTransition, table.Visible));
        }
    }
}
