/*
 * Runs a real Game that holds a widget manager and three screens, steps it frame by frame through
 * GameThread, and records events into a shared log to check their order. The non-threaded loading
 * screen loads first and is drawn while the threaded screens wait behind a gate. Once the gate is
 * released, the loading thread, sound and completion events follow, and completion is raised on
 * the game thread. The test then exits the loading screen and checks that a tap reaches only the
 * focused screen's button.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.UI2;
using RENNONEX.Core.Widgets;
using Xunit;

namespace EgyptianDreams.Tests
{
    // Needs DISPLAY (tools/test.sh).
    [Collection("Game")]
    public class WidgetManagerTests
    {
        /// <summary>
        /// Static and locked because entries come from both the loading thread and the game thread.
        /// </summary>
        static readonly List<string> log = new List<string>();

        static void Log(string s) { lock (log) log.Add(s); }

        class Screen : Widget
        {
            readonly string name;
            /// <summary>
            /// Blocks LoadContent on the loading thread until the test sets it, so the frames in
            /// between can be checked.
            /// </summary>
            public ManualResetEventSlim Gate;
            /// <summary>
            /// Counts the frames in which the screen was drawn.
            /// </summary>
            public int Draws;
            public Screen(IWidgetManager m, string name, bool threaded) : base(m, null) { this.name = name; ThreadedLoading = threaded; }
            public override void LoadContent(ContentManager content) { Gate?.Wait(); Log("load " + name); base.LoadContent(content); }
            public override void Draw(SpriteBatch spriteBatch) { Draws++; }
        }

        class TestGame : Game
        {
            public readonly IWidgetManager Manager;
            public Screen Loading, Main, Other;
            public Button Target, Hidden;
            /// <summary>
            /// The initializer runs inside GameThread.Run, so it captures the game thread's id for
            /// the completion check.
            /// </summary>
            public int GameThreadId = Environment.CurrentManagedThreadId;
            readonly string root;

            public TestGame(string root)
            {
                this.root = root;
                // The back buffer matches the 1920 × 1080 passed to SpriteBatchExtension.Init.
                new GraphicsDeviceManager(this) { PreferredBackBufferWidth = 1920, PreferredBackBufferHeight = 1080 };
                IsFixedTimeStep = false;
                // The manager loads content from root, where the test writes btn.xnb.
                Manager = WidgetManager.CreateInstance(this, root);
                Manager.OnLoadingThread += (s, e) => Log("thread");
                Manager.SoundManager.OnLoading += (s, e) => Log("sound " + e.LoadDirect);
                Manager.OnLoadingComplete += (s, e) => Log("complete on game thread " + (Environment.CurrentManagedThreadId == GameThreadId));
            }

            protected override void Initialize()
            {
                SpriteBatchExtension.Init(GraphicsDevice, 1920, 1080);
                TouchPanel.EnabledGestures = GestureType.Tap;
                Components.Add(Manager);
                // Target sits at 100,100 + 50,50 = 150,150 on Main; Hidden sits at the same
                // 150,150 on Other, so the tap test shows which screen receives it.
                Main = new Screen(Manager, "main", true) { Gate = new ManualResetEventSlim() };
                var panel = new Widget2(Manager, Main) { TopLeft = new Vector2(100, 100) };
                Target = new Button(Manager, panel, "btn", false) { TopLeft = new Vector2(50, 50) };
                Other = new Screen(Manager, "other", true);
                Hidden = new Button(Manager, Other, "btn", false) { TopLeft = new Vector2(150, 150) };
                Loading = new Screen(Manager, "loading", false);
                // The log shows Loading loaded first although it is added last, so non-threaded
                // widgets load before the loading thread starts.
                Manager.AddWidget(Main);
                Manager.AddWidget(panel);
                Manager.AddWidget(Other);
                Manager.AddWidget(Hidden);
                Manager.AddWidget(Loading);
                base.Initialize();
            }
        }

        // Texture2D XNB: white, width x height.
        static void WriteTexture(string file, int width, int height)
        {
            using (var w = new BinaryWriter(File.Create(file)))
            {
                w.Write("XNBd"u8.ToArray()); w.Write((byte)5); w.Write((byte)0); w.Write(0);
                w.Write7BitEncodedInt(1); w.Write("Microsoft.Xna.Framework.Content.Texture2DReader"); w.Write(0);
                w.Write7BitEncodedInt(0); w.Write7BitEncodedInt(1);
                w.Write(0); w.Write(width); w.Write(height); w.Write(1); w.Write(width * height * 4);
                for (int i = 0; i < width * height * 4; i++) w.Write((byte)255);
                // Offset 6 follows the 4-byte magic and two single bytes; the total length is
                // known only after the pixels are written. Every pixel is four 255 bytes, opaque
                // white.
                w.Seek(6, SeekOrigin.Begin); w.Write((int)w.BaseStream.Length);
            }
        }

        [Fact]
        public void LoadsNonThreadedFirstThenThreadSoundAndCompleteOnTheGameThread_TapReachesFocusedChildOnly()
        {
            // A unique folder per run, deleted in finally.
            string root = Path.Combine(Path.GetTempPath(), "wmtest" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            WriteTexture(Path.Combine(root, "btn.xnb"), 40, 40);
            // Assigned inside the game thread so that finally can dispose it there.
            var game = (TestGame)null;
            try
            {
                GameThread.Run(() =>
                {
                    game = new TestGame(root);
                    GameThread.Frame(game);
                    // the loading screen is loaded before the thread and shown; the thread waits in "main"
                    Assert.Equal(new[] { "load loading" }, log.ToArray());
                    GameThread.Frame(game);
                    // Two frames drew the loading screen twice and Main not at all, because Main
                    // is still blocked in LoadContent.
                    Assert.Equal((2, 0), (game.Loading.Draws, game.Main.Draws));
                });
                // Releases Main's loading from the test thread, outside the game thread.
                game.Main.Gate.Set();
                GameThread.Run(() =>
                {
                    // Polls for up to 500 frames 10 ms apart until completion is logged.
                    for (int i = 0; i < 500 && !log.Contains("complete on game thread True"); i++) { Thread.Sleep(10); GameThread.Frame(game); }
                    Assert.Equal(new[] { "load loading", "load main", "load other", "thread", "sound False", "complete on game thread True" }, log.ToArray());
                    Assert.True(game.Main.Draws > 0);

                    // Game.cs: the loading screen leaves at once and is gone from the manager
                    int afterOut = 0, draws = game.Loading.Draws;
                    game.Loading.AfterOutTransition += (s, e) => afterOut++;
                    // Exits with zero transition time, so one frame is enough.
                    game.Loading.ExitWidget(false, true, TimeSpan.Zero);
                    GameThread.Frame(game);
                    // An unchanged draw count shows the screen is no longer drawn after it leaves.
                    Assert.Equal((false, 1, draws), (game.Loading.Visible, afterOut, game.Loading.Draws));

                    // a tap at the focused screen's button (panel 100,100 + 50,50; one 40x20 frame of two) clicks it, not the other screen's
                    int clicks = 0, hidden = 0;
                    game.Target.OnClick += (s, e) => clicks++;
                    game.Hidden.OnClick += (s, e) => hidden++;
                    game.Manager.FocusWidget(game.Main);
                    Stubs.Host.Touch(1, TouchLocationState.Pressed, new Vector2(160, 160));
                    Stubs.Host.Touch(1, TouchLocationState.Released, new Vector2(160, 160));
                    // Two frames let the press and release become a tap and the click run.
                    GameThread.Frame(game);
                    GameThread.Frame(game);
                    Assert.Equal((1, 0, true), (clicks, hidden, game.Main.HasFocus));
                });
            }
            finally
            {
                // The game is disposed on the thread that created it.
                GameThread.Run(() => GameThread.Dispose(game));
                Directory.Delete(root, true);
            }
        }
    }
}
