/*
 * Draws a reel symbol chosen through the Symbol field from the slot machine's symbol sheet, then
 * lets the base movie animation draw its frames on top of it at the same position and scale.
 */
using Aztec.Core;
using Aztec.Logic;
using Aztec.Reels;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;

namespace Aztec.Objects
{
    public class MysteryAnimation : SymbolMovieAnimation
    {
        Slotmachine slotmachine;
        public SlotSymbol Symbol;

        public MysteryAnimation(string sheetName, int frameCount, int fps, Slotmachine slotmachine)
            : base(sheetName, frameCount, fps, SlotAnimationType.None)
        {
            this.slotmachine = slotmachine;
        }

        /// <summary>
        /// When batch is true this method opens and closes its own sprite batch around the symbol;
        /// otherwise the caller must already have Begin active. base.Draw gets the same flag after
        /// that batch has ended.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, float scale, bool batch)
        {
            if (batch)
            {
                spriteBatch.Begin();
            }
            try
          {
                // The integer value of Symbol selects the cell in the sheet; the symbol is drawn
                // untinted from its top-left corner.
                spriteBatch.Draw(slotmachine.SheetSymbols.Texture, drawPosition, slotmachine.SheetSymbols.SourceRectangle((int)Symbol), Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
            }
            finally
            {
                if(batch)spriteBatch.End();
            }
            base.Draw(spriteBatch, drawPosition, scale, batch);
        }
    }
}
