using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using RENNONEX.Core.RNG;

namespace Aztec.Logic
{
    /// <summary>
    /// The symbols of one spin: 10 reels x 12 slots (the main reels 0..4 use the first 4 slots,
    /// the mini reels 5..9 all 12; unused slots hold Bk), with the stops they came from
    /// and the state of the special features.
    /// </summary>
    public class SlotMatrix
    {
        /// <summary>
        /// Lines counts reels, not pay lines: the 5 main reels and the 5 mini reels.
        /// </summary>
        internal const int Lines = 10;
        internal const int Slots = 12;

        // one tall mystery symbol in about every 12 base games, throwing 3..6 mystery symbols
        const int RandomMysteryChance = 12;

        /// <summary>
        /// This is indexed [reel, row].
        /// </summary>
        SlotSymbol[,] values = new SlotSymbol[Lines, Slots];
        int[] stops = new int[Lines];
        PARS parSheet;
        bool feature;

        // walking wilds: full wild reels of the last game (free games only) move one reel to the right
        bool[] wildReels = new bool[Lines];
        bool[] moved = new bool[Lines];
        /// <summary>
        /// ResetMoveWilds sets this so that the next Generate carries no wild reels over from the
        /// game before it.
        /// </summary>
        bool noMoves;

        /// <summary>
        /// There is one map per main reel, keyed by the reel that holds the tall mystery symbol.
        /// PrepareRandomMystery sets at most one per game.
        /// </summary>
        byte[][,] mysterMaps = new byte[5][,];
        SlotSymbol mysterySymbol;
        bool mystery;

        public SlotSymbol MysterySymbol
        {
            set { mysterySymbol = value; }
        }

        // the mystery symbols of this game have turned into the mystery symbol
        public bool Mystery
        {
            get { return mystery; }
        }

        public int RandomMysterCount
        {
            get
            {
                int count = 0;
                foreach (byte[,] map in mysterMaps)
                    if (map != null)
                        count++;
                return count;
            }
        }

        public int ScatterCount
        {
            get { return ScatterCountToLine(Lines - 1); }
        }

        internal static int Rows(int line)
        {
            // Main reels show 4 rows and mini reels show 12.
            return line < 5 ? 4 : Slots;
        }

        public SlotSymbol GetValues(int line, int slot)
        {
            return values[line, slot];
        }

        public void SetValues(int line, int slot, SlotSymbol symbol)
        {
            values[line, slot] = symbol;
        }

        // the strip symbol at offset from the stop of the reel (negative: above the window)
        internal SlotSymbol StripSymbol(int line, int offset)
        {
            SlotSymbol[] strip = parSheet.Strip(line, feature);
            // In C#, % keeps the sign of the left operand, so a negative offset needs one wrap.
            // With stop 0, offset -1 and a strip of 30, -1 becomes 29.
            int index = (stops[line] + offset) % strip.Length;
            return strip[index < 0 ? index + strip.Length : index];
        }

        public void Generate(PARS parSheet, bool feature)
        {
            // Full wild reels must be read here, before the new symbols overwrite the last game's
            // values. After ResetMoveWilds, noMoves skips this once.
            for (int line = 0; line < Lines; line++)
                wildReels[line] = !noMoves && IsWild(line);

            noMoves = false;
            Array.Clear(moved, 0, Lines);
            Array.Clear(mysterMaps, 0, mysterMaps.Length);
            mystery = false;

            this.parSheet = parSheet;
            this.feature = feature;

            for (int line = 0; line < Lines; line++)
            {
                // Each reel draws its own stop on the strip chosen by feature.
                stops[line] = CasinoRNG.GetNumber(0, parSheet.Strip(line, feature).Length);

                for (int slot = 0; slot < Slots; slot++)
                    values[line, slot] = slot < Rows(line) ? StripSymbol(line, slot) : SlotSymbol.Bk;
            }
        }

        // evaluated: this is the evaluated matrix, so the halves of the tall mystery symbol become mystery symbols;
        // the shown matrix keeps them for the mystery animation
        public void Prepare(bool evaluated)
        {
            if (!evaluated)
                return;

            // Tall mystery symbols occur only on the main reels.
            for (int line = 0; line < 5; line++)
                for (int slot = 0; slot < Rows(line); slot++)
                    if (values[line, slot] == SlotSymbol.Mystery1 || values[line, slot] == SlotSymbol.Mystery2)
                        values[line, slot] = SlotSymbol.Mystery;
        }

        // in the free games a full wild reel of the last game walks one reel to the right on its reel set;
        // writeWilds: write the walking wilds into the matrix (else the reels carry them in with their animation)
        public void MoveWilds(bool writeWilds)
        {
            for (int line = 0; line < Lines; line++)
            {
                // Reels 0 and 5 start their sets, so they never receive a wild. A wild on reel 4
                // never walks into reel 5. This depends on the feature value from the last
                // Generate.
                moved[line] = feature && line % 5 > 0 && wildReels[line - 1];

                if (writeWilds && moved[line])
                    SwitchWild(line);
            }
        }

        public bool WildMoved(int line)
        {
            return moved[line];
        }

