/*
 * Owns the widget list and the shared services (sound, timer, blink state, named content managers)
 * and drives each widget's loading, input, update and draw. Initialize loads the non-threaded
 * widgets on the game thread and starts a background thread for the others. The thread reports
 * through the volatile loadingState, and the next Update finishes the handover on the game thread.
 * Each Update then passes touch input to the focused tree and updates the ready widgets; Draw
 * draws them in list order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Logic;
using RENNONEX.Core.Sound;
using RENNONEX.Core.Timer;

namespace RENNONEX.Core.Widgets
{
    /// <summary>
    /// The game component holding the widgets in the order added. Loading: on Initialize the widgets
    /// with ThreadedLoading=false are loaded at once, then a thread loads every other non-manual
    /// widget, raises OnLoadingThread and the sound manager's OnLoading; OnLoadingComplete follows
    /// in the next Update on the game thread. Until then only the non-threaded widgets are updated and drawn.
    /// </summary>
    public class WidgetManager : DrawableGameComponent, IWidgetManager
    {
        /// <summary>
        /// loadingState moves from None, before Initialize, to Running while the thread loads, to
        /// Done when the thread has finished or failed, and to Complete once Update has taken over;
        /// only the thread sets Done and only Update sets Complete.
        /// </summary>
        private const int LoadingNone = 0, LoadingRunning = 1, LoadingDone = 2, LoadingComplete = 3;

        private readonly List<IWidget> widgets = new List<IWidget>();
        private readonly Dictionary<string, ContentManager> contents = new Dictionary<string, ContentManager>();
        private readonly List<GestureSample> gestures = new List<GestureSample>();
        private readonly List<IWidget> loadLater = new List<IWidget>();
        private readonly SoundManager soundManager = new SoundManager();
        private readonly TimerController timer = new TimerController();
        private readonly BlinkState blinkState = new BlinkState();
        private SpriteBatch spriteBatch;
        private volatile int loadingState;
        /// <summary>
        /// The loading thread writes this before it sets Done, and the next Update rethrows it on
        /// the game thread.
        /// </summary>
        private Exception loadingError;

        public static IWidgetManager CreateInstance(Game game, string contentRoot)
        {
            return new WidgetManager(game, contentRoot);
        }

        protected WidgetManager(Game game, string contentRoot)
            : base(game)
        {
            CreateContent("default", contentRoot);
        }

        public event EventHandler OnLoadingThread;
        public event EventHandler OnLoadingComplete;
        public event EventHandler OnExitGame;
        public event EventHandler AfterUpdate;

        public ISoundManager SoundManager { get { return soundManager; } }
        public ITimerController Timer { get { return timer; } }
        public IBlinkState BlinkState { get { return blinkState; } }
        public Rectangle ScreenRect { get { return new Rectangle(0, 0, 1920, 1080); } }
        public IWidget FocusedWidget { get; private set; }
        public bool IsTrial { get { return PlayerAccount.Instance.Trial; } }
        public bool TrailLimitFlag { get; set; }
        public bool IsLowMemoryDevice { get { return false; } }
        public bool InGameLoading { get; set; }
        public bool IgnoreLowMemory { get; set; }

        /// <summary>
        /// Appends the widget, then calls its AddedToManager (so what it adds there comes after it).
        /// One added after Initialize is initialized and loaded, a threaded one when the loading thread is done.
        /// </summary>
        public void AddWidget(IWidget widget)
        {
            widgets.Add(widget);
            widget.AddedToManager();
            // Before Initialize, a widget is only appended, because Initialize handles the whole
            // list. While the thread runs, a threaded widget waits in loadLater and a non-threaded
            // one loads at once; after the handover, every widget loads at once.
            if (loadingState != LoadingNone)
                widget.Initialize();
            if (loadingState == LoadingComplete || loadingState != LoadingNone && !widget.ThreadedLoading)
                Load(widget);
            else if (loadingState != LoadingNone)
                loadLater.Add(widget);
        }

        public void RemoveWidget(IWidget widget)
        {
            // Removing a widget that is not in the list does nothing; otherwise focus is dropped
            // before RemovedFromManager runs.
            if (!widgets.Remove(widget))
                return;
            if (FocusedWidget == widget)
                FocusedWidget = null;
            widget.RemovedFromManager();
        }

        /// <summary>
        /// Only the focused widget's tree gets the touch input: its root widget hands it down to its children.
        /// </summary>
        public void FocusWidget(IWidget widget)
        {
            if (FocusedWidget == widget)
                return;
            // FocusedWidget is set before SetFocus is called, so the widget's SetFocus sees itself
            // focused and runs DoSetFocus instead of calling back here.
            FocusedWidget = widget;
            if (widget != null)
                widget.SetFocus();
        }

        public ContentManager ContentByName(string name)
        {
            // Locked because the loading thread looks up content managers while the game thread
            // may be creating them.
            lock (contents)
            {
                ContentManager content;
                contents.TryGetValue(name, out content);
                return content;
            }
        }

        /// <summary>
        /// Creates the named ContentManager; an existing one of that name is kept.
        /// </summary>
        public void CreateContent(string name, string root)
        {
            lock (contents)
            {
                if (!contents.ContainsKey(name))
                    contents[name] = new ContentManager(Game.Services, root);
            }
        }

        public void ExitGame()
        {
            if (OnExitGame != null)
                OnExitGame(this, EventArgs.Empty);
            Game.Exit();
        }

        public override void Initialize()
        {
            base.Initialize();
            foreach (IWidget widget in widgets.ToArray())
                widget.Initialize();
            foreach (IWidget widget in widgets.ToArray())
            {
                if (!widget.ThreadedLoading)
                    Load(widget);
            }
            // The state is set before the thread starts, so a widget added from now on is
            // initialized and either loaded at once or queued in loadLater.
            loadingState = LoadingRunning;
            IWidget[] threaded = widgets.FindAll(w => w.ThreadedLoading).ToArray();
            new Thread(() => LoadingThread(threaded)) { IsBackground = true }.Start();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
        }

        private void Load(IWidget widget)
        {
            WidgetBase w = widget as WidgetBase;
            // ManualLoading widgets are left to ManualLoadContent, and a widget not derived from
            // WidgetBase is never loaded here.
            if (w != null && !w.ManualLoading)
                w.LoadByManager(ContentByName(w.ContentName));
        }

        private void LoadingThread(IWidget[] threaded)
        {
            try
            {
                foreach (IWidget widget in threaded)
                    Load(widget);
                if (OnLoadingThread != null)
                    OnLoadingThread(this, EventArgs.Empty);
                soundManager.RaiseLoading(false);
            }
            catch (Exception e)
            {
                loadingError = e;
            }
            // Set whether or not loading failed, so Update always sees the thread finish.
            loadingState = LoadingDone;
        }

        private bool Ready(IWidget widget)
        {
            // Threaded widgets stay out of Update and Draw until the handover is complete, while
            // non-threaded ones take part from the start.
            return loadingState == LoadingComplete || !widget.ThreadedLoading;
        }

        public override void Update(GameTime gameTime)
        {
            // ExceptionDispatchInfo rethrows the loading thread's exception on the game thread and
            // keeps its original stack trace.
            if (loadingError != null)
                ExceptionDispatchInfo.Capture(loadingError).Throw();
            if (loadingState == LoadingDone)
            {
                // Widgets queued while the thread ran are loaded here, before OnLoadingComplete is
                // raised, so its handlers find every non-manual widget loaded.
                foreach (IWidget widget in loadLater)
                    Load(widget);
                loadLater.Clear();
                loadingState = LoadingComplete;
                if (OnLoadingComplete != null)
                    OnLoadingComplete(this, EventArgs.Empty);
            }

            timer.Update(gameTime);
            blinkState.Update(gameTime);
            soundManager.UpdateSoundObjects(gameTime);

            TouchCollection touchState = TouchPanel.GetState();
            gestures.Clear();
            // All pending gestures are read every frame, so gestures the focused tree does not use
            // are dropped rather than carried over.
            while (TouchPanel.IsGestureAvailable)
                gestures.Add(TouchPanel.ReadGesture());
            IWidget root = FocusedWidget;
            // Walking up to the root lets the whole tree handle input, not only the focused
            // widget; while nothing has focus, no widget gets input.
            while (root != null && root.Parent != null)
                root = root.Parent;
            if (root != null)
                root.HandleInput(touchState, gestures);

            // The list is updated in order over a snapshot, so widgets may add or remove widgets
            // during their Update. An invisible widget keeps updating while its fade runs.
            foreach (IWidget widget in widgets.ToArray())
            {
                if (Ready(widget) && (widget.Visible || widget.InTransition))
                    widget.Update(gameTime);
            }

            if (AfterUpdate != null)
                AfterUpdate(this, EventArgs.Empty);
        }

        public override void Draw(GameTime gameTime)
        {
            foreach (IWidget widget in widgets.ToArray())
            {
                // InTransition is not checked here: a widget fading out keeps Visible true until
                // FinishOut hides it, so it is still drawn.
                if (widget.Visible && Ready(widget))
                    widget.Draw(spriteBatch);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (ContentManager content in contents.Values)
                    content.Dispose();
                if (spriteBatch != null)
                    spriteBatch.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
