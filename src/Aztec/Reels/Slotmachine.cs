/*
 * Runs a slot game widget with five main reels and five mini reels, driving each spin through a
 * state machine in Update. Start works out the whole outcome before any reel moves: the raw stops,
 * a derived copy with moved wilds and mystery symbols, the win lines, the win tier and the total.
 * Update then moves through Starting, Spinning and Finished, on to the win-line intro or Animation
 * states, and back to Ready when the win lines report they have finished. Win-animation content
 * loads on a thread-pool worker, and volatile flags hold the main loop until that load is done.
 * Draw clips reel symbols to the reel windows with a stencil mask, and events report each stage to
 * the owning screen.
 */
using System;
using System.Threading;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;

using RENNONEX.Core;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.RNG;
using RENNONEX.Core.SpriteBatchExt;

using Aztec.Logic;
using Aztec.Objects;
using Aztec.GameScreens;
using Aztec.Core.Particles;

using SpriteSheetRuntime;

namespace Aztec.Reels
{
	public class Slotmachine : Widget
	{
		#region Sprite Sheets

		// the game board
		SpriteSheet gameBoard;

		// the images
		Texture2D header;
		Texture2D bonus_reels;
		Texture2D reels_winlines;

		TextureWidget gameBoardFeature;

		internal SpriteSheet sheetSymbols;

		#endregion

		/// <summary>
		/// Sized to Lines by Slots in Initialize, which must run before Start calls Generate with
		/// it.
		/// </summary>
		PARS parSheet = new PARS();

		// SlotLines
		List<SlotLine> slotLines;

		/// <summary>
		/// The raw stops the reels spin to. Start changes it with Prepare, MoveWilds and mystery
		/// set-up, and Update switches mini-reel wilds in it after the teasers.
		/// </summary>
		SlotMatrix stopValues;
		/// <summary>
		/// A fresh copy of the raw stops made each Start, with wilds moved, random mystery switched
		/// and the mystery symbol applied. Winnings, scatter count, teaser flags and spin timing
		/// all come from it.
		/// </summary>
		SlotMatrix stopValuesCalculated;
		/// <summary>
		/// Holds the stops of the last base-game spin only, so RestoreReels can bring the reels
		/// back to them after a feature.
		/// </summary>
		SlotMatrix oldStopValues;

		// pays
		PayLines payLines;
		/// <summary>
		/// Filled in Start by payLines.ToSlotMap, with one cell per reel and slot.
		/// </summary>
		int[,] animationMap;

		// the slotmachine state
		SlotMachineState slotState;

		// wingames
		WinLines winLines;
		/// <summary>
		/// Set in the Finished state when the spin has a win alert or a scatter win. When set, the
		/// intro and Animation states wait for the "animation_wait" timer.
		/// </summary>
		bool winalert;

		AnimationPlayer aniPlayer;
		SlotAnimations slotAnimations;
		SlotAnimationsOverlay slotAnimationsOverlay;
		/// <summary>
		/// Cleared by Start and Rewin and set once the Animation state has started its effects, so
		/// that start block runs only once per win.
		/// </summary>
		volatile bool animationStarted;

		bool stopped;
		bool feature;

		/// <summary>
		/// True from the moment the worker is queued until the worker finishes. While it is true,
		/// Update skips aniPlayer and winLines and stays in the Spinning state.
		/// </summary>
		volatile bool animationLoading;
		/// <summary>
		/// Marks that LoadSlotAnimations ran for this spin, even when there was nothing to load. It
		/// is reset when the state moves to Finished.
		/// </summary>
		volatile bool animationLoadingStarted;
		/// <summary>
		/// Only checked by UnloadWinAnimations, so content is unloaded only after a worker has
		/// finished loading it.
		/// </summary>
		volatile bool animationLoaded;
		bool winLineAnimation;

		Texture2D textureBlank;

		/// <summary>
		/// Set to 3 by Start. Once all reels have stopped, it is counted down one per Update before
		/// the animation load begins.
		/// </summary>
		int waitframes;
		/// <summary>
		/// Makes sure the reel-run sound is stopped only once per spin after the reels halt.
		/// </summary>
		bool reelrunstopped;
		/// <summary>
		/// Set by StartSlotAnimationByMap and cleared by StopSlotAnimation, so the teardown work
		/// there runs at most once per win.
		/// </summary>
		bool animationEnabled;
		bool canstop;

		string reelrunAsset = "reelrun";
		int totalWin;
		/// <summary>
		/// Taken from the calculated matrix in Start. It keeps its value into the feature, where
		/// the Feature setter uses it for the multiplier, and is set to 0 when the feature ends.
		/// </summary>
		int scatterCount;
		int spins;

		bool headerVisible = true;

		FeatureDialogbox dlgBox;
		/// <summary>
		/// Keeps the scatter reel-run music to one start per spin. Start clears it.
		/// </summary>
		bool scatterreelrun;

		internal bool showBonusHeader;

		// Mystery Symbol
		internal SlotSymbol mysterySymbol;
		BackgroundLight bkLight;

		// wild teaser
		SymbolExpandAnimation[] wildteaser = new SymbolExpandAnimation[5];
		/// <summary>
		/// One flag per main reel, set in Start from WildTransfer. Each flag is used once, after
		/// all five main reels have stopped.
		/// </summary>
		bool[] wildteaserFlags = new bool[5];

		CoinParticles coins;
		GlowParticles glows;
		ParticleFireWorks fireworks;
		WinShineAnimation winshine;

		WinTextAnimation wintext;

		#region StencilStates

		/// <summary>
		/// Both states are built in LoadContent. The mask writes 1 into the stencil buffer, and the
		/// texture state draws only where the stencil equals 1.
		/// </summary>
		DepthStencilState stencilMask;
		DepthStencilState stencilTexture;

		#endregion

		/// <summary>
		/// Gathers any number of teasers that fire in one frame into a single play of the teaser
		/// sound.
		/// </summary>
		bool wildteasertriggered;

		MysterAnimations mystery;
		/// <summary>
		/// Makes mystery.Start and the background light fade-in run once per spin. Start clears it.
		/// </summary>
		bool mysteryprepared;

		public List<SlotLine> SlotLines
		{
			get { return slotLines; }
		}

