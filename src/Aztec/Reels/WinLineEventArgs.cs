/*
 * Immutable event data from WinLines: the payline, the loop and finished flags, and the 1-based
 * intro reveal count, which is 0 outside the intro.
 */
using System;

namespace Aztec.Reels
{
	public class WinLineEventArgs : EventArgs
	{
		private Logic.PayLine payLine;
		private bool loop;
		private bool finished;
		private int introCount;

		public WinLineEventArgs(Logic.PayLine payLine, bool loop, bool finished, int introCount)
		{
			this.payLine = payLine;
			this.loop = loop;
			this.finished = finished;
			this.introCount = introCount;
		}

		public Logic.PayLine Line => payLine;

		public bool Loop => loop;

		public bool Finished => finished;

		public int IntroCount => introCount;

	}
}
