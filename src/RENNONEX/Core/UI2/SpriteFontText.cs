/*
 * Shows one line of text with an optional black shadow and can count a number up. AnimateValue
 * takes the current Text as the start number and starts a TimeBasedAnimation. While that animation
 * runs, DoUpdate rewrites Text from the start plus the added value weighted by the animation's
 * Position. AbortAnimation jumps straight to the final number. DoDraw wraps the static DrawText,
 * which SimpleText also uses, in its own scaled SpriteBatch pass.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;

namespace RENNONEX.Core.UI2
{
    /// <summary>
    /// One line of SpriteFont text at Position (aligned there), with an optional drop shadow;
    /// AnimateValue counts the shown number up by a value.
    /// </summary>
    public class SpriteFontText : Widget2
    {
        public TextAlignment Alignment;
        public Color TextColor = Color.White;
        public bool DropShadow;
        public Vector2 ShadowOffset = Vector2.One;
        public float Spacing;

        private readonly string fontName;
        private SpriteFont font;
        private readonly TimeBasedAnimation animation = new TimeBasedAnimation();
        private int animationStart;
        private int animationValue;

        public SpriteFontText(IWidgetManager manager, IWidget parent, string fontName)
            : base(manager, parent)
        {
            this.fontName = fontName;
            Text = "";
        }

        public string Text { get; set; }

        /// <summary>
        /// Counts the text from its current number up by value over time.
        /// </summary>
        public void AnimateValue(int value, TimeSpan time)
        {
            // If Text is not a number, TryParse leaves the start at 0; Text "120" with a value of
            // 30 counts to 150.
            int.TryParse(Text, out animationStart);
            animationValue = value;
            animation.Start(time, 1);
        }

        /// <summary>
        /// Ends a running count-up at its final number.
        /// </summary>
        public void AbortAnimation()
        {
            if (!animation.Enabled)
                return;
            animation.Stop();
            // This runs only while the animation is enabled, so an ended or never-started count
            // does not overwrite Text.
            Text = (animationStart + animationValue).ToString();
        }

        protected override void DoLoadContent(ContentManager content)
        {
            font = content.Load<SpriteFont>(fontName);
        }

        public override void UnLoadContent()
        {
            font = null;
            base.UnLoadContent();
        }

        protected override void DoUpdate(GameTime gameTime)
        {
            if (animation.Enabled)
            {
                animation.Update(gameTime);
                // Once this Update has ended the animation the factor is 1, so the last text is
                // the exact final number; with a start of 120, a value of 30 and a Position of 0.5
                // it shows 135.
                Text = (animationStart + (int)Math.Round(animationValue * (animation.Enabled ? animation.Position : 1f))).ToString();
            }
            base.DoUpdate(gameTime);
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            // An empty Text skips the SpriteBatch pass entirely.
            if (font == null || string.IsNullOrEmpty(Text))
                return;
            float alpha = color.A / 255f;
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                if (DropShadow)
                    DrawText(spriteBatch, font, Text, Position + ShadowOffset, Alignment, Scale, Spacing, Color.Black * alpha);
                DrawText(spriteBatch, font, Text, Position, Alignment, Scale, Spacing, TextColor * alpha);
            }
            finally
            {
                spriteBatch.End();
            }
        }

        internal static void DrawText(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, TextAlignment alignment, float scale, float spacing, Color color)
        {
            // Spacing is set on the SpriteFont object before measuring, so the width includes it;
            // the setting stays on that object for anything else that uses it.
            font.Spacing = spacing;
            // Example: a string 300 wide at scale 1 with centre alignment starts 150 to the left
            // of the position.
            float width = font.MeasureString(text).X * scale;
            if (alignment == TextAlignment.taCenter)
                position.X -= width / 2;
            else if (alignment == TextAlignment.taRight)
                position.X -= width;
            spriteBatch.DrawString(font, text, position, color, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
        }
    }
}