		public PayLines PayLines
		{
			get { return payLines; }
		}

		public RENNONEX.Objects.Player Player { get; set; }

		public bool Stopped
		{
			get { return stopped; }
		}

		public SlotMachineState SlotState
		{
			get { return slotState; }
		}

		public SlotAnimations SlotAnimations
		{
			get { return slotAnimations; }
		}

		public AnimationPlayer AnimationPlayer
		{
			get { return aniPlayer; }
		}

		public SlotMatrix StopValues
		{
			get { return stopValues; }
		}

		public SlotMatrix StopValuesCalculated
		{
			get { return stopValuesCalculated; }
		}

		public PARS PARSheet
		{
			get { return parSheet; }
		}

		public bool WinlineAnimation
		{
			get { return winLineAnimation; }
		}

		public bool AutoStart;

		public bool CanStop
		{
			get { return canstop; }
		}

		public int TotalWin
		{
			get { return totalWin; }
		}

		public bool Feature
		{
			get { return feature; }
			set
			{
				// Entering the feature sets spins to 0 and the multiplier from the scatter count
				// of the spin that triggered it, so it must be set after that spin's Start.
				// Leaving the feature sets scatterCount and the multiplier to 0. Both paths reset
				// moved wilds in the raw stops.
				feature = value;

				payLines.Feature = value;
				if (!value)
				{
					scatterCount = 0;
					payLines.Multiplier = 0;
				}
				else
				{
					spins = 0;
					payLines.Multiplier = OddsTable.FreeSpinsMultiplier(scatterCount);
				}
				stopValues.ResetMoveWilds();
			}
		}

		/// <summary>
		/// Start lowers this by one for every feature spin and does no bound check.
		/// </summary>
		public int FreeGames;

		public Aztec.Core.Particles.CoinParticles Coins
		{
			get { return coins; }
		}

		public Aztec.Core.Particles.GlowParticles Glows
		{
			get { return glows; }
		}

		public Aztec.Core.Particles.ParticleFireWorks Fireworks
		{
			get { return fireworks; }
		}

		public Aztec.Objects.WinShineAnimation Winshine
		{
			get { return winshine; }
		}

		public Aztec.Objects.FeatureDialogbox DialogBox
		{
			get { return dlgBox; }
		}

		public int ScatterCount
		{
			get { return scatterCount; }
		}

		/// <summary>
		/// While true, Update picks a new random ShakingValue on each axis from a -6 to 6 range
		/// every frame, and Draw fills the reel windows black.
		/// </summary>
		public bool Shaking;
		public Vector2 ShakingValue;

		public bool AnimationAborted
		{
			get { return winLines.Aborted; }
		}

		public SpriteSheetRuntime.SpriteSheet SheetSymbols
		{
			get { return sheetSymbols; }
		}

		#region Events

		public event EventHandler<WinLineEventArgs> OnLineWin;
		public event EventHandler<WinLineEventArgs> OnLineIntro;

		public event EventHandler OnFinished;
		public event EventHandler OnWin;
		public event EventHandler OnStartWinning;
		public event EventHandler AfterWin;
		public event EventHandler OnWinAlert;
		public event EventHandler OnStopAnimation;
		public event EventHandler OnStopWinAnimation;
		public event EventHandler OnIntroFinished;

		#endregion

		public Slotmachine(IWidgetManager manager, IWidget parent)
			: base(manager, parent)
		{
			// The reels must exist before slotAnimations and winLines are built, because both
			// receive the reel list.
			this.slotLines = new List<SlotLine>();

			this.InitLines();
			this.stopValues = new SlotMatrix();
			this.oldStopValues = new SlotMatrix();
			this.payLines = new PayLines();
			this.animationMap = new int[SlotMatrix.Lines, SlotMatrix.Slots];

			aniPlayer = new AnimationPlayer(manager, this);
			aniPlayer.Visible = true;

			slotAnimations = new SlotAnimations(manager, this, aniPlayer, slotLines, this);
			slotAnimations.Visible = true;

			slotAnimationsOverlay = new SlotAnimationsOverlay(manager, this, slotAnimations);
			slotAnimationsOverlay.Visible = true;

			// Starts hidden. Its events drive the intro, per-line wins, the loop start and the
			// final return to Ready.
			this.winLines = new WinLines(manager, this, payLines, slotAnimations, this);
			this.winLines.Visible = false;
			this.winLines.OnWinLineAnimation += DoOnWinLineAnimation;
			this.winLines.OnAnimationFinished += DoOnWinLinesAnimationFinished;
			this.winLines.OnAnimationStartLoop += DoOnWinLinesAnimationLoopStart;
			this.winLines.OnIntroFinished += WinLines_OnIntroFinished;
			this.winLines.OnWinLineIntro += WinLines_OnWinLineIntro;

			coins = new Aztec.Core.Particles.CoinParticles(manager, this);
			coins.Visible = false;

			glows = new Aztec.Core.Particles.GlowParticles(manager, this);
			glows.Visible = false;

			fireworks = new ParticleFireWorks(manager, this);

			this.winshine = new WinShineAnimation(manager, this);
			this.winshine.Visible = false;
			this.winshine.Position = new Vector2(368f, 650f);

			gameBoardFeature = new TextureWidget(manager, this);
			gameBoardFeature.TextureName = "Games/Aztec/Backgrounds/background_feature";
			gameBoardFeature.FullScreen = true;
			gameBoardFeature.BatchDraw = false;
			gameBoardFeature.ManualLoading = true;
			gameBoardFeature.Visible = false;

			this.dlgBox = new FeatureDialogbox(manager, this);
			this.dlgBox.Visible = false;

			this.wintext = new WinTextAnimation(manager, this);
			this.wintext.Visible = false;
			this.wintext.Position = new Vector2(228f, 30f);

			// Teaser index i belongs to main reel i; when it finishes, the handler switches the
			// wild on mini reel i + 5.
			for (int index = this.wildteaser.GetLowerBound(0); index <= this.wildteaser.GetUpperBound(0); index++)
			{
				this.wildteaser[index] = new SymbolExpandAnimation(manager, this, this, index);
				this.wildteaser[index].OnFinished += Slotmachine_OnWildTeaserFinished;
			}

			mystery = new MysterAnimations(manager, this, this);
			mystery.OnFinished += Mystery_OnFinished;

			bkLight = new BackgroundLight(manager, this);
			bkLight.Visible = false;
		}

