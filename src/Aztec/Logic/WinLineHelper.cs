using System;

namespace Aztec.Logic
{
    public static class WinLineHelper
    {
        // milliseconds the win count-up and its sound last: longer for bigger wins
        public static float WinAnimationDuration(PayLines lines)
        {
            int win = lines.CalcTotalWin();
            if (win <= 0 || lines.Bet <= 0)
                return 0f;

            // A win of 10 bets lasts 1000 + 2000 = 3000 ms. From 35 bets up it is capped at 8000
            // ms.
            return Math.Min(1000f + 200f * win / lines.Bet, 8000f);
        }
    }
}
