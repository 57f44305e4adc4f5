/*
 * Draws a feature panel centred at a fixed screen point: Open stores the sprite-sheet frame, a
 * number and a text line, starts the stars for 1.5 seconds and fades the panel in, and Close
 * either hides it at once or fades it out. Content is loaded only through LoadContent, and Draw
 * does nothing while the sheet is null, before loading or after unloading. Each Draw uses two
 * sprite batches: the frame and text with the default blend, then the stars with additive
 * blending.
 */
using System;
using Aztec.Core.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;
using SpriteSheetRuntime;

namespace Aztec.Objects
{
    /// <summary>
    /// The panel shared by the feature dialogs (DialogBox, FeatureDialogbox): a sprite-sheet frame
    /// (its title is part of the art) centred over the reels, optionally on the light frame 0, with a
    /// number and a text line, and sparkling stars (DialogParticleEffects) while it opens.
    /// Its content is loaded manually (the "feature" content).
    /// </summary>
    public abstract class FeatureMessageBox : Widget
    {
        /// <summary>
        /// One fade length is shared by the fade in of Open and the fade out of Close.
        /// </summary>
        protected static readonly TimeSpan FadeTime = TimeSpan.FromMilliseconds(300);
        private static readonly Vector2 Center = new Vector2(960, 470);

        private string sheetName;
        private bool light;
        private SpriteSheet sheet;
        private SpriteFont fontNumber;
        private SpriteFont fontText;
        private DialogParticleEffects stars;
        private int frame;
        private string number = "";
        private string text = "";

        protected FeatureMessageBox(IWidgetManager manager, IWidget parent, string sheetName, bool light)
            : base(manager, parent)
        {
            this.sheetName = sheetName;
            this.light = light;
            ManualLoading = true;
            stars = new DialogParticleEffects(manager, this);
            // Places the star emitter 340 pixels left of and 160 above the centre, at (620, 310).
            stars.EmitterPosition = Center - new Vector2(340, 160);
        }

        /// <summary>
        /// The frame is an index into the sprite sheet; subclasses pass their dialog type cast to
        /// int, so the type values must follow the frame order of the sheet.
        /// </summary>
        protected void Open(int frame, string number, string text)
        {
            this.frame = frame;
            this.number = number;
            this.text = text;
            stars.Start(TimeSpan.FromMilliseconds(1500));
            FadeInTransition(FadeTime);
        }

        protected void Close(bool immediately)
        {
            // Hiding at once skips the fade, so the box disappears in the same frame.
            if (immediately)
                Visible = false;
            else
                FadeOutTransition(FadeTime);
        }

        public override void LoadContent(ContentManager content)
        {
            // Nothing is loaded while CanLoadContent is false; the sheet then stays null and Draw
            // skips the box.
            if (CanLoadContent)
            {
                sheet = content.Load<SpriteSheet>(sheetName);
                fontNumber = content.Load<SpriteFont>("Games/Aztec/Textures/Feature/fontFeature");
                fontText = content.Load<SpriteFont>("Gamebar/fontStatus");
                stars.LoadContent(content);
            }
        }

        public override void UnLoadContent()
        {
            // Clearing the sheet makes Draw return early until LoadContent runs again.
            sheet = null;
            fontNumber = null;
            fontText = null;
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
            if (sheet == null)
                return;

            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                // The light frame is drawn first so the dialog frame lies over it.
                if (light)
                    DrawFrame(spriteBatch, (int)FeatureDlgElement.Light);
                DrawFrame(spriteBatch, frame);
                DrawCentered(spriteBatch, fontNumber, number, Center.Y + 40);
                DrawCentered(spriteBatch, fontText, text, Center.Y + 150);
            }
            finally
            {
                // Ending in finally keeps the batch closed even if a draw throws, so the next
                // Begin does not fail.
                spriteBatch.End();
            }

            // Additive blending needs its own Begin, because a sprite batch holds one blend state
            // per Begin.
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

        private void DrawFrame(SpriteBatch spriteBatch, int index)
        {
            Rectangle source = sheet.SourceRectangle(index);
            // The top left corner is the centre minus half the frame size: an 800 x 500 frame
            // lands at (560, 220).
            spriteBatch.Draw(sheet.Texture, Center - new Vector2(source.Width, source.Height) / 2, source, FadeColor);
        }

        private void DrawCentered(SpriteBatch spriteBatch, SpriteFont font, string line, float centerY)
        {
            // Centred both ways on (Center.X, centerY) by subtracting half the measured size of
            // the string.
            spriteBatch.DrawString(font, line, new Vector2(Center.X, centerY) - font.MeasureString(line) / 2, FadeColor);
        }
    }
}