		/// <summary>
		/// Fades out the background light. If the player has pressed Stop, it also ends the mystery
		/// at once, because the Spinning branch waits while a stopped spin still shows the light.
		/// </summary>
		void Mystery_OnFinished(object sender, EventArgs e)
		{
			if (bkLight.Visible) bkLight.FadeOutTransition(TimeSpan.FromMilliseconds(200.0));
			if (this.stopped) this.mystery.Stop();
		}

		void WinLines_OnWinLineIntro(object sender, WinLineEventArgs e)
		{
			if (this.OnLineIntro != null)
				this.OnLineIntro(this, e);
		}

		public void ShowHeader(bool value)
		{
			this.headerVisible = value;
		}

		/// <summary>
		/// Runs after the per-line intro. It moves to Animation, restarts "animation_wait" at 200
		/// ms and, because force is true, animates every winning cell rather than only scatters.
		/// The header stays visible only for scatter wins or wins without an alert.
		/// </summary>
		void WinLines_OnIntroFinished(object sender, EventArgs e)
		{
			if (this.OnIntroFinished != null)
				this.OnIntroFinished(this, EventArgs.Empty);

			this.slotState = SlotMachineState.Animation;
			this.manager.Timer.ResetTimerState("animation_wait");
			this.manager.Timer.StartTimer("animation_wait", TimeSpan.FromMilliseconds(200.0));

			this.StartSlotAnimationByMap(true);

			ShowHeader(this.payLines.ScatterWin || !this.payLines.WinAlert);
		}

		void Slotmachine_OnWildTeaserFinished(object sender, EventArgs e)
		{
			// Finds which teaser raised the event, then switches the wild on the mini reel that
			// sits five places after its column.
			for (int index = 0; index < 5; index++)
			{
				if (this.wildteaser[index] == sender)
				{
					this.SlotLines[index + 5].SwitchWild();

					break;
				}
			}
		}

		public override void Initialize()
		{
			parSheet.Initialize(SlotMatrix.Lines, SlotMatrix.Slots);

			// These timers must be registered here before Update checks or restarts them by name.
			// The durations set here are replaced by the explicit ones passed to StartTimer later.
			this.manager.Timer.AddTimer("finished_wait", TimeSpan.FromMilliseconds(320.0));
			this.manager.Timer.AddTimer("animation_wait", TimeSpan.FromSeconds(2.0));
			this.manager.Timer.AddTimer("animation_delay", TimeSpan.FromMilliseconds(500.0));

			foreach (SlotLine line in this.slotLines)
				line.Initialize();

			base.Initialize();
		}

		public override void LoadContent(ContentManager content)
		{
			sheetSymbols = content.Load<SpriteSheetRuntime.SpriteSheet>("Games/Aztec/Symbols/symbols");

			foreach (SlotLine line in this.slotLines)
				line.LoadContent(content);

			aniPlayer.LoadAll();

			textureBlank = content.Load<Texture2D>("Core/Textures/blank");

			gameBoard = content.Load<SpriteSheetRuntime.SpriteSheet>("Games/Aztec/Backgrounds/background");

			header = content.Load<Texture2D>("Games/Aztec/Textures/header");

			reels_winlines = content.Load<Texture2D>("Games/Aztec/Textures/reelwinlines");

			// The stencil states depend on the graphics device and are created here; UnLoadContent
			// disposes them.
			this.InitRenderStateObjects();

			mystery.LoadContent(content);
			bkLight.LoadContent(content);

			base.LoadContent(content);
		}

		public override void UnLoadContent()
		{
			gameBoard = null;
			header = null;
			textureBlank = null;
			sheetSymbols = null;
			reels_winlines = null;

			foreach (SlotLine line in this.slotLines)
				line.UnLoadContent();

			slotAnimations.UnLoadContent();

			aniPlayer.UnLoadContent();

			this.ReleaseRenderStateObjects();

			mystery.UnLoadContent();
			bkLight.UnLoadContent();
		}

		public void ShowFeatureBackground(bool value)
		{
			gameBoardFeature.Visible = value;
		}

