/*
 * Draws strings whose position marks the left edge, the centre or the right edge of the text.
 * AlignedPosition shifts the anchor left by the measured, scaled width. DrawTextEx draws a black
 * copy first and then the text over it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RENNONEX.Core.UI
{
    /// <summary>
    /// Draws text left/centre/right aligned at a position; DrawTextEx adds a drop shadow.
    /// </summary>
    public static class TextHelper
    {
        private static Vector2 AlignedPosition(SpriteFont font, string text, Vector2 position, TextAlignment alignment, float scale)
        {
            // Measured at the draw scale: a 200-pixel string at scale 0.5 is 100 wide, so centring
            // moves it 50 to the left.
            float width = font.MeasureString(text).X * scale;
            if (alignment == TextAlignment.taCenter)
                position.X -= width / 2;
            else if (alignment == TextAlignment.taRight)
                position.X -= width;
            return position;
        }

        public static void DrawText(SpriteBatch batch, SpriteFont font, string text, Vector2 position, TextAlignment alignment, float scale, Color color)
        {
            batch.DrawString(font, text, AlignedPosition(font, text, position, alignment, scale), color, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
        }

        public static void DrawTextEx(SpriteBatch batch, SpriteFont font, string text, Vector2 position, TextAlignment alignment, float scale, Color color)
        {
            // The shadow sits 2 units down and right, scaled with the text, and takes the text
            // colour's alpha so that fading text fades its shadow too.
            DrawText(batch, font, text, position + new Vector2(2, 2) * scale, alignment, scale, Color.Black * (color.A / 255f));
            DrawText(batch, font, text, position, alignment, scale, color);
        }
    }
}
