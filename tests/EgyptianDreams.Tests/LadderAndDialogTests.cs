using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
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