		public override void Update(GameTime gameTime)
		{
			dlgBox.Update(gameTime);

			this.wintext.Update(gameTime);
			mystery.Update(gameTime);
			bkLight.Update(gameTime);

			foreach (SymbolExpandAnimation anim in this.wildteaser)
				anim.Update(gameTime);

			gameBoardFeature.Update(gameTime);

			foreach (SlotLine line in this.slotLines)
				line.Update(gameTime);

			// While the worker thread is loading, the animation player and win lines are not
			// updated, so they never run on partly loaded content.
			if (!animationLoading)
			{
				aniPlayer.Update(gameTime);
				winLines.Update(gameTime);
			}

			if (Shaking)
			{
				ShakingValue = new Vector2(CasinoRNG.GetNumberRange(-6, 6), CasinoRNG.GetNumberRange(-6, 6));
			}

			// Start moves into Starting, and StartSlotsSpinning moves on to Spinning in the same
			// frame.
			if (slotState == SlotMachineState.Starting)
			{
				StartSlotsSpinning();
			}

			if (slotState == SlotMachineState.Spinning)
			{
				// This first check covers only the five main reels, so teasers and the mystery can
				// begin while the mini reels still spin.
				bool running = false;
				for (int i = 0; i < 5; i++)
				{
					if (!slotLines[i].Stopped)
					{
						running = true;

						break;
					}
				}

				if (!running)
				{
					for (int i = 0; i < 5; i++)
					{
						if (wildteaserFlags[i])
						{
							wildteaser[i].Start(TimeSpan.FromMilliseconds(400.0));
							wildteaserFlags[i] = false;

							// Marks the matching mini reel's wild in the raw stops to agree with
							// the teaser.
							stopValues.SwitchWild(i + 5);

							wildteasertriggered = true;
						}
					}

					if (wildteasertriggered)
					{
						manager.SoundManager.PlayMusic("wildteaser", false);
						wildteasertriggered = false;
					}

					if (!mysteryprepared)
					{
						mystery.Start();

						mysteryprepared = true;

						if (mystery.Enabled)
							bkLight.FadeInTransition(TimeSpan.FromMilliseconds(400.0));
					}

					// This repeats every frame after the main reels stop, for as long as the state
					// stays Spinning.
					stopValues.MysterySymbol = mysterySymbol;
					stopValues.PrepareMystery();
				}

				// This second check covers all ten reels before loading and the Finished state are
				// allowed.
				running = false;
				foreach (SlotLine line in this.slotLines)
				{
					if (!line.Stopped)
					{
						running = true;
						break;
					}
				}

				if (!running)
				{
					// start loading the animations as early as possible

					if (!this.reelrunstopped)
					{
						this.StopReelRunSound();
						this.reelrunstopped = true;
					}

					if (!animationLoadingStarted)
					{
						if (waitframes > 0)
						{
							waitframes--;
							// Returning here also skips the later states and base.Update for this
							// frame.
							return;
						}

						// This sets animationLoadingStarted even when there are no wins, so the
						// next frame takes the else branch.
						LoadSlotAnimations();
					}
					else
					{
						if (animationLoading)
							return;

						// After a manual stop, this waits until the mystery light has faded out
						// before finishing.
						if (stopped && mystery.Enabled && bkLight.Visible)
							return;

						slotState = SlotMachineState.Finished;
						// Reset here so the next spin, or a Rewin, runs the load path again.
						animationLoadingStarted = false;

						StartMystery();

						foreach (SlotLine line in this.slotLines)
						{
							line.wildmove.Stop();
							line.wildmoving = false;
						}

						if (mystery.Enabled)
							mystery.Stop();

						// Sets the pause before results. A mystery spin waits 1000 ms; a win waits
						// 620 ms with three or more scatters, otherwise 420 ms; no win waits 520
						// ms in the feature and 320 ms in the base game.
						if (stopValues.Mystery)
						{
							this.manager.Timer.StartTimer("finished_wait", TimeSpan.FromMilliseconds(1000.0));
						}
						else
						{

							if (this.payLines.WinCount > 0)
							{
								if (scatterCount >= 3)
								{
									this.manager.Timer.StartTimer("finished_wait", TimeSpan.FromMilliseconds(620.0));
								}
								else
								{
									this.manager.Timer.StartTimer("finished_wait", TimeSpan.FromMilliseconds(420.0));
								}
							}
							else
							{
								if (this.Feature)
									this.manager.Timer.StartTimer("finished_wait", TimeSpan.FromMilliseconds(520.0));
								else
									this.manager.Timer.StartTimer("finished_wait", TimeSpan.FromMilliseconds(320.0));
							}
						}
					}
				}
			}

			if (slotState == SlotMachineState.Finished)
			{
				// Each of these checks holds the Finished state until wild transfers, reel
				// mysteries, the mystery animation and the background light have all ended.
				if (WildTransfering)
					return;

				if (Mystery)
					return;

				if (mystery.Enabled)
					return;

				if (bkLight.Visible)
					return;

				if (this.manager.Timer.CheckTimerState("finished_wait"))
				{
					if (this.payLines.WinCount != 0)
					{
						this.DoWin();

						// With force false, only cells of type Scatter animate now; the line
						// symbols follow after the intro.
						StartSlotAnimationByMap(false);

						// prepare the animation state
						if (this.payLines.ScatterWin)
							this.slotState = SlotMachineState.Animation;
						else
							this.slotState = SlotMachineState.WinlineIntroStart;

						this.winalert = this.payLines.WinAlert || this.payLines.ScatterWin;
						if (this.winalert)
						{
							// Shaking is only turned on when there are at most two scatters. The
							// 1800 ms "animation_wait" timer then holds the next state.
							Shaking = this.scatterCount <= 2;
							this.manager.SoundManager.PlaySound("winalert", false);
							this.manager.Timer.StartTimer("animation_wait", TimeSpan.FromMilliseconds(1800.0));

							this.DoWinAlert();
						}
					}
					else
						// no wins, finish the animation
						DoOnWinLinesAnimationFinished(this, EventArgs.Empty);
				}
			}

			if (slotState == SlotMachineState.WinlineIntroStart)
			{
				if (!winalert || this.manager.Timer.CheckTimerState("animation_wait"))
				{
					if (!this.animationStarted)
					{
						// play the animation
						if (this.feature)
							this.manager.SoundManager.StopSong(ref ((GameScreen)this.Parent).loop_Position);

						winLines.PlayAnimation(this.feature, true);
						slotState = SlotMachineState.WinlineIntro;

						Shaking = false;
					}
				}
			}

			if (this.slotState == SlotMachineState.Animation)
			{
				if (!winalert || this.manager.Timer.CheckTimerState("animation_wait"))
				{
					// start the animation
					if (!this.animationStarted)
					{
						Shaking = false;

						// The big-win effects run only for an alert that is not a scatter win. For
						// scatter wins, the win lines start here instead, since their intro state
						// was skipped.
						if (winalert && !payLines.ScatterWin)
						{
							this.wintext.Start();

							coins.Start();
							glows.Start();
							fireworks.StartWin();
							winshine.Start();
						}

						if (payLines.ScatterWin)
							this.winLines.PlayAnimation(this.feature, payLines.WinCount > 1);
						this.animationStarted = true;
						this.DoOnStartWinning();

						// The player may stop the win display only once the win animation has
						// started.
						this.canstop = true;
					}
				}
			}
			base.Update(gameTime);
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			// draw the background, payband & the reels

			spriteBatch.Begin();
			try
			{
				// Frame 0 of the background sheet is stretched over the whole screen; frames 1 and
				// 2 are placed at fixed pixel positions below.
				spriteBatch.Draw(this.gameBoard.Texture, this.manager.ScreenRect, this.gameBoard.SourceRectangle(0), FadeColor);

				if (this.gameBoardFeature.Visible)
					gameBoardFeature.Draw(spriteBatch);

				// left
				spriteBatch.Draw(this.reels_winlines, new Vector2(105f, 473f), new Rectangle(0, 0, this.reels_winlines.Width / 2, this.reels_winlines.Height), FadeColor);

				// right
				spriteBatch.Draw(this.reels_winlines, new Vector2(1190f, 473f), new Rectangle(this.reels_winlines.Width / 2, 0, this.reels_winlines.Width / 2, this.reels_winlines.Height), FadeColor);

				// winline wings + credit panel
				spriteBatch.Draw(this.gameBoard.Texture, new Vector2(174f, 218f), this.gameBoard.SourceRectangle(1), FadeColor);

				// right pipe
				spriteBatch.Draw(this.gameBoard.Texture, new Vector2(1260f, 5f), this.gameBoard.SourceRectangle(2), FadeColor);

				// header
				if (this.headerVisible)
				{
					// The bonus header is shown only in the feature, when flagged, once
					// LoadFeatureContent has loaded the texture, and while the feature background
					// is visible; otherwise the normal header is drawn.
					if (this.feature && this.showBonusHeader && this.bonus_reels != null && this.gameBoardFeature.Visible)
						spriteBatch.Draw(this.bonus_reels, new Vector2(796f, 178f), FadeColor);
					else
						spriteBatch.Draw(this.header, new Vector2(424f, 2f), FadeColor);
				}

			}
			finally
			{
				spriteBatch.End();
			}

			if (this.Shaking)
			{
				spriteBatch.Begin();
				try
				{
					// black background for reel animations
					for (int i = 0; i < slotLines.Count; i++)
					{
						Rectangle rect = new Rectangle(
							SlotLines[i].SlotX,
							SlotLines[i].SlotY(0),
							ReelInfo.ScaledWidth(i + 1),
							ReelInfo.ScaledHeight(i + 1) * SlotMatrix.Rows(i));

					 spriteBatch.Draw(textureBlank, rect, Color.Black);
					}
				}
				finally
				{
					spriteBatch.End();
				}
			}

			// create stencil mask
			spriteBatch.Begin(SpriteSortMode.Deferred, null, null, stencilMask, null);
			try
			{
				for (int i = 0; i < slotLines.Count; i++)
				{
					// Each window is the reel's top-left slot position, its scaled width, and its
					// scaled slot height times its row count. ReelInfo takes 1-based indexes, so
					// reel i uses i + 1.
					Rectangle rect = new Rectangle(
						SlotLines[i].SlotX,
						SlotLines[i].SlotY(0),
						ReelInfo.ScaledWidth(i + 1),
						ReelInfo.ScaledHeight(i + 1) * SlotMatrix.Rows(i));

					spriteBatch.Draw(textureBlank, rect, Color.Transparent);
				}
			}
			finally
			{
				spriteBatch.End();
			}

			// the reel slots
			spriteBatch.Begin(SpriteSortMode.Deferred, null, null, stencilTexture, null);
			try
			{
				foreach (SlotLine line in this.slotLines)
					line.Draw(spriteBatch, false);
			}
			finally
			{
				spriteBatch.End();
			}

			// The second reel pass and the lights use the same clipping.
			spriteBatch.Begin(SpriteSortMode.Deferred, null, null, stencilTexture, null);
			try
			{
				foreach (SlotLine line in this.slotLines)
					line.Draw(spriteBatch, true);

				foreach (SlotLine line in this.slotLines)
					line.DrawLight(spriteBatch, false);

			}
			finally
			{
				spriteBatch.End();
			}

			// draw scatter
			spriteBatch.Begin();
			try
			{
				foreach (SlotLine line in this.slotLines)
					line.DrawScatter(spriteBatch);
			}
			finally
			{
				spriteBatch.End();
			}

			// No batch is open when the scatter reel-run effect is drawn.
			foreach (SlotLine line in this.slotLines)
				line.DrawScatterReelRun(spriteBatch);

			// the winlines
			if (this.winLines.Visible)
			{
				this.winLines.Draw(spriteBatch);
			}

			slotAnimations.DrawOverlay(spriteBatch);

			foreach (SlotLine line in this.slotLines)
				line.wildmove.Draw(spriteBatch);

			if (bkLight.Visible)
				bkLight.Draw(spriteBatch);

			mystery.Draw(spriteBatch);

			foreach (SymbolExpandAnimation anim in this.wildteaser)
				anim.Draw(spriteBatch);

			wintext.Draw(spriteBatch); 

			if (dlgBox.Visible)
				dlgBox.Draw(spriteBatch);
		}

