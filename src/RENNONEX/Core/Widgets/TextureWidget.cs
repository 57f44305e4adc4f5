/*
 * Draws a loaded texture at Position, or stretched to the manager's ScreenRect when FullScreen is
 * set, tinted with FadeColor. With BatchDraw set, Draw opens and closes its own scaled
 * SpriteBatch; otherwise it draws into a batch the caller has already begun.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;

namespace RENNONEX.Core.Widgets
{
    /// <summary>
    /// Draws one texture at Position or, with FullScreen, over the screen; without BatchDraw it
    /// draws into the caller's open SpriteBatch.
    /// </summary>
    public class TextureWidget : Widget
    {
        public string TextureName;
        public bool FullScreen;
        public bool BatchDraw = true;

        private Texture2D texture;

        public TextureWidget(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
        }

        public override void LoadContent(ContentManager content)
        {
            // TextureName has to be set before this; the texture is loaded before the base class
            // loads.
            texture = content.Load<Texture2D>(TextureName);
            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            texture = null;
            base.UnLoadContent();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Nothing is drawn before LoadContent or after UnLoadContent.
            if (texture == null)
                return;
            // With BatchDraw off, the caller must already have called Begin on this SpriteBatch,
            // because SpriteBatch.Draw requires an open batch.
            if (BatchDraw)
                SpriteBatchExtension.Begin(spriteBatch);
            if (FullScreen)
                spriteBatch.Draw(texture, manager.ScreenRect, FadeColor);
            else
                spriteBatch.Draw(texture, Position, FadeColor);
            if (BatchDraw)
                spriteBatch.End();
        }
    }
}
