using Microsoft.Xna.Framework;
using RENNONEX.Core.Interfaces;

namespace RENNONEX.Core.Widgets
{
    /// <summary>
    /// First widget generation: the manager (or the parent, explicitly) drives it;
    /// Update runs the fade transition, HandleInput reaches the registered children.
    /// </summary>
    public class Widget : WidgetBase, IWidget
    {
        private Vector2 position;

        public Widget(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
        }

        public virtual Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        protected Color FadeColor
        {
            // The colour is white times transitionPosition, so it only fades and never tints.
            get { return Color; }
        }

        protected virtual void DoAfterOutTransition()
        {
        }

        internal override void DoAfterOut()
        {
            // FinishOut reaches the subclass hook through here.
            DoAfterOutTransition();
        }
    }
}
