/*
 * Checks the slot rules through their public calls. Blank builds a grid where no line can win,
 * OnLine writes symbols along one pay line's slots, and each test runs CalculateWinning and
 * compares the results with expected values. Those results cover line payouts, scatter counts,
 * mystery substitution, wild moves and generated reel windows. Expected payouts are computed from
 * OddsTable multipliers times a fixed bet, so the tests follow paytable changes without hard-coded
 * sums. The tests that spin random reels first call PARS.Initialize(10, 12), which matches the
 * 10-reel by 12-slot grid used throughout.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Aztec.Logic;
using Microsoft.Xna.Framework;
using Xunit;

namespace EgyptianDreams.Tests
{
    public class SlotLogicTests
    {
        /// <summary>
        /// The stake assigned to Einsatz in every test; Figure scales paytable multipliers by the
        /// same value so the two agree.
        /// </summary>
        const int Bet = 150;

        // every reel its own symbol: no line can win
        static SlotMatrix Blank()
        {
            var m = new SlotMatrix();
            SlotSymbol[] own = { SlotSymbol.Nine, SlotSymbol.Ten, SlotSymbol.Jack, SlotSymbol.Queen, SlotSymbol.King };
            // Reels 5 to 9 take own[line % 5] in all 12 slots, so reel 7 is Jack throughout, which
            // the wild-transfer test reads. Main reels 0 to 4 fill only slots 0 to 3 and put Bk
            // below.
            for (int line = 0; line < 10; line++)
                for (int slot = 0; slot < 12; slot++)
                    m.SetValues(line, slot, line < 5 && slot >= 4 ? SlotSymbol.Bk : own[line % 5]);
            return m;
        }

        /// <summary>
        /// ToIndexMap writes the line's five positions with X as reel and Y as slot, which is how
        /// OnLine indexes the matrix.
        /// </summary>
        static Vector2[] Slots(PayLine line)
        {
            var slots = new Vector2[5];
            line.ToIndexMap(ref slots);
            return slots;
        }

        /// <summary>
        /// Only the first symbols.Length positions of the line are overwritten, leftmost first; the
        /// rest keep Blank's values, so the run ends there.
        /// </summary>
        static SlotMatrix OnLine(PayLine line, params SlotSymbol[] symbols)
        {
            var m = Blank();
            Vector2[] slots = Slots(line);
            for (int i = 0; i < symbols.Length; i++)
                m.SetValues((int)slots[i].X, (int)slots[i].Y, symbols[i]);
            return m;
        }

        /// <summary>
        /// Truncates multiplier × 150 to an int, the same form LinePayout and CalcTotalWin are
        /// compared against.
        /// </summary>
        static int Figure(SlotSymbol symbol, int count) => (int)(OddsTable.GetMultiplier(symbol, count) * (float)Bet);

        [Fact]
        public void LinesPayTheirRunFromTheLeftWithWildsAtThePaytableFigure()
        {
            var pay = new PayLines { Einsatz = Bet };
            // Joins each of the first 100 lines' five slots into a string; 100 distinct strings
            // means no two lines cover the same slots.
            Assert.Equal(100, Enumerable.Range(0, 100).Select(i => string.Join(",", Slots(pay[i]))).Distinct().Count());

            // The same PayLine object is read after each CalculateWinning, so results are written
            // into the instance the indexer returns.
            PayLine line = pay[57];
            const SlotSymbol W = SlotSymbol.Wild, R = SlotSymbol.Ring, N = SlotSymbol.Nine;
            // A wild inside a run takes the run's symbol (R W R pays three rings), and W W W R R
            // pays five rings, not three wilds.
            var cases = new (SlotSymbol[] symbols, SlotSymbol pays, int count)[]
            {
                (new[] { R, W, R }, R, 3),
                (new[] { W, W, W, N }, W, 3),            // three wilds pay more than four nines
                (new[] { W, W, W, R, R }, R, 5),
            };
            foreach (var c in cases)
            {
                pay.CalculateWinning(OnLine(line, c.symbols));
                // Guards against a zero multiplier, which would let the equality below pass with
                // no win at all.
                Assert.True(Figure(c.pays, c.count) > 0);
                Assert.Equal(Figure(c.pays, c.count), line.LinePayout);
            }

            // The Nine in the middle cuts the run to two rings, which do not win on this line.
            pay.CalculateWinning(OnLine(line, R, R, N, R, R));
            Assert.False(line.LineWon);
            pay.CalculateWinning(Blank());
            Assert.Equal(0, pay.WinCount);

            // the mini reels pay their rows; lines above 100 index the symbols slot by slot
            var m = Blank();
            // Row 4 of mini reels 5, 6 and 7 gets a Statue, a three-symbol row across the mini
            // reels.
            for (int reel = 5; reel < 8; reel++)
                m.SetValues(reel, 4, SlotSymbol.Statue);
            pay.CalculateWinning(m);
            Assert.Equal(new[] { 106 }, pay.GetWinLines().Select(l => l.Line));
            Assert.Equal(Figure(SlotSymbol.Statue, 3), pay.CalcTotalWin());
            // The flat index is reel × 12 + slot, here 6 × 12 + 4 = 76, the middle mini reel's row
            // 4.
            Assert.Equal(SlotSymbol.Statue, pay[105].Symbol(6 * 12 + 4));
        }

        [Fact]
        public void TallScattersCountOnceAnywhereAndThreeStartTheFreeGames()
        {
            var m = Blank();
            // Scatter1 over Scatter2 on reel 0 forms one tall scatter spanning slots 1 and 2.
            m.SetValues(0, 1, SlotSymbol.Scatter1);
            m.SetValues(0, 2, SlotSymbol.Scatter2);
            m.SetValues(3, 0, SlotSymbol.Scatter2);   // its top half is above the window
            var pay = new PayLines { Einsatz = Bet };
            pay.CalculateWinning(m);
            // Two scatters give no scatter win, and no line wins either.
            Assert.Equal((2, false, 0), (m.ScatterCount, pay.ScatterWin, pay.WinCount));

            // A Scatter1 in the last slot of mini reel 8 adds a third scatter. ScatterCountToLine
            // gives 1 by reel 2 and 2 by reel 4, while ScatterCount counts all 3.
            m.SetValues(8, 11, SlotSymbol.Scatter1);
            pay.CalculateWinning(m);
            Assert.Equal((1, 2, 3), (m.ScatterCountToLine(2), m.ScatterCountToLine(4), m.ScatterCount));
            Assert.True(pay.ScatterWin);
            Assert.Equal(3, pay.ScatterCount);
            // The total equals the three-scatter figure alone, so the added mini reel symbol
            // completes no line.
            Assert.Equal(Figure(SlotSymbol.Scatter, 3), pay.CalcTotalWin());

            // the scatters are in the animation map only when they start or run the feature
            var map = new int[10, 12];
            pay.ToAnimationMap(ref map, false);
            Assert.Equal(0, map.Cast<int>().Count(v => v != 0));
            // With the flag set, four cells are marked: both halves on reel 0, the one on reel 3
            // and the one on reel 8.
            pay.ToAnimationMap(ref map, true);
            Assert.Equal(4, map.Cast<int>().Count(v => v != 0));
        }

        [Fact]
        public void TheFreeGamesMultiplyEveryWin()
        {
            PayLines pay = new PayLines { Einsatz = Bet };
            var m = OnLine(pay[0], SlotSymbol.Coins, SlotSymbol.Coins, SlotSymbol.Coins);
            pay.CalculateWinning(m);
            int win = pay.CalcTotalWin();
            Assert.True(win > 0);

            // Feature and Multiplier are both set before recalculating; the total must scale
            // exactly by the multiplier.
            int multiplier = OddsTable.FreeSpinsMultiplier(4);
            pay.Feature = true;
            pay.Multiplier = multiplier;
            pay.CalculateWinning(m);
            Assert.Equal(win * multiplier, pay.CalcTotalWin());
            Assert.True(multiplier > 1);

            pay.Feature = false;
            // With the feature off, a multiplier of 0 leaves the base win unchanged rather than
            // zeroing it.
            pay.Multiplier = 0;
            pay.CalculateWinning(m);
            Assert.Equal(win, pay.CalcTotalWin());
        }

        [Fact]
        public void OnlyABigWinRaisesTheWinAlert()
        {
            var pay = new PayLines { Einsatz = Bet };
            pay.CalculateWinning(OnLine(pay[0], SlotSymbol.Ring, SlotSymbol.Ring, SlotSymbol.Ring));
            Assert.False(pay.WinAlert);
            // The duration for a small win, used as the baseline for the big win below.
            float small = WinLineHelper.WinAnimationDuration(pay);

            var m = Blank();
            // Switching all five main reels to wild makes every line a five-wild win, hence
            // MaxWinCount 5.
            for (int reel = 0; reel < 5; reel++)
                m.SwitchWild(reel);
            pay.CalculateWinning(m);
            Assert.True(pay.WinAlert);
            Assert.Equal(5, pay.MaxWinCount);
            Assert.True(WinLineHelper.WinAnimationDuration(pay) > small && small > 0);
        }

        [Fact]
        public void MysterySymbolsTurnIntoOneSymbol()
        {
            var m = Blank();
            // Two single mystery symbols plus a tall Mystery1/Mystery2 pair in reel 2, slots 1 and
            // 2.
            m.SetValues(1, 0, SlotSymbol.Mystery);
            m.SetValues(4, 3, SlotSymbol.Mystery);
            m.SetValues(2, 1, SlotSymbol.Mystery1);
            m.SetValues(2, 2, SlotSymbol.Mystery2);
            var shown = new SlotMatrix();
            // Copied before Prepare so the shown grid can be compared with the calculation grid.
            m.CopyTo(shown);

            shown.Prepare(false);
            // Prepare(false) leaves the shown symbols as they are. Prepare(true) readies the grid
            // for calculation, and PrepareMystery then writes MysterySymbol into each of the four
            // mystery cells.
            m.Prepare(true);
            m.MysterySymbol = SlotSymbol.Coins;
            m.PrepareMystery();
            Assert.True(m.Mystery);
            Assert.All(new[] { (1, 0), (4, 3), (2, 1), (2, 2) }, p => Assert.Equal(SlotSymbol.Coins, m.GetValues(p.Item1, p.Item2)));
            Assert.Equal(SlotSymbol.Mystery1, shown.GetValues(2, 1));

            // the tall mystery lands now and then in the base game and throws mystery symbols onto the other main reels
            var pars = new PARS();
            pars.Initialize(10, 12);
            // Retries base-game spins up to 5000 times until a random mystery appears; if none
            // does, the Single call below throws.
            int tries = 0;
            do
            {
                shown.Generate(pars, false);
                shown.PrepareRandomMystery();
            } while (shown.RandomMysterCount == 0 && ++tries < 5000);
            // Exactly one main reel must carry a mystery map.
            int reel = Enumerable.Range(0, 5).Single(r => shown.MysterMap(r) != null);
            // The tall mystery's top half sits in slot 0, 1 or 2, with its lower half directly
            // below.
            int top = Enumerable.Range(0, 3).Single(s => shown.GetValues(reel, s) == SlotSymbol.Mystery1);
            Assert.Equal(SlotSymbol.Mystery2, shown.GetValues(reel, top + 1));

            var calc = new SlotMatrix();
            shown.CopyTo(calc);
            calc.Prepare(true);
            // Order matters: copy, Prepare(true), SwitchRandomMystery, and only then set the
            // symbol and PrepareMystery.
            calc.SwitchRandomMystery();
            calc.MysterySymbol = SlotSymbol.King;
            calc.PrepareMystery();
            // The map covers 5 main reels × 4 slots; 1 marks a thrown mystery symbol, and the tall
            // mystery's own cell stays 0.
            byte[,] map = shown.MysterMap(reel);
            var targets = new List<(int, int)> { (reel, top), (reel, top + 1) };
            for (int x = 0; x < 5; x++)
                for (int y = 0; y < 4; y++)
                    if (map[x, y] == 1)
                        targets.Add((x, y));
            // At least 5 targets means the tall pair plus at least three thrown symbols.
            Assert.True(targets.Count >= 5 && map[reel, top] == 0);
            Assert.All(targets, p => Assert.Equal(SlotSymbol.King, calc.GetValues(p.Item1, p.Item2)));

            // In feature spins the random mystery is expected never to appear; 300 spins are
            // checked.
            for (int i = 0; i < 300; i++)
            {
                shown.Generate(pars, true);
                shown.PrepareRandomMystery();
                Assert.Equal(0, shown.RandomMysterCount);
            }
        }

        [Fact]
        public void FullWildReelsGoToTheMiniReelsAndWalkInTheFreeGames()
        {
            var m = Blank();
            for (int slot = 0; slot < 3; slot++)
                m.SetValues(2, slot, SlotSymbol.Wild);
            // Three wilds do not fill the four-slot main reel, so nothing transfers and reel 7
            // keeps Blank's Jack.
            Assert.False(m.WildTransfer(2));
            Assert.Equal(SlotSymbol.Jack, m.GetValues(7, 11));
            m.SetValues(2, 3, SlotSymbol.Wild);
            // With all four slots wild, reel 2 transfers to reel 7 (2 + 5), which becomes wild in
            // all 12 slots.
            Assert.True(m.WildTransfer(2));
            Assert.All(Enumerable.Range(0, 12), slot => Assert.Equal(SlotSymbol.Wild, m.GetValues(7, slot)));

            var pars = new PARS();
            pars.Initialize(10, 12);
            var shown = new SlotMatrix();
            // Cases: a feature spin walks the wilds; a base spin does not; a feature spin does not
            // either once ResetMoveWilds has run.
            foreach (var (feature, reset, walks) in new[] { (true, false, true), (false, false, false), (true, true, false) })
            {
                shown.Generate(pars, feature);
                shown.SwitchWild(1);
                // Wilds on reel 1 and mini reel 6 move one reel right on the next spin, to reels 2
                // and 7; reel 5 never gains one.
                shown.SwitchWild(6);
                if (reset)
                    shown.ResetMoveWilds();
                shown.Generate(pars, feature);
                shown.MoveWilds(false);
                Assert.Equal((walks, walks), (shown.WildMoved(2), shown.WildMoved(7)));
                Assert.False(shown.WildMoved(5));

                var calc = new SlotMatrix();
                shown.CopyTo(calc);
                // MoveWilds(true) on the copy writes the moved wild into reel 2's four slots,
                // which happens only when the wild walks.
                calc.MoveWilds(true);
                Assert.Equal(walks, Enumerable.Range(0, 4).All(slot => calc.GetValues(2, slot) == SlotSymbol.Wild));
            }
        }

        [Fact]
        public void GeneratedReelsShowAWindowOfTheirStrip()
        {
            var pars = new PARS();
            pars.Initialize(10, 12);
            var m = new SlotMatrix();
            for (int i = 0; i < 200; i++)
            {
                bool feature = i % 2 == 1;
                m.Generate(pars, feature);
                for (int reel = 0; reel < 10; reel++)
                {
                    // Strip is private and reached by reflection; it returns the symbol strip of a
                    // reel for base or feature mode.
                    var strip = (SlotSymbol[])typeof(PARS).GetMethod("Strip", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(pars, new object[] { reel, feature });
                    // Main reels show 4 rows, mini reels 12.
                    int rows = reel < 5 ? 4 : 12;
                    // Some stop index must reproduce the whole visible window, wrapping modulo the
                    // strip length at its end.
                    Assert.Contains(Enumerable.Range(0, strip.Length),
                        stop => Enumerable.Range(0, rows).All(slot => m.GetValues(reel, slot) == strip[(stop + slot) % strip.Length]));
                    // Slots below the window hold Bk; for mini reels the range is empty.
                    Assert.All(Enumerable.Range(rows, 12 - rows), slot => Assert.Equal(SlotSymbol.Bk, m.GetValues(reel, slot)));
                }
            }
        }
    }
}