		public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
		{
			base.HandleInput(touchState, gestures);
		}

		public override void FadeInTransition(TimeSpan time)
		{
			foreach (SlotLine line in this.slotLines)
				line.FadeInTransition(time);

			base.FadeInTransition(time);
		}

		public override void FadeOutTransition(TimeSpan time)
		{
			foreach (SlotLine line in this.slotLines)
				line.FadeOutTransition(time);

			base.FadeOutTransition(time);
		}

		protected override void DoInitWidget()
		{
			base.DoInitWidget();
		}

		protected void InitLines()
		{
			// Main reels sit on a row at y 229 starting at x 185. Each next x adds the reel's
			// scaled width plus an 18-pixel gap scaled by ReelInfo.Scale with the 1-based index.
			// The order of adding reels fixes their index, which the teaser mapping relies on.
			int x = 185;

			for (int i = 0; i < 5; i++)
			{
				int y = 229;

				// the slot line
				SlotLine line = new SlotLine(this.manager, this, i);
				line.Position = new Vector2(x, y) + ReelInfo.ReelOffset;
				line.Visible = false;
				line.OnStop += DoOnSlotStop;

				this.slotLines.Add(line);

				// next slotline x position
				x += (int)(ReelInfo.ScaledWidth(i + 1) + 18f * ReelInfo.Scale(i + 1));
			}

			// the mini reels
			x = 1267;

			for (int i = 5; i < 10; i++)
			{
				int y = 12;

				// the slot line
				SlotLine line = new SlotLine(this.manager, this, i);
				line.Position = new Vector2(x, y) + ReelInfo.ReelOffset;
				line.Visible = false;
				line.OnStop += DoOnSlotStop;

				this.slotLines.Add(line);

				// next slotline x position
				x += (int)(ReelInfo.ScaledWidth(i + 1) + 18f * ReelInfo.Scale(i + 1));
			}
		}

		protected void UnloadWinAnimations()
		{
			// only unloading when the win animation is loaded!
			if (this.animationLoaded)
			{
				// stop the animations
				winLines.StopAnimation();
				this.StopSlotAnimation();

				// unload the animations
				this.manager.ContentByName("winanimation").Unload();
				GC.Collect();
			}
		}

