/*
 * Runs the win presentation for a spin. The constructor builds one hidden WinLine per payline and
 * registers the named timers, and LoadContent then loads only the won lines. PlayAnimation
 * collects the won lines into drawList. Update first reveals them one by one during an intro
 * delay, then steps through them on "winline_duration", showing one at a time, and moves into loop
 * mode after the last one. PlayWinSound starts "winline_finished"; when that timer expires or
 * AbortAnimation is called, Update waits for "abort_wait" and then raises OnAnimationFinished.
 */
using System;
using System.Collections.Generic;
using Aztec.Interfaces;
using Aztec.Logic;
using Aztec.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Timer;
using RENNONEX.Core.Widgets;
using SpriteSheetRuntime;

namespace Aztec.Reels
{
	public class WinLines : Widget
	{
		const string timerName = "winline_duration";
		const string timerFinished = "winline_finished";

		private List<WinLine> items;
		private List<WinLine> drawList;

		private Slotmachine slotmachine;

		private List<Logic.PayLine> winLines;
		/// <summary>
		/// -1 means no line is currently shown; otherwise the value indexes both drawList and
		/// winLines.
		/// </summary>
		private int lineIndex = -1;
		private Logic.PayLines payLines;

		private SimpleTimer tmrDelay = new SimpleTimer();
		private SimpleTimer tmrLine = new SimpleTimer();

		private SlotAnimations slotAnimator;
		
		/// <summary>
		/// Show keeps one visibility flag per item here, so it covers at most 11 paylines.
		/// </summary>
		private bool[] saveValues = new bool[11];
		
		private bool active;
		private bool loop;
		private bool noLooping;
		private bool summary;
		private bool finished;
		private bool aborted;
		private bool abortFinished;

		/// <summary>
		/// Uses the same index as drawList, so GetWinLines is expected to list the won lines in the
		/// same order as the LineWon scan in PlayAnimation.
		/// </summary>
		public Logic.PayLine CurrentLine => (lineIndex >= 0)
			? winLines[lineIndex]
			: null;
		protected ITimerController Timers => manager.Timer;

		/// <summary>
		/// Each WinLine's constructor reads slotMachine; the slotmachine field is the parent cast
		/// to Slotmachine and is used by this class's own code.
		/// </summary>
		internal SpriteSheet sheetlines;
		internal Slotmachine slotMachine;

		public WinLines(IWidgetManager manager, IWidget parent, Logic.PayLines payLines, SlotAnimations slotAnimator,
			Slotmachine slotmachine)
			: base(manager, parent)
		{
			this.slotAnimator = slotAnimator;
			// Set before InitWinLines runs, because every WinLine constructor reads it.
			this.slotMachine = slotmachine;

			this.items = new List<WinLine>();
			this.drawList = new List<WinLine>();

			this.payLines = payLines;
			// The cast throws InvalidCastException if the parent is not a Slotmachine.
			this.slotmachine = (Slotmachine) parent;

			this.winSound = new WinSound(manager);

			Timers.AddTimer(timerName, TimeSpan.FromSeconds(1));
			Timers.AddTimer(timerFinished, TimeSpan.Zero);
			// The pause after a finish or an abort, before OnAnimationFinished is raised.
			Timers.AddTimer("abort_wait", TimeSpan.FromMilliseconds(400));

			InitWinLines(this.payLines, slotmachine.SlotLines);

			ManualLoading = true;
		}

		public bool Aborted => aborted;

