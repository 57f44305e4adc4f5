using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Aztec.Core.Objects;
using Aztec.GameScreens;
using Aztec.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;
using Xunit;

namespace EgyptianDreams.Tests
{
    // A game with the widget manager and the placeholder content (needs X: tools/test.sh).
    public sealed class LadderGame : Game
    {
        public readonly IWidgetManager Manager;
        bool loaded;

        public LadderGame()
        {
            new GraphicsDeviceManager(this) { PreferredBackBufferWidth = 1920, PreferredBackBufferHeight = 1080 };
            IsFixedTimeStep = false;
            string root = Path.Combine(AppContext.BaseDirectory, "Content");
            Manager = WidgetManager.CreateInstance(this, root);
            Manager.CreateContent("ladder", root);
            Manager.OnLoadingComplete += (s, e) => loaded = true;
        }

        protected override void Initialize()
        {
            SpriteBatchExtension.Init(GraphicsDevice, 1920, 1080);
            TouchPanel.EnabledGestures = GestureType.Tap;
            Components.Add(Manager);
            base.Initialize();
        }

        // runs frames (real time) until the condition holds or the time is over
        public void Frames(int ms, Func<bool> until = null)
        {
            GameThread.Frame(this);
            for (var sw = Stopwatch.StartNew(); sw.ElapsedMilliseconds < ms && !(until != null ? until() : false); )
            {
                Thread.Sleep(5);
                GameThread.Frame(this);
            }
        }

        public sealed class Fixture : IDisposable
        {
            public LadderGame Game;
            public Fixture() { GameThread.Run(() => { Game = new LadderGame(); Game.Frames(5000, () => Game.loaded); }); }
            public void Dispose() { GameThread.Run(() => GameThread.Dispose(Game)); }
        }
    }

    // The gamble ladder's rules, the feature dialogs' sequence and the notifier's timing,
    // driven through their public members and Update.
    [Collection("Game")]
    public class LadderAndDialogTests : IClassFixture<LadderGame.Fixture>
    {
        readonly LadderGame game;
        readonly IWidgetManager manager;

        public LadderAndDialogTests(LadderGame.Fixture fixture)
        {
            game = fixture.Game;
            manager = game.Manager;
        }

        static TimeSpan total;

        static void Run(IWidget widget, TimeSpan time, Func<bool> until = null)
        {
            var step = TimeSpan.FromMilliseconds(20);
            for (var t = TimeSpan.Zero; t < time && (until == null || !until()); t += step)
            {
                total += step;
                widget.Update(new GameTime(total, step));
            }
        }

        // Start(win) and one Push: the result is either the doubled win or 0 (OnLoose, then AfterLoose hides the ladder).
        static bool Gamble(Ladder ladder, int win, out int loose, out int afterLoose)
        {
            int l = 0, a = 0;
            EventHandler onLoose = (s, e) => l++, onAfter = (s, e) => a++;
            ladder.OnLoose += onLoose;
            ladder.AfterLoose += onAfter;
            ladder.Start(win);
            ladder.Push();
            Assert.False(ladder.CanCollect);
            Run(ladder, TimeSpan.FromSeconds(5), () => ladder.CanCollect || ladder.GameOver);
            bool won = !ladder.GameOver;
            if (!won)
            {
                Assert.Equal(1, l);
                Assert.Equal(0, a);
                Run(ladder, Ladder.LooseTime + TimeSpan.FromMilliseconds(40));
            }
            ladder.OnLoose -= onLoose;
            ladder.AfterLoose -= onAfter;
            loose = l;
            afterLoose = a;
            return won;
        }

        static void WinOnce(Ladder ladder, int win)
        {
            for (int n = 0; n < 100; n++)
                if (Gamble(ladder, win, out _, out _))
                    return;
            Assert.Fail("no win in 100 gambles");
        }

        [Fact]
        public void LadderWinDoublesLossEndsAtZero()
        {
            var ladder = new Ladder(manager, null, "unused");
            bool sawWin = false, sawLoss = false;
            for (int n = 0; n < 200 && !(sawWin && sawLoss); n++)
            {
                if (Gamble(ladder, 100, out int loose, out int afterLoose))
                {
                    Assert.Equal(200, ladder.Punkte);
                    Assert.True(ladder.CanCollect);
                    sawWin = true;
                }
                else
                {
                    Assert.Equal(0, ladder.Punkte);
                    Assert.Equal(1, afterLoose);
                    Assert.False(ladder.Visible);
                    sawLoss = true;
                }
            }
            Assert.True(sawWin && sawLoss);
        }

