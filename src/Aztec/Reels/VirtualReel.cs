/*
 * Holds one reel's strip of symbol ids and a scroll offset in unscaled pixels. Both draw methods
 * turn spinPosition into the index above the top visible slot plus a fraction of a cell, then step
 * down the strip one scaled cell at a time. DrawDirect draws either only normal or only oversize
 * symbols per call, and DrawScatter overlays the teaser animation wherever Scatter1 appears.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SpriteSheetRuntime;

using RENNONEX.Core;
using RENNONEX.Core.Input;
using RENNONEX.Core.Widgets;

using Aztec.Logic;

namespace Aztec.Reels
{
    public class VirtualReel
    {
        private int slotCount;
        private int[] slots;

        private int spinPosition;

        private int line;
        private Slotmachine slotmachine;

		private Objects.TeaserAnimation teaser;

        public VirtualReel(int slotCount, Slotmachine slotmachine, Objects.TeaserAnimation teaser, int line)
        {
            this.slotCount = slotCount;
            this.slotmachine = slotmachine;
            this.line = line;
			this.teaser = teaser;
            slots = new int[slotCount];

            // Starts scrolled so the last SlotsPerReel + 3 slots are in view; with 20 slots: (20 −
            // 15) × 188 = 940.
            spinPosition = (slotCount - (ReelInfo.SlotsPerReel + 3)) * ReelInfo.Height;
        }

        public void Init(int slotCount)
        {
            this.slotCount = slotCount;
            slots = new int[slotCount];

            spinPosition = (slotCount - (ReelInfo.SlotsPerReel + 3)) * ReelInfo.Height;
        }

        public int SpinPosition
        {
            get { return spinPosition; }
            set 
            { 
                spinPosition = value;
                // Clamped at 0, the top of the strip.
                if (spinPosition < 0) spinPosition = 0;
            }
        }

        public int SlotCount
        {
            get
            {
                return slotCount;
            }
        }

        public void SetSlots(int[] slots)
        {
            // Copies into the existing array; CopyTo throws if the source is longer than
            // slotCount.
            slots.CopyTo(this.slots, 0);
        }

        public int[] Slots
        {
            get { return slots; }
        }

        public void DrawDirect(SpriteBatch batch, Rectangle destRect, bool blur, Color fadeColor, int speed, bool end, bool oversize)
        {			
			SpriteSheet sheet = slotmachine.sheetSymbols;

			float currentHeight = ReelInfo.ScaledHeight(line + 1);

			// Example: 20 slots, spinPosition 940 gives posY = (3760 − 940) / 188 = 15, id = 19 −
			// 15 = 4, remainder 0, so drawing starts at destRect.Y − h with slots[5]. At
			// spinPosition 846, posY = 15.5, id = 3, and the start Y is destRect.Y − 2h + (int)(h
			// × 0.5).
			float posY = ((float)slotCount * ReelInfo.Height - spinPosition) / (float)ReelInfo.Height;
			int id = (slotCount - 1) - (int)Math.Ceiling (posY);
			decimal remainder = (decimal)posY - decimal.Truncate ((decimal)posY);

			Vector2 symbolOffset = new Vector2 (destRect.X, destRect.Y - (ReelInfo.ScaledHeight (line + 1) * 2));
			if (remainder > 0)
			{
				symbolOffset.Y += currentHeight + (int)(currentHeight * (float)remainder);
			}
			else
			{
				symbolOffset.Y += currentHeight * 2;
			}
			symbolOffset.Y -= currentHeight;

			int i;
			// Up to 15 cells (i = 1 to 15); the break below stops before reading past the end of
			// the strip.
			for (i = 1; i < ReelInfo.SlotsPerReel + 4; ++i)
			{
				Rectangle sourceRect = sheet.SourceRectangle(slots[id + i]);
				// Each call draws only the symbols matching the oversize flag; oversize ones are
				// shifted back by their scaled offset.
				if ((!oversize && !SlotInfo.IsOversizeSymbol( (SlotSymbol) slots[id + i])) || (oversize && SlotInfo.IsOversizeSymbol( (SlotSymbol) slots[id + i])))
                {
                    batch.Draw(sheet.Texture, 
							   ((oversize) ? symbolOffset - (SlotInfo.OversizeOffset( (SlotSymbol) slots[id + i])) * ReelInfo.Scale(line + 1) : symbolOffset),
                               sourceRect, 
                               fadeColor,
                               0, 
                               Vector2.Zero, 
                               ReelInfo.Scale(line + 1), 
                               SpriteEffects.None, 
                               0);
                }
				if (id + i + 1 >= slotCount) break;
				symbolOffset.Y += currentHeight;
			}
        }

        public void DrawScatter(SpriteBatch batch, Rectangle destRect)
        {
			float currentHeight = ReelInfo.ScaledHeight(line + 1);

			float posY = ((float)slotCount * ReelInfo.Height - spinPosition) / (float)ReelInfo.Height;
			int id = (slotCount - 1) - (int)Math.Ceiling (posY);
			decimal remainder = (decimal)posY - decimal.Truncate ((decimal)posY);

			Vector2 symbolOffset = new Vector2 (destRect.X, destRect.Y - (ReelInfo.ScaledHeight (line + 1) * 2));
			if (remainder > 0)
			{
				symbolOffset.Y += currentHeight + (int)(currentHeight * (float)remainder);
			}
			else
			{
				symbolOffset.Y += currentHeight * 2;
			}
			symbolOffset.Y -= currentHeight;

			int i;
			// Checks 15 cells for lines above 4, and 5 cells otherwise.
			int maxCheck = (line > 4) ? 16 : 6;
			for (i = 1; i < maxCheck; ++i)
			{
				if (slots[id + i] == (int)SlotSymbol.Scatter1 && teaser.Enabled) 
				{
					teaser.Draw(batch, symbolOffset, ReelInfo.Scale (line + 1));
				}
				if (id + i + 1 >= slotCount) break;
				symbolOffset.Y += currentHeight;
			}
        }
    }
}
