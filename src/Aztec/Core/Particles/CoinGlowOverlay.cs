/*
 * Draws the glow layer and then the coin layer above it. Each layer is drawn only after its render
 * flag is set, which happens once every particle in that set has left its rising phase. The coins
 * are drawn here without the stencil mask.
 */
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Aztec.Core.Particles
{
    public class CoinGlowOverlay : Widget
    {
        private CoinParticles coins;
        private GlowParticles glows;

        public CoinGlowOverlay(IWidgetManager manager, IWidget parent, CoinParticles coins, GlowParticles glows)
            : base(manager, parent)
        {
            this.coins = coins;
            this.glows = glows;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (glows.RenderFlag)
            {
                glows.DoDraw(spriteBatch);
            }

            if (coins.RenderFlag)
            {
                coins.DoDraw(spriteBatch, false);
            }
        }
    }
}
