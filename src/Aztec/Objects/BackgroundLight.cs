using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using RENNONEX.Core;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;

namespace Aztec.Objects
{
    ///////////////////////////////////////////////////////////
    /// BackgroundLight
    ///////////////////////////////////////////////////////////

    /// <summary>
    /// This is the BackgroundLight class
    /// it implements the functionality of a background overlay blur
    /// </summary>
    public class BackgroundLight : Widget
    {
        /// <summary>
        /// underlying texture
        /// </summary>
        private Texture2D texture;

        /// <summary>
        /// overlay opactiy
        /// </summary>
        public float Opacity = 0.6f;

        /// <summary>
        /// Background Constructor
        /// </summary>
        /// <param name="manager">a reference to the underlying WidgetManager</param>
        /// <param name="parent">a reference to the parent widget</param>
        public BackgroundLight(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {
        }

        /// <summary>
        /// LoadContent implementation
        /// </summary>
        public override void LoadContent(ContentManager content)
        {
            // The blank texture is stretched over the whole screen rectangle, so its color comes
            // only from the tint in Draw.
            texture = content.Load<Texture2D>("Core/Textures/blank");
        }

        /// <summary>
        /// UnLoadContent implementation
        /// </summary>
        public override void UnLoadContent()
        {
            texture = null;
            base.UnLoadContent();
        }

        /// <summary>
        /// Draw Implementation
        /// </summary>
        /// <param name="spriteBatch">SpriteBatch object to be used</param>
        public override void Draw(SpriteBatch spriteBatch)
        {
            SpriteBatchExtension.Begin(spriteBatch);

            // End runs even if Draw throws, so the batch begun above is never left open.
            try
            {
                // The alpha scales with both Opacity and the transition, so the overlay fades with
                // the widget. For example, Opacity 0.6 at transitionPosition 0.5 gives 0.3.
                spriteBatch.Draw(texture, manager.ScreenRect, Color.Black * Opacity * transitionPosition);
            }
            finally
            {
                spriteBatch.End();
            }
        }
    }
}
