/*
 * Collects the distinct animation types the reels must play for the current win.
 */
using System.Collections.Generic;
using Aztec.Objects;
using Aztec.Reels;

namespace Aztec.Logic
{
    public partial class PayLines
    {
        // the animation types the slots of the win need (a scatter half needs the other half too)
        public void ToAnimationList(List<SlotAnimationType> list, Slotmachine slotmachine)
        {
            int[,] map = new int[SlotMatrix.Lines, SlotMatrix.Slots];
            // Passing true includes scatter wins, so scatters that start free games are animated
            // too.
            ToAnimationMap(ref map, true);

            for (int line = 0; line < slotmachine.SlotLines.Count; line++)
            {
                for (int slot = 0; slot < SlotMatrix.Slots; slot++)
                {
                    if (map[line, slot] == 0)
                        continue;

                    // The symbol of each marked slot picks its animation type.
                    SlotAnimationType type = AnimationHelper.WinPatternToType(values[line, slot], false);
                    AddAnimation(list, type);
                    // Either scatter half brings the other half with it.
                    if (type == SlotAnimationType.Scatter1)
                        AddAnimation(list, SlotAnimationType.Scatter2);
                    else if (type == SlotAnimationType.Scatter2)
                        AddAnimation(list, SlotAnimationType.Scatter1);
                }
            }
        }

        static void AddAnimation(List<SlotAnimationType> list, SlotAnimationType type)
        {
            // None is skipped, and each type is added once, in the order first met.
            if (type != SlotAnimationType.None && !list.Contains(type))
                list.Add(type);
        }
    }
}