		public void Start()
		{
			mysteryprepared = false;

			this.scatterreelrun = false;
			this.canstop = false;

			// A call in any state other than Ready does nothing, apart from resetting the mystery,
			// scatter-sound and can-stop flags above.
			if (this.slotState == SlotMachineState.Ready)
			{
				this.payLines.Einsatz = this.Player.Logic.Einsatz;
				this.waitframes = 3; // wait 3 frames before start animation loading

				this.payLines.Einsatz = this.Player.Logic.Einsatz;
				// The raw stops are generated for the current mode, then prepared, their wilds
				// moved, and a random mystery set up, in this order, before the calculated copy is
				// taken.
				this.stopValues.Generate(this.PARSheet, this.feature);
				this.stopValues.Prepare(false);
				this.stopValues.MoveWilds(false);
				this.stopValues.PrepareRandomMystery();

				// A new matrix is made each spin, and the second MoveWilds and Prepare pass run
				// with true on the copy only.
				this.stopValuesCalculated = new SlotMatrix();
				this.stopValues.CopyTo(this.stopValuesCalculated);
				this.stopValuesCalculated.MoveWilds(true);
				this.stopValuesCalculated.Prepare(true);

				this.stopValuesCalculated.SwitchRandomMystery();

				// Scatter symbols are rerolled, so the mystery symbol is never a scatter.
				do
				{
					mysterySymbol = (SlotSymbol)CasinoRNG.GetNumber(1, 15);
				} while (mysterySymbol == SlotSymbol.Scatter1 || mysterySymbol == SlotSymbol.Scatter2);
				this.stopValuesCalculated.MysterySymbol = mysterySymbol;

				this.stopValuesCalculated.PrepareMystery();

				for (int col = 0; col < 5; col++)
					this.wildteaserFlags[col] = this.stopValuesCalculated.WildTransfer(col);
				wildteasertriggered = false;


				if (!this.feature)
					this.stopValues.CopyTo(this.oldStopValues);

				this.scatterCount = this.stopValuesCalculated.ScatterCount;

				this.payLines.CalculateWinning(this.stopValuesCalculated);

				int winTotal = this.PayLines.CalcTotalWin();

				// Sets the win tier from the win-to-bet ratio, with strict bounds. For a bet of
				// 10, a win of 300 gives 30 and stays BigWin, 400 gives SuperBigWin, and 600 gives
				// MegaBigWin. Float division by a zero bet does not throw.
				float mult = (float)winTotal / (float)this.Player.Logic.Einsatz;
				this.wintext.WinType = WinTextType.BigWin;
				if (mult > 50f)
					this.wintext.WinType = WinTextType.MegaBigWin;
				else if (mult > 30f)
					this.wintext.WinType = WinTextType.SuperBigWin;

				// The feature adds each spin to the running total, while a base-game spin replaces
				// it.
				if (this.feature)
					this.totalWin += winTotal;
				else
					this.totalWin = winTotal;

				this.payLines.ToSlotMap(ref this.animationMap, feature);

				this.slotState = SlotMachineState.Starting;
				this.animationStarted = false;
				this.stopped = false;
				this.reelrunstopped = false;

				if (this.feature)
					this.FreeGames -= 1;

				Player.ActionUpdateFreispiele();
			}
		}

		public void Stop()
		{
			// Only acts once per spin while the reels are spinning. The stopped flag it sets is
			// later read by the Spinning branch and by Mystery_OnFinished.
			if (this.slotState == SlotMachineState.Spinning)
			{
				if (!this.stopped)
				{
					foreach (SlotLine line in this.slotLines)
						line.Stop();

					this.stopped = true;
					this.StopReelRunSound();

					this.manager.SoundManager.StopMusic("scatterreelrun");
					this.manager.SoundManager.PlaySound("reelstop", false);
				}
			}
		}

