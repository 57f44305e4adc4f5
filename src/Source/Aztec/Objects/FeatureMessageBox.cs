using System;
using Aztec.Core.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;

namespace Aztec.Objects
{
    /// <summary>
    /// The panel shared by the feature dialogs (DialogBox, FeatureDialogbox): a framed box over the
    /// reels with a title and a text, sparkling stars (DialogParticleEffects) while it opens.
    /// Its content is loaded manually (the "feature" content).
    /// </summary>
    public abstract class FeatureMessageBox : Widget
    {
        protected static readonly TimeSpan FadeTime = TimeSpan.FromMilliseconds(300);
        private static readonly Rectangle Panel = new Rectangle(620, 308, 680, 325);

        private Texture2D blank;
        private SpriteFont font;
        private DialogParticleEffects stars;
        private string title = "";
        private string text = "";

        protected FeatureMessageBox(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            ManualLoading = true;
            stars = new DialogParticleEffects(manager, this);
            stars.EmitterPosition = new Vector2(Panel.X, Panel.Y);
        }

        protected void Open(string title, string text)
        {
            this.title = title;
            this.text = text;
            stars.Start(TimeSpan.FromMilliseconds(1500));
            FadeInTransition(FadeTime);
        }

        protected void Close(bool immediately)
        {
            if (immediately)
                Visible = false;
            else
                FadeOutTransition(FadeTime);
        }

        public override void LoadContent(ContentManager content)
        {
            if (CanLoadContent)
            {
                blank = content.Load<Texture2D>("Core/Textures/blank");
                font = content.Load<SpriteFont>("Menu/fontMenu");
                stars.LoadContent(content);
            }
        }

        public override void UnLoadContent()
        {
            blank = null;
            font = null;
            stars.UnLoadContent();
            base.UnLoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            stars.Update(gameTime);
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (font == null)
                return;

            float alpha = FadeColor.A / 255f;
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                Rectangle frame = Panel;
                frame.Inflate(6, 6);
                spriteBatch.Draw(blank, frame, Color.Goldenrod * alpha);
                spriteBatch.Draw(blank, Panel, new Color(40, 20, 5) * (0.92f * alpha));
                DrawCentered(spriteBatch, title, Panel.Y + 80, Color.Gold * alpha);
                DrawCentered(spriteBatch, text, Panel.Y + 200, Color.White * alpha);
            }
            finally
            {
                spriteBatch.End();
            }

            SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, BlendState.Additive);
            try
            {
                stars.Draw(spriteBatch);
            }
            finally
            {
                spriteBatch.End();
            }
        }

        private void DrawCentered(SpriteBatch spriteBatch, string line, int centerY, Color color)
        {
            Vector2 size = font.MeasureString(line);
            float scale = Math.Min(1f, (Panel.Width - 40) / size.X);
            spriteBatch.DrawString(font, line, new Vector2(Panel.Center.X, centerY), color, 0, size / 2, scale, SpriteEffects.None, 0);
        }
    }
}
