using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Runtime.CompilerServices;
using System.Linq;
using Aztec;
using Aztec.Logic;
using Aztec.Reels;
using EgyptianDreams.Tests;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core.AdNetworks.AdMob;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Logic;
using RENNONEX.Core.Net;
using RENNONEX.Core.Store;
using RENNONEX.Core.Widgets;
using RENNONEX.Objects;
using RENNONEX.UI;
using Stubs;
using Xunit;

namespace EgyptianDreams.JobTests
{
    // One job at a time: the game, the account, the store and the console are process-wide.
    [CollectionDefinition("Jobs", DisableParallelization = true)]
    public class JobCollection { }

    // The game as the Android host starts it (GameActivity.OnCreate: the store, the ads, SlotmachineGame), run frame
    // by frame on MonoGame's thread; taps and the back key come in as the device host sends them (Stubs.Host).
    public sealed class JobGame : IDisposable
    {
        public static readonly StringWriter Console = new StringWriter();   // what the stand-ins print: ads, opened pages
        /// <summary>
        /// A fresh file for each test process, so a second run or a game started by hand never
        /// shares the server's data.
        /// </summary>
        public static readonly string ServerData = Path.Combine(Path.GetTempPath(), "casino-" + Guid.NewGuid().ToString("N") + ".json");
        /// <summary>
        /// One server for the process. The first online game starts it, and an offline game stops
        /// it.
        /// </summary>
        static CasinoServer.Server server;

        public readonly GameActivity Activity = new GameActivity();
        public SlotmachineGame Game;

        [ModuleInitializer]
        internal static void Init()
        {
            // Runs before any test in the module. Saved state lands in a new temp directory, not
            // the user's data folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
            // Synchronized, because the game thread and the test thread both write.
            System.Console.SetOut(TextWriter.Synchronized(Console));
        }

        // Starts the game over the saved account, with the casino server (at the game's setting) running or not.
        public JobGame(bool online = true, bool untilLoaded = true)
        {
            if (online && server == null)
            {
                // the server on a free port of this machine (tests may run beside a game started by hand)
                var port = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                // Port 0 lets the system pick a free port. The listener only reads the number and
                // is stopped before the server binds it.
                port.Start();
                string url = "http://localhost:" + ((System.Net.IPEndPoint)port.LocalEndpoint).Port + "/";
                port.Stop();
                (server = new CasinoServer.Server(url, ServerData)).Start();
                PlayerAccount.Instance.Client = new CasinoClient(url);
            }
            if (!online && server != null)
            {
                server.Stop();
                server = null;
            }
            // Everything that touches MonoGame or the activity runs on the game thread.
            GameThread.Run(() =>
            {
                Host.Install();
                typeof(GameActivity).GetField("_serviceConnection", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Activity, StoreManager.Initialize(Activity));
                AdMobInterstitial.Initialize(Activity, "job-tests");
                foreach (string f in new[] { "active", "counter" })                  // a new process: no ad pending from the last game
                    typeof(AdMobInterstitial).GetField(f, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, f == "active" ? false : 0);
                // Set before SlotmachineGame is constructed, which expects an activity.
                Microsoft.Xna.Framework.Game.Activity = Activity;
                Game = new SlotmachineGame();
            });
            // untilLoaded: false lets a test watch the loading screen itself.
            if (untilLoaded)
                Until(() => Screen != null && Get(Game, "loadingScreen") == null && Screen.Visible, 20);
        }

        // A saved account (the next game loads it).
        public static void Save(int credits, int bet)
        {
            PlayerAccount.Instance.Punktekonto = credits;
            PlayerAccount.Instance.Einsatz = bet;
            // Only games started after this read the saved values.
            PlayerAccount.Instance.SaveToIsolatedStorage();
        }

        /// <summary>
        /// These reflect on every read, so they follow whatever screen the game holds now.
        /// </summary>
        public IWidget Screen { get { return (IWidget)Get(Game, "gamescreen"); } }
        public Slotmachine Slotmachine { get { return (Slotmachine)Get(Screen, "slotMachine"); } }
        public Player Player { get { return (Player)Get(Screen, "player"); } }
        public IWidgetManager Manager { get { return (IWidgetManager)Get(Game, "widgetManager"); } }

        // Reel strips of one symbol each (the reels then stop on them), for the base game.
        public void Strips(params SlotSymbol[] reels)
        {
            // Only the first reels.Length strips are replaced; the rest stay as they were. The
            // next spin uses the new ones.
            var strips = (SlotSymbol[][])Get(Slotmachine.PARSheet, "strips");
            for (int i = 0; i < reels.Length; i++)
                strips[i] = Enumerable.Repeat(reels[i], 40).ToArray();
        }