		protected void StartSlotsSpinning()
		{
			// Works out a start value for each reel and passes it to Spin, using the calculated
			// matrix while the reels spin to the raw stops. With no scatters, moved wilds or
			// mystery, the reels get 1 through 10 in order. A reel with a moved wild does not
			// advance the value, so the next reel shares it.
			int start = 1;
			bool delayed = false;

			SlotMatrix values = stopValuesCalculated;

			for (int i = 0; i < this.SlotLines.Count; i++)
			{
				this.slotLines[i].Spin(this.stopValues, start, delayed);

				if (i == 4)
				{
					// After the last main reel, four is added for each random mystery.
					int count = values.RandomMysterCount;
					if (count > 0)
						start += 4 * count;
				}

				if (!delayed)
				{
					if (i < this.slotLines.Count - 1)
					{
						if (i == 4 && values.ScatterCountToLine(i) > 2)
						{
							// With more than two scatters up to the last main reel, the value does
							// not advance, and continue also skips the scatter delay check below
							// for that reel.
							continue;
						}
						else
						{
							if (!values.WildMoved(i))
								start++;
						}
					}
				}
				else
				{
					// A delayed reel clears the flag and then advances by one, except for reel 4.
					delayed = false;
					if (i < this.slotLines.Count - 1)
					{
						if (i != 4)
							start += 1;
					}
				}

				// After reels 3, 4, 6 or 8, two scatters so far delay the next reel by 2 (by 3
				// after reel 4), unless that reel has a wild transfer or a moved wild.
				if (i == 3 || i == 4 || i == 6 || i == 8)
				{
					if (values.ScatterCountToLine(i) >= 2 && !values.WildTransfer(i + 1) && !values.WildMoved(i + 1))
					{
						if (i == 4 && values.ScatterCountToLine(i) >= 2)
							start += 3;
						else
							start += 2;

						delayed = true;
					}
				}
			}

			this.slotState = SlotMachineState.Spinning;
			this.PlaySoundReelRun();
		}
		public void LoadSlotAnimations()
		{
			// With no wins, only this flag is set, and Update moves on next frame without waiting.
			this.animationLoadingStarted = true;

			// is there an animation to load?
			if (this.payLines.WinCount > 0)
			{
				this.animationLoaded = false;
				// These flags are set before queuing the worker so the next Update already sees
				// that loading is in progress.
				this.animationLoading = true;
				this.manager.InGameLoading = true;

				ThreadPool.QueueUserWorkItem(new WaitCallback(this.ThreadLoadContent));
			}
		}
		/// <summary>
		/// Runs on a thread-pool thread. The big-win effects are loaded only when there is a win
		/// alert. The flags are cleared last, so the main loop waits until every load has returned.
		/// </summary>
		protected void ThreadLoadContent(object stateInfo)
		{
			if (payLines.WinAlert)
			{
				wintext.ManualLoadContent(this.manager.ContentByName("winanimation"));
				coins.ManualLoadContent(this.manager.ContentByName("winanimation"));
				glows.ManualLoadContent(this.manager.ContentByName("winanimation"));
				fireworks.ManualLoadContent(this.manager.ContentByName("winanimation"));
				winshine.ManualLoadContent(this.manager.ContentByName("winanimation"));
			}

			aniPlayer.AddFromPayLines(this.payLines, this);
			aniPlayer.StartLoading();

			winLines.StartLoading();

			this.animationLoaded = true;
			this.animationLoading = false;
			this.manager.InGameLoading = false;
		}
		public void StartSlotAnimationByMap(bool force)
		{
			int[,] map = new int[SlotMatrix.Lines, SlotMatrix.Slots];
			// Scatter-style mapping is used when more than two scatters landed or the feature is
			// on.
			this.payLines.ToAnimationMap(ref map, scatterCount > 2 || feature);

			for (int col = map.GetLowerBound(0); col <= map.GetUpperBound(0); col++)
			{
				for (int row = map.GetLowerBound(1); row <= map.GetUpperBound(1); row++)
				{
					if (map[col, row] != 0)
					{
						SlotAnimationType type = AnimationHelper.WinPatternToType(stopValues.GetValues(col, row), false);

						// Without force, only cells of type Scatter animate. Two-cell symbols also
						// animate their partner: Scatter1 and Wild1 pair with the slot below,
						// Scatter2 and Wild2 with the slot above, if that slot is inside the reel.
						if ((type == SlotAnimationType.Scatter || force) && type != SlotAnimationType.None)
						{
							// The last argument is true when the map cell holds a value above 1.
							slotAnimations.Animate(col, row, type, false, map[col, row] > 1);

							slotLines[col].SetAnimation(row, true);

							if (type == SlotAnimationType.Scatter1)
							{
								if (row + 1 < SlotMatrix.Slots)
								{
									slotAnimations.Animate(col, row + 1, SlotAnimationType.Scatter2, false, false);
									slotLines[col].SetAnimation(row + 1, true);
								}
							}
							else if (type == SlotAnimationType.Scatter2)
							{
								if (row - 1 > -1)
								{
									slotAnimations.Animate(col, row - 1, SlotAnimationType.Scatter1, false, false);
									slotLines[col].SetAnimation(row - 1, true);
								}
							}
							else if (type == SlotAnimationType.Wild1)
							{
								if (row + 1 < SlotMatrix.Slots)
								{
									slotAnimations.Animate(col, row + 1, SlotAnimationType.Wild2, false, false);
									slotLines[col].SetAnimation(row + 1, true);
								}
							}
							else if (type == SlotAnimationType.Wild2)
							{
								if (row - 1 > -1)
								{
									slotAnimations.Animate(col, row - 1, SlotAnimationType.Wild1, false, false);
									slotLines[col].SetAnimation(row - 1, true);
								}
							}
						}
					}
				}
			}

			this.slotAnimations.Enabled = true;
			this.animationEnabled = true;
		}

		/// <summary>
		/// Lights the slots that are part of any win and darkens every other slot.
		/// </summary>
		public void SwitchLightByMap()
		{
			int[,] map = new int[SlotMatrix.Lines, SlotMatrix.Slots];
			this.payLines.ToAnimationMap(ref map, this.feature);

			for (int xx = map.GetLowerBound(0); xx <= map.GetUpperBound(0); xx++)
				for (int yy = map.GetLowerBound(1); yy <= map.GetUpperBound(1); yy++)
					this.slotLines[xx].SwitchLight(yy, map[xx, yy] != 0);
		}

		/// <summary>
		/// Like SwitchLightByMap, but for one pay line, so only that line's slots stay lit.
		/// </summary>
		public void SwitchLightByLine(Aztec.Logic.PayLine line, bool feature)
		{
			int[,] map = new int[SlotMatrix.Lines, SlotMatrix.Slots];
			line.ToAnimationMap(ref map, true, feature);

			for (int xx = map.GetLowerBound(0); xx <= map.GetUpperBound(0); xx++)
				for (int yy = map.GetLowerBound(1); yy <= map.GetUpperBound(1); yy++)
					this.slotLines[xx].SwitchLight(yy, map[xx, yy] != 0);
		}

		public void StopWinLineAnimation()
		{
			winLines.StopAnimation();
		}

		public void RestoreReels()
		{
			foreach (SlotLine line in this.slotLines)
				line.Restore(this.oldStopValues);
		}

		public void GenerateReels()
		{
			foreach (SlotLine line in this.slotLines)
				line.GenerateSlots();
		}

		public void StopSlotAnimation()
		{
			// The teardown runs only once per started animation. OnStopWinAnimation and showing
			// the header happen on every call.
			if (animationEnabled)
			{
				foreach (SlotLine line in this.slotLines)
				{
					for (int index = 0; index < ReelInfo.SlotsPerReel; index++)
					{
						line.SetAnimation(index, false);
						line.SwitchLight(index, true);
					}
				}

				slotAnimations.Enabled = false;
				slotAnimations.Reset();

				// stop sprite animations
				aniPlayer.UnloadAnimations();

				// stop win lines animation
				winLines.UnLoadContent();

				wintext.Stop();

				coins.Stop();
				glows.Stop();
				fireworks.Stop();
				winshine.Stop();

				coins.UnLoadContent();
				glows.UnLoadContent();
				wintext.UnLoadContent();
				fireworks.UnLoadContent();
				winshine.UnLoadContent();

				if (this.OnStopAnimation != null)
					this.OnStopAnimation(this, EventArgs.Empty);

				animationEnabled = false;
			}

			if (this.OnStopWinAnimation != null)
				this.OnStopWinAnimation(this, EventArgs.Empty);

			ShowHeader(true);
		}

