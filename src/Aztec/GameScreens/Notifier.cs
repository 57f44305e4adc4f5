/*
 * Shows a text on a panel for a set time, with fades. Show starts both the timer and the fade-in.
 * Update counts the timer down and starts the fade-out once when it expires. Draw centres the
 * panel and the text on one fixed point.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Timer;
using RENNONEX.Core.Widgets;

namespace Aztec.GameScreens
{
    /// <summary>
    /// A message over the reels (e.g. "AUTOSPIN ACTIVATED"): Show fades it in, it stays for the
    /// given duration (counted from Show) and then fades out (Visible false at the end).
    /// </summary>
    public class Notifier : Widget
    {
        private static readonly TimeSpan FadeTime = TimeSpan.FromMilliseconds(200);

        private SpriteFont font;
        private Texture2D panel;
        private string text = "";
        private SimpleTimer timer = new SimpleTimer();

        public Notifier(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
        }

        public void Show(string text, TimeSpan duration)
        {
            this.text = text;
            // The duration includes the fade-in, since both start here.
            timer.Start(duration);
            FadeInTransition(FadeTime);
        }

        public override void LoadContent(ContentManager content)
        {
            font = content.Load<SpriteFont>("Gamebar/fontMessage");
            panel = content.Load<Texture2D>("Core/Textures/notifier");
        }

        public override void UnLoadContent()
        {
            font = null;
            panel = null;
            base.UnLoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // The timer is updated only while it runs, so the fade-out starts once per Show; a new
            // Show restarts the timer.
            if (timer.Enabled)
            {
                timer.Update(gameTime);
                if (!timer.Enabled)
                    FadeOutTransition(FadeTime);
            }
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Nothing is drawn until LoadContent has run.
            if (font == null)
                return;

            Vector2 center = new Vector2(960, 420);
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                spriteBatch.Draw(panel, center - new Vector2(panel.Width, panel.Height) / 2, FadeColor);
                // The text is centred by its measured size over the panel.
                spriteBatch.DrawString(font, text, center - font.MeasureString(text) / 2, FadeColor);
            }
            finally
            {
                spriteBatch.End();
            }
        }
    }
}
