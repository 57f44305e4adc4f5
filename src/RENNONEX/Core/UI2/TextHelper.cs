using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RENNONEX.Core.UI2
{
    /// <summary>
    /// Draws text left/centre/right aligned at a position with a drop shadow.
    /// </summary>
    public static class TextHelper
    {
        public static void DrawTextEx(SpriteBatch batch, SpriteFont font, string text, Vector2 position, TextAlignment alignment, float scale, Color color)
        {
            // The cast keeps the numeric value, so both TextAlignment enums must list their
            // members with the same values.
            RENNONEX.Core.UI.TextHelper.DrawTextEx(batch, font, text, position, (RENNONEX.Core.UI.TextAlignment)alignment, scale, color);
        }
    }
}