		public override void Update(GameTime gameTime)
		{
			// Update and Draw do nothing while ThreadLoadingContent is running.
			if (isLoading)
				return;

			winSound.Update(gameTime);

			if (active)
			{
				tmrDelay.Update(gameTime);
				// Intro phase: while the delay timer runs, each 50 ms tick reveals the next hidden
				// line in drawList. Revealing the last one fades out the intro music, raises
				// OnIntroFinished and starts the win sound.
				if (tmrDelay.Enabled && !aborted)
				{
					tmrLine.Update(gameTime);
					if (!tmrLine.Enabled)
					{
						for (int i = 0; i < drawList.Count; i++)
						{
							if (drawList[i].Visible)
								continue;

							if (OnWinLineIntro != null)
							{
								OnWinLineIntro(this, new WinLineEventArgs(drawList[i].PayLine, false, false, i + 1));
							}
							drawList[i].Visible = true;
							tmrLine.Start(TimeSpan.FromMilliseconds(50));
							if (i != drawList.Count - 1)
								break;

							manager.SoundManager.FadeOutMusic(true, false, "winlines",
								TimeSpan.FromMilliseconds(200));
							if (OnIntroFinished != null)
							{
								OnIntroFinished(this, EventArgs.Empty);
							}
							PlayWinSound(false);
							break;
						}
					}
					return;
				}

				foreach (var item in drawList)
				{
					item.Update(gameTime);
				}

				// Once the finish timer fires or an abort is set, Update returns early on each
				// frame until abort_wait expires. It then raises OnAnimationFinished once, guarded
				// by abortFinished.
				if (Timers.CheckTimerState(timerFinished) || aborted)
				{
					if (abortFinished == false)
					{
						if (Timers.CheckTimer("abort_wait"))
						{
							if (aborted)
								Timers.SetTimerState(timerFinished);

							DoAnimationFinished();
							aborted = false;
							abortFinished = true;
						}
						return;
					}
				}

				// Each expiry of the line timer stops the previous line and advances to the next.
				// Running past the end resets lineIndex to -1, starts the first line and enters
				// loop mode.
				if (Timers.CheckTimer(timerName))
				{
					if (loop && noLooping)
						return;

					if (lineIndex - 1 >= 0)
					{
						drawList[lineIndex - 1].Stop();
					}

					lineIndex++;

					if (loop && (lineIndex >= drawList.Count))
					{
						lineIndex = -1;
					}

					if (lineIndex >= drawList.Count)
					{
						lineIndex--;

						lineIndex = -1;
						drawList[0].Start();
						loop = true;

						DoAnimationStartLoop();
					}
					if (active && lineIndex >= 0)
					{
						if (drawList.Count > 1 || !loop)
						{
							drawList[lineIndex].Start();
							UpdateAnimation(lineIndex);
						}
					}
				}
			}

			base.Update(gameTime);
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			if (isLoading)
				return;
			if (!active)
				return;

			// Draws every visible item, not only those in drawList, so lines restored by Show also
			// appear.
			for (int i = 0; i < items.Count; i++)
			{
				if (items[i].Visible)
					items[i].Draw(spriteBatch);
			}

			base.Draw(spriteBatch);
		}

		public override void LoadContent(ContentManager content)
		{
			if (CanLoadContent)
			{
				for (int i=0; i < payLines.Count; i++)
				{
					// Only won lines load their textures. items and payLines share indexes because
					// InitWinLines builds one item per payline, in order.
					if (payLines[i].LineWon)
						items[i].LoadContent(content);
				}
				// The long-sound flag uses the same 3000 ms threshold as PlayWinSound.
				winSound.LoadContent(content, Logic.WinLineHelper.WinAnimationDuration(payLines) >= 3000f || payLines.WinAlert,
					payLines.MaxWinCount > 4, payLines.ScatterWin, slotmachine.Feature, slotmachine.PayLines.WinAlert);

				sheetlines = content.Load<SpriteSheet>("Games/Aztec/Winlines/winlines");
			}
		}

		public override void UnLoadContent()
		{
			for (int i = 0; i < items.Count; i++)
			{
				items[i].UnLoadContent();
			}
			winSound.UnloadContent();
			sheetlines = null;

			base.UnLoadContent();
		}

		public void UpdateWinLines(Logic.PayLines payLines, List<SlotLine> slotLines)
		{
			InitWinLines(payLines, slotLines);
		}

		protected void InitWinLines(Logic.PayLines payLines, List<SlotLine> slotLines)
		{
			this.items.Clear();

			int i = 0;
			for (; i < payLines.Count; i++)
			{
				var item = new WinLine(manager, this, this, payLines[i], payLines, slotLines);
				item.Visible = false;
				this.items.Add(item);
			}
		}

		public void PlayAnimation(bool feature, bool delay)
		{
			if (active)
				return;

			// Reached only when no animation is active; a second call during a running animation
			// returns above.
			winLines = payLines.GetWinLines();

			drawList.Clear();
			for (int i = 0; i < payLines.Count; i++)
			{
				if (!payLines[i].LineWon)
					continue;

				drawList.Add(items[i]);
			}
			lineIndex = -1;

			active = true;
			loop = false;
			Visible = true;
			noLooping = false;
			summary = false;
			finished = false;
			aborted = false;
			abortFinished = false;

			if (!payLines.ScatterWin)
			{
				tmrDelay.Stop();

				if (delay)
				{
					// Example: three winning lines give an intro of 80 * 3 + 2000 = 2240 ms, and
					// the first line is revealed after 50 ms.
					tmrDelay.Start(TimeSpan.FromMilliseconds(80 * payLines.WinCount + 2000));
					tmrLine.Start(TimeSpan.FromMilliseconds(50));

					manager.SoundManager.PlayMusic("winlines", false);
				}
			}
			else
			{
				// Scatter wins skip the intro and go straight to the win sound.
				if (OnIntroFinished != null)
				{
					OnIntroFinished(this, EventArgs.Empty);
				}
				PlayWinSound(feature);
			}
		}

