/*
 * Image button drawn from the upper or lower half of a single texture. DoLoadContent sizes the
 * widget to half the texture height. Each frame, DoHandleInput rebuilds the scaled hit rectangle
 * at Position and sets isPressed while any unreleased touch lies inside. For each tap inside, it
 * toggles Down when allowDown is set and raises OnClick. DoDraw shows the lower frame while the
 * button is pressed or Down, in its own SpriteBatch pass.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;

namespace RENNONEX.Core.UI2
{
    /// <summary>
    /// Image button; its texture holds the normal frame over the pressed one. A tap inside it raises
    /// OnClick; with allowDown each click toggles Down (shown pressed).
    /// </summary>
    public class Button : Widget2
    {
        public bool Down;

        private readonly string textureName;
        private readonly bool allowDown;
        private Texture2D texture;
        private bool isPressed;

        public Button(IWidgetManager manager, IWidget parent, string textureName, bool allowDown)
            : base(manager, parent)
        {
            this.textureName = textureName;
            this.allowDown = allowDown;
        }

        public event EventHandler OnClick;

        protected override void DoLoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>(textureName);
            Width = texture.Width;
            // Example: a 200x160 texture gives a 200x80 button, with frames at y 0 and y 80.
            Height = texture.Height / 2;
        }

        public override void UnLoadContent()
        {
            texture = null;
            base.UnLoadContent();
        }

        protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            // The bounds are in virtual coordinates and grow with Scale (a width of 200 at scale
            // 1.5 is 300), so touch positions are converted with Transform before the test.
            Rectangle bounds = new Rectangle((int)Position.X, (int)Position.Y, (int)(Width * Scale), (int)(Height * Scale));
            isPressed = false;
            foreach (TouchLocation touch in touchState)
                isPressed |= touch.State != TouchLocationState.Released && bounds.Contains(touch.Position.Transform());
            foreach (GestureSample gesture in gestures)
            {
                // Each tap inside counts separately, so two taps in one frame toggle Down twice
                // and raise OnClick twice.
                if (gesture.GestureType != GestureType.Tap || !bounds.Contains(gesture.Position.Transform()))
                    continue;
                if (allowDown)
                    Down = !Down;
                if (OnClick != null)
                    OnClick(this, EventArgs.Empty);
            }
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            if (texture == null)
                return;
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                // The source rectangle uses unscaled texture coordinates; Scale is applied by
                // Draw.
                Rectangle frame = new Rectangle(0, isPressed || Down ? Height : 0, Width, Height);
                spriteBatch.Draw(texture, Position, frame, color, 0f, Vector2.Zero, Scale, SpriteEffects.None, 0f);
            }
            finally
            {
                // The finally block ends the batch even if Draw throws, so the next Begin does not
                // find a batch still open.
                spriteBatch.End();
            }
        }
    }
}