        public void ResetMoveWilds()
        {
            noMoves = true;
            Array.Clear(wildReels, 0, Lines);
            Array.Clear(moved, 0, Lines);
        }

        // a full wild main reel carries its wild to the mini reel below it (line + 5)
        public bool WildTransfer(int line)
        {
            // Only main reels 0..4 transfer. The result is true only when the mini reel was
            // switched.
            if (line >= 5 || !IsWild(line))
                return false;

            SwitchWild(line + 5);
            return true;
        }

        public void SwitchWild(int line)
        {
            for (int slot = 0; slot < Rows(line); slot++)
                values[line, slot] = SlotSymbol.Wild;
        }

        // base game: now and then a tall mystery symbol lands on a main reel and throws mystery symbols onto the others
        public void PrepareRandomMystery()
        {
            // This runs only in base games and only when the draw is 0.
            if (feature || CasinoRNG.GetNumber(0, RandomMysteryChance) != 0)
                return;

            int line = CasinoRNG.GetNumber(0, 5);
            // The row is 0..2, so the lower half at slot + 1 stays within the 4 main rows.
            int slot = CasinoRNG.GetNumber(0, 3);
            // If either half would cover a wild, scatter or mystery half, there is no mystery at
            // all this game.
            if (Blocked(line, slot) || Blocked(line, slot + 1))
                return;

            values[line, slot] = SlotSymbol.Mystery1;
            values[line, slot + 1] = SlotSymbol.Mystery2;

            // Targets are free slots on the other main reels only.
            List<Point> free = new List<Point>();
            for (int x = 0; x < 5; x++)
                for (int y = 0; y < 4; y++)
                    if (x != line && !Blocked(x, y))
                        free.Add(new Point(x, y));

            byte[,] map = new byte[5, 4];
            // The count may end early when the free slots run out.
            for (int count = CasinoRNG.GetNumberRange(3, 6); count > 0 && free.Count > 0; count--)
            {
                int index = CasinoRNG.GetNumber(0, free.Count);
                map[free[index].X, free[index].Y] = 1;
                free.RemoveAt(index);
            }

            mysterMaps[line] = map;
        }

        public byte[,] MysterMap(int line)
        {
            return mysterMaps[line];
        }

        public void SwitchRandomMystery()
        {
            foreach (byte[,] map in mysterMaps)
            {
                if (map == null)
                    continue;

                for (int line = 0; line < 5; line++)
                    for (int slot = 0; slot < 4; slot++)
                        if (map[line, slot] == 1)
                            values[line, slot] = SlotSymbol.Mystery;
            }
        }

        // all mystery symbols turn into the one mystery symbol of the game
        public void PrepareMystery()
        {
            for (int line = 0; line < Lines; line++)
            {
                for (int slot = 0; slot < Rows(line); slot++)
                {
                    // Only Mystery matches. The Mystery1/Mystery2 halves count only after
                    // Prepare(true) has turned them into Mystery.
                    if (values[line, slot] == SlotSymbol.Mystery)
                    {
                        values[line, slot] = mysterySymbol;
                        // This is true only if at least one symbol was replaced.
                        mystery = true;
                    }
                }
            }
        }

        // tall scatters seen on the reels 0..line (a half cut by the window edge counts)
        public int ScatterCountToLine(int line)
        {
            int count = 0;

            for (int i = 0; i <= line; i++)
            {
                for (int slot = 0; slot < Rows(i); slot++)
                {
                    // A Scatter2 counts on its own only when its top half is not right above it,
                    // for example at slot 0 where the window cut it off. A Scatter1 over a
                    // Scatter2 counts once.
                    if (values[i, slot] == SlotSymbol.Scatter1 ||
                        (values[i, slot] == SlotSymbol.Scatter2 && (slot == 0 || values[i, slot - 1] != SlotSymbol.Scatter1)))
                        count++;
                }
            }

            return count;
        }

        public void CopyTo(SlotMatrix dest)
        {
            // values.Length is 120, the whole 10 x 12 array.
            Array.Copy(values, dest.values, values.Length);
            Array.Copy(stops, dest.stops, Lines);
            Array.Copy(wildReels, dest.wildReels, Lines);
            Array.Copy(moved, dest.moved, Lines);
            // This copies references: dest shares the same byte maps rather than copies of them.
            Array.Copy(mysterMaps, dest.mysterMaps, mysterMaps.Length);
            dest.parSheet = parSheet;
            dest.feature = feature;
            dest.noMoves = noMoves;
            dest.mysterySymbol = mysterySymbol;
            dest.mystery = mystery;
        }

        bool IsWild(int line)
        {
            for (int slot = 0; slot < Rows(line); slot++)
                if (values[line, slot] != SlotSymbol.Wild)
                    return false;

            return true;
        }

        bool Blocked(int line, int slot)
        {
            SlotSymbol symbol = values[line, slot];
            return symbol == SlotSymbol.Wild || symbol == SlotSymbol.Scatter1 || symbol == SlotSymbol.Scatter2 ||
                   symbol == SlotSymbol.Mystery1 || symbol == SlotSymbol.Mystery2;
        }
    }
}