		public void PlayWinSound(bool feature)
		{
			float duration = Logic.WinLineHelper.WinAnimationDuration(payLines);

			// In a feature, the animation finishes at once, with no sound and no finish timer.
			if (feature)
			{
				DoAnimationFinished();
				aborted = false;
				abortFinished = true;
				return;
			}
			// Example: a 2500 ms win animation sets the finish timer to 3100 ms and does not count
			// as a long win sound.
			Timers.StartTimer(timerFinished, TimeSpan.FromMilliseconds(duration + 600));
			payLines.CalcTotalWin();
			winSound.PlayWinSound(duration, duration >= 3000, payLines.MaxWinCount > 4, payLines.ScatterWin, feature, payLines.WinAlert);
		}

		public void StopAnimation()
		{
			active = false;
			manager.Timer.StopTimer(timerName);

			for (int i=0; i < drawList.Count; i++)
			{
				if (drawList[i].Visible &&
					drawList[i].State != WidgetState.TransitionOff)
					drawList[i].Visible = false;
			}

			drawList.Clear();
			winSound.StopWinSound();

			// Content is unloaded here, so it must be loaded again before the next PlayAnimation.
			UnLoadContent();

			lineIndex = -1;
		}

		public void AbortAnimation(bool autostart)
		{
			if (!active)
				return;
			winSound.StopWinSound();
			aborted = true;
			abortFinished = false;
			// Without autostart, abort_wait is not started here, and Update's finish step waits on
			// that timer.
			if (autostart)
				Timers.StartTimer("abort_wait");
		}

		public event EventHandler<WinLineEventArgs> OnWinLineAnimation;
		public event EventHandler OnAnimationFinished;
		public event EventHandler OnAnimationStartLoop;
		public event EventHandler OnIntroFinished;
		public event EventHandler<WinLineEventArgs> OnWinLineIntro;

		private bool isLoading;
		private WinSound winSound;
		public void StartLoading()
		{
			// Loads on the calling thread; isLoading is set only for the length of that call.
			ThreadLoadingContent();
		}

		protected void ThreadLoadingContent()
		{
			isLoading = true;
			ContentManager content = manager.ContentByName("winanimation");

			ManualLoadContent(content);

			isLoading = false;
		}

		/// <summary>
		/// Show(false) saves each item's visibility and hides it. Show(true) brings back only the
		/// lines that were visible, and both calls set active to the value given.
		/// </summary>
		public void Show(bool value)
		{
			for (int i = 0; i < items.Count; i++)
			{
				if (!value)
				{
					saveValues[i] = items[i].Visible;
					items[i].Visible = false;
				}
				else
				{
					if (saveValues[i])
						items[i].Visible = true;
				}
			}

			active = value;
		}

		protected void UpdateAnimation(int index)
		{
			var lines = drawList.Count;

			for (int i = 0; i < lines; i++)
			{
				// Hides every drawn line except the one at lineIndex.
				if (i == lineIndex)
					continue;
				if (drawList[i].Visible)
					drawList[i].Visible = false;
			}
			var line = drawList[index];
			line.Visible = true;

			DoOnWinLineAnimation(winLines[index]);

			// Outside loop mode, the line timer is restarted at 1333 ms on every step.
			if (!loop)
			{
				if (!aborted && !abortFinished)
				{
					if (lineIndex == lines - 1)
						Timers.StartTimer(timerName, TimeSpan.FromMilliseconds(1333));
					else
						Timers.StartTimer(timerName, TimeSpan.FromMilliseconds(1333));
				}
				else
					Timers.StartTimer(timerName, TimeSpan.FromMilliseconds(1333));
			}
			else
			{
				// In loop mode, the first call only marks summary and resets lineIndex to -1
				// without restarting the line timer; later calls restart it at 1333 ms.
				if (!summary)
				{
					summary = true;
					lineIndex = -1;
				}
				else
					Timers.StartTimer(timerName, TimeSpan.FromMilliseconds(1333));
			}
			// Scatter lines have no path across the reels, so only regular lines animate their
			// symbols.
			if (!line.PayLine.Scatter)
				slotmachine.SlotAnimations.Animate(line.PayLine, false);
		}

		protected void DoOnWinLineAnimation(Logic.PayLine payLine)
		{
			if (OnWinLineAnimation != null)
			{
				OnWinLineAnimation(this, new WinLineEventArgs(payLine, loop, finished, 0));
			}
		}

		protected void DoAnimationFinished()
		{
			finished = true;
			if (OnAnimationFinished != null)
			{
				OnAnimationFinished(this, EventArgs.Empty);
			}
		}

		protected void DoAnimationStartLoop()
		{
			if (OnAnimationStartLoop != null)
			{
				OnAnimationStartLoop(this, EventArgs.Empty);
			}
		}
	}
}
