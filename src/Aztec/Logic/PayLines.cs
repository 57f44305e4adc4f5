/*
 * Evaluates one spin against every pay line. CalculateWinning copies the symbols from the
 * SlotMatrix into one array that all PayLine objects share, then lets each line evaluate itself
 * with the bet and multiplier. Einsatz, Feature and Multiplier therefore need to be set first.
 * Totals, the win list and the maps are then read from each line's last result, and Reset clears
 * those results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Aztec.Logic
{
    /// <summary>
    /// All pay lines and the win of a game: lines 1..100 over the main reels, 101 the scatters,
    /// 102..113 the rows of the mini reels. Each line pays (int)(OddsTable.GetMultiplier(symbol, count) * bet),
    /// times the multiplier in the free games.
    /// </summary>
    public partial class PayLines
    {
        List<PayLine> lines = new List<PayLine>();
        /// <summary>
        /// This array is shared by reference with every PayLine, so it is filled in place and never
        /// replaced.
        /// </summary>
        SlotSymbol[,] values = new SlotSymbol[SlotMatrix.Lines, SlotMatrix.Slots];
        int bet;
        int multiplier;
        bool feature;
        int scatterCount;

        public PayLines()
        {
            // the lines that move at most one row from reel to reel, the flattest first
            var shapes = Enumerable.Range(0, 1024)
                .Select(n => Enumerable.Range(0, 5).Select(i => (n >> (8 - 2 * i)) & 3).ToArray())
                .Where(r => Enumerable.Range(1, 4).All(i => Math.Abs(r[i] - r[i - 1]) <= 1))
                .OrderBy(r => Enumerable.Range(1, 4).Sum(i => Math.Abs(r[i] - r[i - 1])))
                .Take(100);

            // Each shape reads n as five 2-bit digits from the high end, one row per reel: n 0
            // gives rows 0,0,0,0,0 and n 1 gives 0,0,0,0,1. OrderBy keeps ties in order of n, and
            // lines are numbered from 1 in that order.
            foreach (int[] rows in shapes)
                lines.Add(new PayLine(lines.Count + 1, rows.Select((row, reel) => new Point(reel, row)).ToArray(), values));

            // Stored at index 100, which ScatterWin reads.
            lines.Add(new PayLine(101, null, values));

            // Adds one line per slot row, running across reels 5 to 9.
            for (int slot = 0; slot < SlotMatrix.Slots; slot++)
                lines.Add(new PayLine(102 + slot, Enumerable.Range(5, 5).Select(reel => new Point(reel, slot)).ToArray(), values));
        }

        public int Count
        {
            get { return lines.Count; }
        }

        public PayLine this[int index]
        {
            get { return lines[index]; }
        }

        public int Einsatz
        {
            set { bet = value; }
        }

        internal int Bet
        {
            get { return bet; }
        }

        public bool Feature
        {
            set { feature = value; }
        }

        public int Multiplier
        {
            set { multiplier = value; }
        }

        public int WinCount
        {
            get { return lines.Count(l => l.LineWon); }
        }

        public int MaxWinCount
        {
            // Includes the scatter line, whose count is the scatter count.
            get { return lines.Max(l => l.Count); }
        }

        public int ScatterCount
        {
            get { return scatterCount; }
        }

        public bool ScatterWin
        {
            get { return lines[100].LineWon; }
        }

        public bool WinAlert
        {
            // A zero bet never raises the alert. With bet 10, the alert comes at a total win of
            // 200.
            get { return bet > 0 && CalcTotalWin() >= OddsTable.WinAlertBets * bet; }
        }

        public void CalculateWinning(SlotMatrix matrix)
        {
            for (int line = 0; line < SlotMatrix.Lines; line++)
                for (int slot = 0; slot < SlotMatrix.Slots; slot++)
                    values[line, slot] = matrix.GetValues(line, slot);

            scatterCount = matrix.ScatterCount;

            foreach (PayLine line in lines)
                line.Evaluate(scatterCount, bet, feature && multiplier > 0 ? multiplier : 1);
        }

        public int CalcTotalWin()
        {
            return lines.Sum(l => l.LinePayout);
        }

        public List<PayLine> GetWinLines()
        {
            return lines.Where(l => l.LineWon).ToList();
        }

        public void Reset()
        {
            foreach (PayLine line in lines)
                line.Clear();

            scatterCount = 0;
        }

        public void ToAnimationMap(ref int[,] map, bool feature)
        {
            // The map is cleared once, then every line merges its marks in, keeping the higher
            // value where wins overlap.
            Array.Clear(map, 0, map.Length);
            foreach (PayLine line in lines)
                line.ToAnimationMap(ref map, false, feature);
        }

        public void ToSlotMap(ref int[,] map, bool feature)
        {
            Array.Clear(map, 0, map.Length);
            foreach (PayLine line in lines)
                line.ToSlotMap(ref map, false, feature);
        }
    }
}
