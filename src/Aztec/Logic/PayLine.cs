using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Aztec.Logic
{
    /// <summary>
    /// One pay line: its slots (reel, slot) from left to right and its win in the last evaluation.
    /// The scatter line (no slots) pays for the tall scatters anywhere on the reels.
    /// </summary>
    public class PayLine
    {
        int line;
        Point[] slots;
        /// <summary>
        /// Marks the line's slots with 1; the scatter line leaves it all zero.
        /// </summary>
        byte[,] map = new byte[SlotMatrix.Lines, SlotMatrix.Slots];
        SlotSymbol[,] values;
        List<Point> winSlots = new List<Point>();
        int count;
        int payout;

        internal PayLine(int line, Point[] slots, SlotSymbol[,] values)
        {
            this.line = line;
            this.slots = slots;
            this.values = values;

            if (slots != null)
                foreach (Point p in slots)
                    map[p.X, p.Y] = 1;
        }

        public int Line
        {
            get { return line; }
        }

        public int LinePayout
        {
            get { return payout; }
        }

        public bool LineWon
        {
            get { return payout > 0; }
        }

        public byte[,] Map
        {
            get { return map; }
        }

        public bool Scatter
        {
            get { return slots == null; }
        }

        // symbols of the win: scatters counted, or the length of the run from the left
        internal int Count
        {
            get { return count; }
        }

        // the symbol of the index-th winning slot; lines above 100 index all slots reel by reel
        public SlotSymbol Symbol(int index)
        {
            if (line > 100)
                return values[index / SlotMatrix.Slots, index % SlotMatrix.Slots];

            return values[slots[index].X, slots[index].Y];
        }

        internal void Evaluate(int scatterCount, int bet, int multiplier)
        {
            // A losing evaluation keeps no win from the previous one.
            Clear();
            SlotSymbol symbol;

            if (Scatter)
            {
                symbol = SlotSymbol.Scatter;
                // The count comes from the caller, while the win slots are every Scatter1 and
                // Scatter2 found here.
                count = scatterCount;

                for (int x = 0; x < SlotMatrix.Lines; x++)
                    for (int y = 0; y < SlotMatrix.Rows(x); y++)
                        if (values[x, y] == SlotSymbol.Scatter1 || values[x, y] == SlotSymbol.Scatter2)
                            winSlots.Add(new Point(x, y));
            }
            else
            {
                // the first symbol that is not wild names the line, wilds stand in for it
                symbol = SlotSymbol.Wild;
                foreach (Point p in slots)
                {
                    if (values[p.X, p.Y] != SlotSymbol.Wild)
                    {
                        symbol = values[p.X, p.Y];
                        break;
                    }
                }

                int wilds = 0;
                while (wilds < slots.Length && At(wilds) == SlotSymbol.Wild)
                    wilds++;

                count = wilds;
                // The run goes on through the symbol and wilds; W W K W Q counts 4 for King after
                // 2 wilds.
                while (count < slots.Length && (At(count) == symbol || At(count) == SlotSymbol.Wild))
                    count++;

                // leading wilds pay as wilds when that is more
                if (OddsTable.GetMultiplier(SlotSymbol.Wild, wilds) >= OddsTable.GetMultiplier(symbol, count))
                {
                    // Ties go to wilds; W W W W Q pays Wild for 4 (2.4) over Queen for 5 (1).
                    symbol = SlotSymbol.Wild;
                    count = wilds;
                }

                for (int i = 0; i < count; i++)
                    winSlots.Add(slots[i]);
            }

            // Truncated per bet before the multiplier: three Tens at bet 20 give 0.8, so nothing
            // whatever the multiplier; at bet 30 they give 1 times the multiplier.
            payout = (int)(OddsTable.GetMultiplier(symbol, count) * bet) * multiplier;
            // A zero payout also empties the count and win slots, so the maps show nothing.
            if (payout == 0)
                Clear();
        }

        internal void Clear()
        {
            payout = 0;
            count = 0;
            winSlots.Clear();
        }

        public void ToIndexMap(ref Vector2[] indexes)
        {
            // The scatter line writes nothing; copies no more than the shorter array.
            for (int i = 0; slots != null && i < indexes.Length && i < slots.Length; i++)
                indexes[i] = new Vector2(slots[i].X, slots[i].Y);
        }

        // marks the winning slots (2 for five of a kind or more); clear: empty the map first;
        // feature: scatter wins are shown too (they start or retrigger the free games)
        public void ToSlotMap(ref int[,] map, bool clear, bool feature)
        {
            if (clear)
                Array.Clear(map, 0, map.Length);

            if (!LineWon || (Scatter && !feature))
                return;

            foreach (Point p in winSlots)
                map[p.X, p.Y] = Math.Max(map[p.X, p.Y], count > 4 ? 2 : 1);
        }

        public void ToAnimationMap(ref int[,] map, bool clear, bool feature)
        {
            ToSlotMap(ref map, clear, feature);
        }

        SlotSymbol At(int index)
        {
            return values[slots[index].X, slots[index].Y];
        }
    }
}