        [Fact]
        public void LadderTopStepOnlyCollects()
        {
            var ladder = new Ladder(manager, null, "unused");
            ladder.Start(20000);                    // already above the gamble limit: nothing to gamble
            ladder.Push();
            Assert.True(ladder.CanCollect);

            WinOnce(ladder, 7000);
            Assert.Equal(14000, ladder.Punkte);     // 14000 reaches the gamble limit (PlayerLogic.GambleLimit)
            ladder.Push();
            Assert.True(ladder.CanCollect);
            Run(ladder, TimeSpan.FromSeconds(3));
            Assert.Equal(14000, ladder.Punkte);
        }

        [Fact]
        public void LadderButtonsGambleAndCollectTheValue()
        {
            GameThread.Run(() =>
            {
                var ladder = new Ladder(manager, null, "Core/Textures/ladder/en/ladder") { StartPosition = new Vector2(439, -480), Visible = false };
                int gambles = 0, collects = 0;
                ladder.OnClickGamble += (s, e) => gambles++;
                ladder.OnClickCollect += (s, e) => collects++;
                manager.AddWidget(ladder);
                manager.FocusWidget(ladder);
                ladder.BeginLoading();
                Assert.True(Ladder.IsLoading);
                game.Frames(5000, () => !Ladder.IsLoading);
                ladder.Start(100);
                game.Frames(400);

                Tap(439 + 120, 750);                    // Gamble (buttons 240x100 below the 8 steps of 60 at y 200)
                Assert.Equal((1, 0, 100), (gambles, collects, ladder.Punkte));
                Tap(439 + 1040 - 120, 750);             // Collect
                Assert.Equal((1, 1, 100), (gambles, collects, ladder.Punkte));
                game.Frames(400);
                Assert.False(ladder.Visible);
                manager.RemoveWidget(ladder);
            });
        }

        void Tap(int x, int y)
        {
            Stubs.Host.Touch(1, TouchLocationState.Pressed, new Vector2(x, y));
            Stubs.Host.Touch(1, TouchLocationState.Released, new Vector2(x, y));
            game.Frames(300);
        }

        [Fact]
        public void FeatureDialogRetriggerFadesEndHidesAtOnce()
        {
            var dlg = new FeatureDialogbox(manager, null);
            dlg.FreeSpins = 5;
            dlg.Show(FeatureDlgType.Retrigger);
            Assert.True(dlg.Visible);
            dlg.Hide(false);                                                 // retrigger: fades out
            Assert.True(dlg.Visible);
            Run(dlg, TimeSpan.FromMilliseconds(400));
            Assert.False(dlg.Visible);
            dlg.PunkteGewinn = 800;
            dlg.Show(FeatureDlgType.Win);
            Run(dlg, TimeSpan.FromSeconds(4));
            dlg.Hide(true);                                                  // end: gone at once
            Assert.False(dlg.Visible);
        }

        [Fact]
        public void DialogBoxOpensOnceAndClosesAfterItsTime()
        {
            var box = new DialogBox(manager, null, null);
            var outs = 0;
            box.AfterOutTransition += (s, e) => outs++;
            box.FeatureGewinn = 1234;
            for (int round = 0; round < 2; round++)
            {
                Assert.True(box.ShowMessageBox(DialogBoxType.FeatureEnd));   // opens: true once
                Assert.False(box.ShowMessageBox(DialogBoxType.FeatureEnd));  // open: false
                Run(box, DialogBox.ShowTime - TimeSpan.FromMilliseconds(100));
                Assert.False(box.EndMessageBox(false));
                Assert.True(box.Visible);
                Run(box, TimeSpan.FromMilliseconds(200));
                Assert.True(box.EndMessageBox(false));                       // shown long enough: closes
                Run(box, TimeSpan.FromMilliseconds(400));
                Assert.False(box.Visible);
                Assert.Equal(round + 1, outs);
                Assert.Equal(DialogBoxType.FeatureEnd, box.DialogType);
            }
        }

        [Fact]
        public void NotifierHidesAfterTheDuration()
        {
            var notifier = new Notifier(manager, null);
            notifier.Show("AUTOSPIN ACTIVATED", TimeSpan.FromMilliseconds(1000));
            Assert.True(notifier.Visible);
            Run(notifier, TimeSpan.FromMilliseconds(900));
            notifier.Show("AUTOSPIN DEACTIVATED", TimeSpan.FromMilliseconds(1000));   // a new message restarts the time
            Run(notifier, TimeSpan.FromMilliseconds(900));
            Assert.True(notifier.Visible);
            Run(notifier, TimeSpan.FromMilliseconds(400));
            Assert.False(notifier.Visible);
        }
    }
}