        // The first reels' strips alternate between two symbols, so any two rows in a row show both.
        public void Alternating(int reels, SlotSymbol even, SlotSymbol odd)
        {
            var strips = (SlotSymbol[][])Get(Slotmachine.PARSheet, "strips");
            for (int i = 0; i < reels; i++)
                strips[i] = Enumerable.Range(0, 40).Select(n => n % 2 == 0 ? even : odd).ToArray();
        }

        // The base game's reel strips without their scatters: a random spin that cannot start the free games.
        public void NoScatters()
        {
            var strips = (SlotSymbol[][])Get(Slotmachine.PARSheet, "strips");
            for (int i = 0; i < strips.Length; i++)
                strips[i] = strips[i].Where(s => s != SlotSymbol.Scatter1 && s != SlotSymbol.Scatter2).ToArray();
        }

        // A player the casino server has not seen yet.
        public static void NewUser()
        {
            typeof(PlayerAccount).GetProperty("UserID").SetValue(PlayerAccount.Instance, Guid.NewGuid().ToString("N"));
        }

        // The casino server's record of the player (null: unknown there).
        public static Dictionary<string, string> ServerUser()
        {
            // Reads the server's file directly. This throws if the server has not written it yet.
            var users = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(ServerData));
            return users.GetValueOrDefault(PlayerAccount.Instance.UserID);
        }

        public SlotGameBar2 Bar { get { return (SlotGameBar2)Get(Screen, "playerUI"); } }
        /// <summary>
        /// The name of the state value, compared as text: "Normal", "Choose"...
        /// </summary>
        public string State { get { return Get(Screen, "gameState").ToString(); } }

        public static object Get(object o, string field)
        {
            // GetField with these flags does not return private fields declared on a base class,
            // so each base type is searched in turn.
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (f != null) return f.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, field);
        }

        public void Frame()
        {
            GameThread.Run(() => GameThread.Frame(Game));
        }

        // Runs frames until the condition holds (fails after the given seconds).
        public void Until(Func<bool> condition, double seconds)
        {
            // The condition is checked before every frame, and the limit is wall-clock time, not
            // game time.
            for (var clock = Stopwatch.StartNew(); !condition(); Frame())
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
        }

        public void Wait(double seconds)
        {
            var clock = Stopwatch.StartNew();
            // 5 seconds of slack, so Until cannot time out before the wait is over.
            Until(() => clock.Elapsed.TotalSeconds >= seconds, seconds + 5);
        }

        // A tap at a point of the 1920x1080 screen, on the window the game got (800x480 without Game.Run).
        public void Tap(Vector2 position)
        {
            Rectangle window = Game.Window.ClientBounds;
            TouchPanel.DisplayWidth = window.Width;
            TouchPanel.DisplayHeight = window.Height;
            // For example, on an 800x480 window (960, 540) becomes (400, 240).
            position *= new Vector2(window.Width / 1920f, window.Height / 1080f);
            // Press and release come in separate frames. One further frame runs after the release
            // before the caller checks anything.
            Host.Touch(0, TouchLocationState.Pressed, position);
            Frame();
            Host.Touch(0, TouchLocationState.Released, position);
            Frame();
            Frame();
        }

        // A tap on a game bar button where it is drawn.
        public void Tap(SlotGameBarButton2 button)
        {
            // The button's enum value is its index in the bar's buttons.
            TapOn(((UISlotGameBarButton2[])Get(Bar, "buttons"))[(int)button]);
        }

        // A tap on the middle of a widget where it is drawn: its Bounds, else its Position and size.
        public void TapOn(object widget)
        {
            PropertyInfo bounds = widget.GetType().GetProperty("Bounds");
            Widget2 w = widget as Widget2;
            // A widget that has neither Bounds nor is a Widget2 throws here.
            Rectangle r = bounds != null ? (Rectangle)bounds.GetValue(widget) : new Rectangle((int)w.Position.X, (int)w.Position.Y, w.Width, w.Height);
            Tap(r.Center.ToVector2());
        }

        // The back key, pressed for one Update as on Android (a frame may run several Updates to catch up).
        public void Back()
        {
            EventHandler release = null;
            // It unsubscribes itself, so the key is released after exactly one Update.
            release = (s, e) => { Manager.AfterUpdate -= release; Host.Back(false); };
            GameThread.Run(() => { Host.Back(true); Manager.AfterUpdate += release; });
            Frame();
        }

        public void Dispose()
        {
            GameThread.Run(() =>
            {
                // The store is shut down before the game is disposed, both on the game thread.
                StoreManager.UnInitialize();
                GameThread.Dispose(Game);
            });
        }
    }
}
