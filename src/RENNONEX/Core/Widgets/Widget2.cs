/*
 * Base class of the second widget generation. Each public lifecycle method runs this widget's own
 * Do* hook, then passes the call on to the registered children. Position is computed on each read
 * as the parent's Position plus TopLeft, so moving a parent moves its whole subtree. Update steps
 * a running Widget2Transition and, when it finishes, clears it and calls FinishOut or
 * DoAfterInTransition before DoUpdate. The child loops run over ToArray copies, so hooks may add
 * or remove children during a pass.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core.Interfaces;

namespace RENNONEX.Core.Widgets
{
    /// <summary>
    /// Second widget generation: LoadContent/Update/Draw/HandleInput call the Do* methods and then
    /// the same on the registered children; TopLeft is relative to the parent's Position.
    /// </summary>
    public class Widget2 : WidgetBase, IWidget
    {
        private Vector2 topLeft;

        public Widget2(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            // Defaults to 1 so that unscaled widgets keep their size, for example where Button
            // multiplies Width and Height by Scale.
            Scale = 1f;
        }

        public Vector2 TopLeft
        {
            get { return topLeft; }
            set
            {
                topLeft = value;
                PositionChanged();
            }
        }

        public Vector2 Position
        {
            // Example: a parent at (100, 50) and a TopLeft of (10, 20) give (110, 70); deeper
            // parents add up the same way through their own Position.
            get { return Parent == null ? topLeft : Parent.Position + topLeft; }
        }

        public int Width { get; set; }
        public int Height { get; set; }
        public float Scale { get; set; }

        /// <summary>
        /// The running in/out transition, null otherwise.
        /// </summary>
        protected Widget2Transition Transition { get; private set; }

        public override bool InTransition
        {
            // While true, the parent keeps updating this widget even when it is invisible, so a
            // running transition can finish.
            get { return base.InTransition || Transition != null; }
        }

        public override void LoadContent(ContentManager content)
        {
            DoLoadContent(content);
            foreach (IWidget child in childWidgets.ToArray())
                child.LoadContent(content);
            // isLoaded is set only after all children have loaded, so Draw skips this subtree
            // until then; AfterLoadContent sees the whole subtree loaded.
            isLoaded = true;
            AfterLoadContent();
        }

        public override void UnLoadContent()
        {
            foreach (IWidget child in childWidgets.ToArray())
                child.UnLoadContent();
            // Children unload before the base class unloads this widget.
            base.UnLoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // A local copy is used and Transition is cleared before the callbacks run, so a new
            // transition that FinishOut or DoAfterInTransition starts is kept.
            Widget2Transition transition = Transition;
            if (transition != null && transition.Step(gameTime))
            {
                Transition = null;
                // The direction given to Begin decides the callback: an out transition finishes
                // with FinishOut, an in transition with DoAfterInTransition.
                if (transition.Out)
                    FinishOut();
                else
                    DoAfterInTransition();
            }
            DoUpdate(gameTime);
            foreach (IWidget child in childWidgets.ToArray())
            {
                // Hidden children are still updated while in a transition, so a fade-out can
                // finish after Visible is cleared.
                if (child.Visible || child.InTransition)
                    child.Update(gameTime);
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // An invisible or not-yet-loaded widget draws neither itself nor its children.
            if (!Visible || !isLoaded)
                return;
            DoDraw(spriteBatch, Color);
            foreach (IWidget child in childWidgets.ToArray())
            {
                if (child.Visible)
                    child.Draw(spriteBatch);
            }
        }

        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            // This widget handles input before the base class passes it on to the children.
            DoHandleInput(touchState, gestures);
            base.HandleInput(touchState, gestures);
        }

        protected void ExecuteInTransition(Widget2Transition transition)
        {
            Transition = transition;
            // Begin(false) marks an in transition and Begin(true) an out transition; Update reads
            // transition.Out to pick the callback.
            transition.Begin(false);
        }

        protected void ExecuteOutTransition(Widget2Transition transition)
        {
            Transition = transition;
            transition.Begin(true);
        }

        protected virtual void DoLoadContent(ContentManager content)
        {
        }

        protected virtual void AfterLoadContent()
        {
        }

        protected virtual void DoUpdate(GameTime gameTime)
        {
        }

        protected virtual void DoDraw(SpriteBatch spriteBatch, Color color)
        {
        }

        protected virtual void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
        }

        /// <summary>
        /// Called when TopLeft changes; tells the children, whose Position follows.
        /// </summary>
        protected virtual void PositionChanged()
        {
            // Only Widget2 children are notified; their Position already follows by computation,
            // so this only lets overrides react.
            foreach (IWidget child in childWidgets.ToArray())
            {
                Widget2 widget = child as Widget2;
                if (widget != null)
                    widget.PositionChanged();
            }
        }

        protected internal virtual void DoAfterOutTransition()
        {
        }

        internal override void DoAfterOut()
        {
            // Hands the base class's after-out step to the DoAfterOutTransition hook that
            // subclasses override.
            DoAfterOutTransition();
        }
    }
}