		public void SwitchLight(bool value)
		{
			foreach (SlotLine line in this.slotLines)
				for (int index = 0; index < ReelInfo.SlotsPerReel; index++)
					line.SwitchLight(index, value);
		}

		public void StopWinAnimation()
		{
			this.UnloadWinAnimations();
		}

		public void AbortWinAnimation(bool autostart)
		{
			// Has no effect while the machine is in the Finished state.
			if (slotState != SlotMachineState.Finished)
				this.winLines.AbortAnimation(autostart);
		}

		public void Rewin()
		{
			this.canstop = false;
			// Adds the current win again and returns to Spinning. Because the reels have already
			// stopped and waitframes is 0, the next Update starts a new load, then Finished and
			// the win display again.
			this.totalWin += this.payLines.CalcTotalWin();

			// restart with the animation start
			this.animationStarted = false;
			this.slotState = SlotMachineState.Spinning;
		}

		public void LoadFeatureContent(ContentManager content)
		{
			foreach (SlotLine line in this.slotLines)
				line.LoadFeatureContent(content);

			gameBoardFeature.ManualLoadContent(content);

			dlgBox.ManualLoadContent(content);
			// Until this runs, bonus_reels is null and Draw shows the normal header.
			this.bonus_reels = content.Load<Texture2D>("Games/Aztec/Textures/Feature/text_bonusreels");
		}

		public void UnloadFeatureContent()
		{
			foreach (SlotLine line in this.slotLines)
				line.UnloadFeatureContent();

			gameBoardFeature.UnLoadContent();

			dlgBox.UnLoadContent();
			this.bonus_reels = null;
		}

		// play the reelrun sound when scatters are appearing
		public void PlayScatterReelRun()
		{
			if (!this.scatterreelrun)
			{
				manager.SoundManager.PlayMusic("scatterreelrun", false);
				this.scatterreelrun = true;
			}
		}
		protected bool IntersectWith(Vector2 position, Rectangle bounds)
		{
			// Builds a 4 by 4 box starting one pixel up and left of the position and tests it
			// against the bounds.
			var bounds2 = new Rectangle((int)position.X - 1, (int)position.Y - 1, 4, 4);
			return bounds.Intersects(bounds2);
		}
		protected void PlaySoundReelRun()
		{
			// The normal reel-run music plays only in the base game.
			if (!this.feature)
				manager.SoundManager.PlayMusic(this.reelrunAsset, false);
		}
		internal void StopReelRunSound()
		{
			this.manager.SoundManager.StopMusic(this.reelrunAsset);
		}
		#region EventHandlers

		protected void DoOnWinLineAnimation(object sender, WinLineEventArgs args)
		{
			DoLineWin(args);
		}

		protected void DoOnWinLinesAnimationFinished(object sender, EventArgs args)
		{
			// Also called directly from the Finished state when there is no win. Going back to
			// Ready is what lets Start accept the next spin.
			if (this.OnFinished != null)
				this.OnFinished(this, EventArgs.Empty);

			this.slotState = SlotMachineState.Ready;
		}

		protected void DoOnWinLinesAnimationLoopStart(object sender, EventArgs args)
		{
			if (AfterWin != null)
				this.AfterWin(this, EventArgs.Empty);
		}
		protected void DoWin()
		{
			if (this.OnWin != null)
				this.OnWin(this, EventArgs.Empty);
		}

		protected void DoOnStartWinning()
		{
			if (this.OnStartWinning != null)
				this.OnStartWinning(this, EventArgs.Empty);
		}

		protected void DoOnSlotStop(object sender, EventArgs args)
		{
		}

		#endregion

		#region Interface Methods

		protected void DoLineWin(WinLineEventArgs args)
		{
			if (this.OnLineWin != null)
				this.OnLineWin(this, args);
		}

		protected void DoWinAlert()
		{
			if (this.OnWinAlert != null)
				this.OnWinAlert(this, EventArgs.Empty);
		}

		#endregion

		protected void InitRenderStateObjects()
		{
			// The stencil operations only take effect when the render target has a stencil buffer.
			this.stencilMask = new DepthStencilState();
			this.stencilMask.StencilEnable = true;
			this.stencilMask.StencilFunction = CompareFunction.Always;
			this.stencilMask.StencilPass = StencilOperation.Replace;
			this.stencilMask.ReferenceStencil = 1;

			this.stencilTexture = new DepthStencilState();
			this.stencilTexture.StencilEnable = true;
			this.stencilTexture.StencilPass = StencilOperation.Keep;
			this.stencilTexture.StencilFunction = CompareFunction.Equal;
			this.stencilTexture.ReferenceStencil = 1;
		}

		protected void ReleaseRenderStateObjects()
		{
			// Each state is disposed only if it is not already disposed, then the field is
			// cleared, so a second call is harmless.
			if (this.stencilMask != null && !this.stencilMask.IsDisposed)
				this.stencilMask.Dispose();

			this.stencilMask = null;

			if (this.stencilTexture != null && !this.stencilTexture.IsDisposed)
				this.stencilTexture.Dispose();

			this.stencilTexture = null;
		}

		protected bool FeatureNeeded
		{
			get
			{
				// Each read of this property changes state. When the counter is 0, a read draws a
				// new count in the 70 to 200 range and returns false. Later reads count down and
				// return true on the read that reaches 0; from 1, that is the next read.
				if (spins > 0)
				{
					spins -= 1;
					if (spins <= 0)
						return true;
				}
				else
					spins = CasinoRNG.GetNumberRange(70, 200);

				return false;
			}
		}

		protected bool WildTransfering
		{
			get
			{
				// True while any wild teaser is running or any reel is still transferring a wild.
				foreach (SymbolExpandAnimation anim in this.wildteaser)
				{
					if (anim.Enabled)
						return true;
				}

				foreach (SlotLine line in slotLines)
				{
					if (line.WildTransfering)
						return true;
				}

				return false;
			}
		}

		protected void StartMystery()
		{
			foreach (SlotLine line in slotLines)
				line.StartMystery();
		}

		protected bool Mystery
		{
			get
			{
				// True while any reel is still showing its mystery.
				foreach (SlotLine line in slotLines)
				{
					if (line.Mystery)
						return true;
				}

				return false;
			}
		}
	}
}
