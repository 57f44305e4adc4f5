/*
 * Holds the state every widget shares: the child list through which touch input is passed down,
 * visibility and a State that fades move between Hidden, TransitionOn, Active and TransitionOff,
 * the content loading flags, and exit handling. FadeInTransition and FadeOutTransition start a
 * fade through StartFade, and Update advances it by the frame time. UpdateFade ends a fade either
 * by making the widget Active or by calling FinishOut, which hides it, raises the out
 * notifications and does any unload or removal that ExitWidget asked for. The manager keeps focus;
 * SetFocus and KillFocus only ask it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core.Interfaces;

namespace RENNONEX.Core.Widgets
{
    /// <summary>
    /// What Widget and Widget2 share: children, visibility, the fade transition
    /// (transitionPosition 0..1), content loading flags, focus and exit.
    /// </summary>
    public abstract class WidgetBase
    {
        protected IWidgetManager manager;
        /// <summary>
        /// Starts at 1, so a widget shown without a fade is fully opaque; Color scales white by
        /// this value.
        /// </summary>
        protected float transitionPosition = 1f;
        protected bool isLoaded;

        internal readonly List<IWidget> childWidgets = new List<IWidget>();

        private bool visible = true;
        private bool initialized;
        private bool manualLoad;
        private bool exitUnload;
        private bool exitRemove;
        private int fadeDirection;
        private TimeSpan fadeTime;

        /// <summary>
        /// The widget registers with its parent during base construction, so it is in the parent's
        /// childWidgets before the derived constructor body runs. The cast requires the concrete
        /// widget to implement IWidget.
        /// </summary>
        protected WidgetBase(IWidgetManager manager, IWidget parent)
        {
            this.manager = manager;
            Parent = parent;
            if (parent != null)
                parent.RegisterChild((IWidget)this);
        }

        public event EventHandler AfterOutTransition;

        public IWidget Parent { get; set; }
        public string ContentName { get; set; } = "default";
        public bool ThreadedLoading { get; set; } = true;
        public bool ManualLoading { get; set; }
        public WidgetState State { get; private set; } = WidgetState.Active;
        public bool ExitFlag { get; private set; }
        public virtual bool InTransition { get { return Fading; } }
        public bool IsActive { get { return visible && State == WidgetState.Active; } }
        public bool NeedUpdate { get { return visible || InTransition; } }
        public bool HasFocus { get { return manager.FocusedWidget == this; } }
        public Color Color { get { return Color.White * transitionPosition; } }
        /// <summary>
        /// True for every widget that is not manual; a manual widget can load only inside
        /// ManualLoadContent, which sets manualLoad for the duration of the call.
        /// </summary>
        protected bool CanLoadContent { get { return !ManualLoading || manualLoad; } }
        private bool Fading { get { return State == WidgetState.TransitionOn || State == WidgetState.TransitionOff; } }

        /// <summary>
        /// Showing a widget outside a transition shows it fully (transitionPosition 1).
        /// </summary>
        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                if (Fading)
                    return;
                State = value ? WidgetState.Active : WidgetState.Hidden;
                if (value)
                    transitionPosition = 1f;
            }
        }

        public virtual void Initialize()
        {
            if (initialized)
                return;
            initialized = true;
            DoInitWidget();
        }

        public virtual void LoadContent(ContentManager content)
        {
            isLoaded = true;
        }

        public virtual void UnLoadContent()
        {
            isLoaded = false;
        }

        /// <summary>
        /// Loads a ManualLoading widget (CanLoadContent is true meanwhile).
        /// </summary>
        public void ManualLoadContent(ContentManager content)
        {
            manualLoad = true;
            LoadContent(content);
            manualLoad = false;
            isLoaded = true;
        }

        internal void LoadByManager(ContentManager content)
        {
            LoadContent(content);
            isLoaded = true;
        }

        public virtual void Update(GameTime gameTime)
        {
            UpdateFade(gameTime.ElapsedGameTime);
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
        }

        public virtual void PostRender(SpriteBatch batch)
        {
        }

        /// <summary>
        /// Hands the input on to the registered children visible when it came (one a sibling's click shows gets no share of the tap).
        /// </summary>
        public virtual void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            // FindAll takes a snapshot of the visible children before any child runs, so a child
            // that a sibling shows is skipped. The check inside skips a child that a sibling has
            // hidden in the meantime.
            foreach (IWidget child in childWidgets.FindAll(c => c.Visible))
            {
                if (child.Visible)
                    child.HandleInput(touchState, gestures);
            }
        }

        public void RegisterChild(IWidget widget)
        {
            childWidgets.Add(widget);
        }

        public void UnregisterChild(IWidget widget)
        {
            childWidgets.Remove(widget);
        }

        public virtual void AddedToManager()
        {
        }

        public virtual void RemovedFromManager()
        {
        }

        public void SetFocus()
        {
            // If this widget already has focus, the manager would return early, so DoSetFocus is
            // called directly. Otherwise FocusWidget calls SetFocus back, and that call reaches
            // DoSetFocus.
            if (manager.FocusedWidget != this)
                manager.FocusWidget((IWidget)this);
            else
                DoSetFocus();
        }

        public void KillFocus()
        {
            if (HasFocus)
                manager.FocusWidget(null);
        }

        /// <summary>
        /// Makes the widget visible and fades it in from its current transitionPosition (0 when hidden).
        /// </summary>
        public virtual void FadeInTransition(TimeSpan time)
        {
            // A visible widget, or one fading out, continues from its current position, so the
            // fade-in takes proportionally less time; for example, from 0.5 with a 400 ms fade it
            // reaches 1 after 200 ms.
            if (!visible)
                transitionPosition = 0f;
            visible = true;
            StartFade(WidgetState.TransitionOn, 1, time);
        }

        /// <summary>
        /// Fades to 0; then Visible is false, DoAfterOutTransition and AfterOutTransition run.
        /// A hidden widget stays as it is (an exiting one ends at once).
        /// </summary>
        public virtual void FadeOutTransition(TimeSpan time)
        {
            // Fading also covers a widget whose Visible was set to false in the middle of a fade.
            // A widget that is neither visible nor fading finishes at once only when it is
            // exiting, so the requested unload and removal still happen.
            if (visible || Fading)
                StartFade(WidgetState.TransitionOff, -1, time);
            else if (ExitFlag)
                FinishOut();
        }

        /// <summary>
        /// Fades out over time; at the end unloads the content (unload) and removes the widget from the manager (remove).
        /// </summary>
        public void ExitWidget(bool unload, bool remove, TimeSpan time)
        {
            ExitFlag = true;
            exitUnload = unload;
            exitRemove = remove;
            FadeOutTransition(time);
        }

        protected virtual void DoInitWidget()
        {
        }

        protected virtual void DoSetFocus()
        {
        }

        protected virtual void DoAfterInTransition()
        {
        }

        internal abstract void DoAfterOut();

        private void StartFade(WidgetState state, int direction, TimeSpan time)
        {
            State = state;
            fadeDirection = direction;
            fadeTime = time;
            // A zero or negative time finishes the fade at once: UpdateFade then uses a step of 1,
            // which clamps the position to its end value.
            if (time <= TimeSpan.Zero)
                UpdateFade(TimeSpan.Zero);
        }

        private void UpdateFade(TimeSpan elapsed)
        {
            if (!Fading)
                return;
            // The step is the part of the full 0..1 range covered this frame; for example, 16 ms
            // of a 400 ms fade-out moves the position from 0.5 to 0.46.
            float step = fadeTime > TimeSpan.Zero ? (float)(elapsed.TotalMilliseconds / fadeTime.TotalMilliseconds) : 1f;
            transitionPosition = MathHelper.Clamp(transitionPosition + fadeDirection * step, 0f, 1f);
            // Each end is checked after clamping, so the state change and the callback happen on
            // the frame the position reaches 1 or 0. After that, Fading is false and further calls
            // return early.
            if (fadeDirection > 0 && transitionPosition >= 1f)
            {
                State = WidgetState.Active;
                DoAfterInTransition();
            }
            else if (fadeDirection < 0 && transitionPosition <= 0f)
                FinishOut();
        }

        internal void FinishOut()
        {
            // The widget is hidden first, then the subclass hook and the event run, and the
            // requested unload and removal come last.
            State = WidgetState.Hidden;
            visible = false;
            DoAfterOut();
            if (AfterOutTransition != null)
                AfterOutTransition(this, EventArgs.Empty);
            if (exitUnload)
                UnLoadContent();
            if (exitRemove)
                manager.RemoveWidget((IWidget)this);
        }
    }
}
