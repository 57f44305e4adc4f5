using Microsoft.Xna.Framework;

namespace Aztec.Logic
{
    public static class SlotInfo
    {
        // the top half of the tall scatter reaches this far above its slot in the symbol sheet
        static readonly Vector2 overhang = new Vector2(0f, 57f);

        public static bool IsOversizeSymbol(SlotSymbol symbol)
        {
            // Only the top half of the tall scatter is drawn oversize.
            return symbol == SlotSymbol.Scatter1;
        }

        public static Vector2 OversizeOffset(SlotSymbol symbol)
        {
            // This is Zero for every other symbol, so callers can add it without a check.
            return IsOversizeSymbol(symbol) ? overhang : Vector2.Zero;
        }
    }
}
