/*
 * Covers the whole screen with a blank texture tinted by the widget's FadeColor, so a fade on this
 * widget dims or clears everything beneath it. Draw runs its own Begin/End pair.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Timer;
using RENNONEX.Core.Widgets;

namespace Aztec.Objects
{
    public class FeatureSplash : Widget
    {
        Texture2D texture;

        SimpleTimer timer = new SimpleTimer();

        public FeatureSplash(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {

        }

        public override void LoadContent(ContentManager content)
        {
            // base.LoadContent is not called, so this texture is the only content the widget
            // loads.
            texture = content.Load<Texture2D>(@"Core/Textures/blank");
        }

        public override void UnLoadContent()
        {
            texture = null;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                // The blank texture is stretched over manager.ScreenRect; the tint alone sets the
                // visible color and opacity.
                spriteBatch.Draw(texture, manager.ScreenRect, FadeColor);
            }
            finally
            {
                spriteBatch.End();
            }
        }
    }
}
