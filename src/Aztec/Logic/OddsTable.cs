namespace Aztec.Logic
{
    public static class OddsTable
    {
        // pays for 3, 4 and 5 of a kind, as multiples of the total bet, by SlotSymbol value
        static readonly float[,] pays = new float[,]
        {
            { 0f, 0f, 0f },         // Mystery (becomes another symbol before paying)
            { 0.6f, 2.4f, 12f },   // Wild
            { 0.2f, 0.5f, 2.4f },   // Diamond
            { 0.36f, 1f, 5f },     // Ring
            { 0.24f, 0.7f, 3.6f },  // Bar
            { 0.24f, 0.6f, 3f },   // Statue
            { 0.12f, 0.36f, 1.2f }, // Ace
            { 0.12f, 0.36f, 1.2f }, // King
            { 0.08f, 0.24f, 1f },  // Queen
            { 0.08f, 0.24f, 1f },  // Jack
            { 0.04f, 0.12f, 0.6f }, // Ten
            { 0.04f, 0.12f, 0.6f }, // Nine
            { 0f, 0f, 0f },         // Scatter1
            { 0f, 0f, 0f },         // Scatter2
            { 0.5f, 1.2f, 6f },     // Coins
            { 0f, 0f, 0f },         // Bk
            { 0f, 0f, 0f },         // Teaser
            { 2f, 10f, 50f },       // Scatter: anywhere, counted as tall scatters
        };

        // a game whose total win reaches this many bets raises the win alert
        internal const int WinAlertBets = 20;

        public static float GetMultiplier(SlotSymbol symbol, int count)
        {
            // Fewer than three, or a symbol past the table's rows, pays nothing.
            if (count < 3 || (int)symbol >= pays.GetLength(0))
                return 0f;

            // Six or more pay as five; the column is count - 3, so Ring with 4 gives 1.
            return pays[(int)symbol, (count > 5 ? 5 : count) - 3];
        }

        public static int FreeSpins(int scatterCount)
        {
            // Three scatters give 10 games, four give 15, five or more give 20.
            return scatterCount >= 5 ? 20 : scatterCount == 4 ? 15 : scatterCount == 3 ? 10 : 0;
        }

        public static int RetriggerFreeSpins(int scatterCount)
        {
            return scatterCount >= 5 ? 10 : scatterCount == 4 ? 8 : scatterCount == 3 ? 5 : 0;
        }

        public static int FreeSpinsMultiplier(int scatterCount)
        {
            // Fewer than four, zero included, still gives 2.
            return scatterCount >= 5 ? 5 : scatterCount == 4 ? 3 : 2;
        }
    }
}
