/*
 * Static lookup tables indexed by enum integer values. Asset names and frame counts are read at a
 * SlotAnimationType value plus one. symbolMap turns a winning SlotSymbol into the animation type
 * to play, with a second column for large wins. No bounds checks are made, so out-of-range values
 * throw IndexOutOfRangeException.
 */
using Aztec.Logic;

namespace Aztec.Objects
{
	public class AnimationHelper
	{
		static string[] names = new string[] {
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			""
		};
		
		/// <summary>
		/// Rows follow SlotSymbol order, column 0 is for a normal win and column 1 for a large win.
		/// In every row both columns hold the same type.
		/// </summary>
		static SlotAnimationType[,] symbolMap = new SlotAnimationType[,] {
			{ SlotAnimationType.Scatter, SlotAnimationType.Scatter },
			{ SlotAnimationType.Wild, SlotAnimationType.Wild },
			{ SlotAnimationType.Diamond, SlotAnimationType.Diamond},
			{ SlotAnimationType.Ring, SlotAnimationType.Ring},
			{ SlotAnimationType.Bar, SlotAnimationType.Bar},
			{ SlotAnimationType.Statue, SlotAnimationType.Statue},
			{ SlotAnimationType.Ace, SlotAnimationType.Ace},
			{ SlotAnimationType.King, SlotAnimationType.King},
			{ SlotAnimationType.Queen, SlotAnimationType.Queen},
			{ SlotAnimationType.Jack, SlotAnimationType.Jack},
			{ SlotAnimationType.Ten, SlotAnimationType.Ten},
			{ SlotAnimationType.Nine, SlotAnimationType.Nine},
			{ SlotAnimationType.Scatter1, SlotAnimationType.Scatter1},
			{ SlotAnimationType.Scatter2, SlotAnimationType.Scatter2},
			{ SlotAnimationType.Coins, SlotAnimationType.Coins},
			{ SlotAnimationType.None, SlotAnimationType.None},
			{ SlotAnimationType.None, SlotAnimationType.None},
			{ SlotAnimationType.None, SlotAnimationType.None},
			{ SlotAnimationType.None, SlotAnimationType.None},
			{ SlotAnimationType.None, SlotAnimationType.None},
	
		};
		
		static int[] frames = new int[] {
			0,
			15,
			15,
			15,
			15,
			15,
			15,
			15,
			15,
			15,
			15,
			15,
			15,
			15,
			15,
			15,
			15,
			15,
			15,
			15
		};
		
		public static string AnimationAssetName (SlotAnimationType type)
		{
			// The +1 shifts the lookup by one slot, so entry 0 belongs to the enum value numbered
			// -1.
			return names [(int)type+1];
		}

		public static int AnimationFrameCount (SlotAnimationType type)
		{
			return frames [(int)type+1];
		}
		
		public static SlotAnimationType WinPatternToType (SlotSymbol symbol, bool large)
		{
			return symbolMap [(int)symbol, large ? 1 : 0];
		}
		
		public static SlotAnimationType WinPatternToType (SlotSymbol symbol, int winCount)
		{
			// More than four matching symbols counts as large: a count of 5 picks column 1, and a
			// count of 4 picks column 0.
			return AnimationHelper.WinPatternToType (symbol, winCount > 4);
		}
	}
}
