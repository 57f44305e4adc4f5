/*
 * Maps a slot animation type to a concrete SlotAnimation. The scatter and wild types each get a
 * SymbolMovieAnimation over their own sprite sheet with a given frame count and 15 fps. Every
 * other type falls back to a SymbolWinAnimation whose symbol is the type cast to SlotSymbol.
 */
using Microsoft.Xna.Framework;
using RENNONEX.Core.Interfaces;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Diagnostics;
using RENNONEX.Core.Logic;

namespace Aztec.Objects
{
	public class AnimationFactory
	{
		public static SlotAnimation CreateAnimation (SlotAnimationType type,IWidgetManager manager)
		{
			switch (type) {
				case SlotAnimationType.Scatter:
					// LoopAt 15 makes this looping movie restart from frame 15 instead of frame 0
					// once its first pass ends.
					return new SymbolMovieAnimation ("Games/Aztec/Symbols/animation_scatter", 30, 15, type) { LoopAt = 15 };
				case SlotAnimationType.Scatter1:
					return new SymbolMovieAnimation ("Games/Aztec/Symbols/animation_scatter1", 15, 15,type );
				case SlotAnimationType.Scatter2:
					return new SymbolMovieAnimation ("Games/Aztec/Symbols/animation_scatter2", 15, 15, type);
				case SlotAnimationType.Wild:
					return new SymbolMovieAnimation ("Games/Aztec/Symbols/animation_wild", 15, 15,type );
				case SlotAnimationType.Wild1:
					return new SymbolMovieAnimation ("Games/Aztec/Symbols/animation_wild_1", 30, 15,type );
				case SlotAnimationType.Wild2:
					return new SymbolMovieAnimation ("Games/Aztec/Symbols/animation_wild_2", 30, 15,type );
				default:
					// This relies on the remaining SlotAnimationType values having the same
					// integer values as the matching SlotSymbol members.
					return new SymbolWinAnimation ((Aztec.Logic.SlotSymbol)type,type );
			}
		}
	}
}
