using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Localization;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.UI2;
using RENNONEX.Core.Widgets;

namespace RENNONEX.UI
{
	/// <summary>
	/// Eine Darstellung der Standard-Gamebar mit Punkte-, Einsatz- und Punktespeicher-Anzeige, sowie Buttons
	/// </summary>
	public class SlotGameBar2 : PlayerUserInterface
	{
		#region variables
		/// <summary>
		/// Die SpriteSheet-Resource
		/// </summary>
		internal SpriteSheetRuntime.SpriteSheet sheet;

		/// <summary>
		/// Eine einzelne weiße Texture
		/// </summary>
		private Texture2D blank;

		/// <summary>
		/// Die Gewinn-Punkte
		/// </summary>
		private SlotGameBarScoreText textPunktegewinn;

		/// <summary>
		/// Die Punktespeicher-Punkte
		/// </summary>
		private SlotGameBarScoreText textPunktespeicher;

		/// <summary>
		/// Der Einsatz
		/// </summary>
		private SlotGameBarScoreText textEinsatz;

		/// <summary>
		/// Die Freispiele
		/// </summary>
		private SlotGameBarScoreText textFreeGames;

		/// <summary>
		/// Der Statustext
		/// </summary>
		private SpriteFontText textStatus;

		/// <summary>
		/// Der Gewinntext für eine einzelne Gewinnlinie
		/// </summary>
		private SpriteFontText textLineWin;

		/// <summary>
		/// Der Gewinntext für einen ganzen Spielgewinn
		/// </summary>
		private SpriteFontText textGameWin;

		/// <summary>
		/// Der Anzeigetext oben in der Gamebar, z.B. für einen speziellen Modus
		/// </summary>
		private SpriteFontText textStatusTop;

		/// <summary>
		/// Die Textfarbe für alle Texte
		/// </summary>
		private Color textColor = Color.White;
		
		/// <summary>
		/// Der interne Punktespeicher
		/// </summary>
		private int punkteSpeicher = 0;

		/// <summary>
		/// Der interne Gewinn
		/// </summary>
		private int punkteGewinn = 0;

		/// <summary>
		/// Der interne Einsatz
		/// </summary>
		private int einsatz = 0;

		/// <summary>
		/// Indiziert ob gerade Freispiele sind
		/// </summary>
		private bool freegames = false;

		/// <summary>
		/// Der Fortschritt für die Fortschrittsanzeige
		/// </summary>
		private int progress = 0;
		
		/// <summary>
		/// Die Animation des Fortschrittsbalkens (braucht man, um den Balken runterzuzählen)
		/// </summary>
		private TimeBasedAnimation aniProgress = new TimeBasedAnimation();
		
		/// <summary>
		/// Der Fortschritts-Schritt, um den der Balken runtergezählt wird
		/// </summary>
		private int progress_step = 0;

		/// <summary>
		/// Keyboard state from the last enabled HandleInput, used to find keys that just went down.
		/// </summary>
		private KeyboardState previousState;


		/// <summary>
		/// Der Button StartGame im aktuellen Modus, dient lediglich zum Speichern der Instanz
		/// </summary>
		private UISlotGameBarButton2 btnStart;

		/// <summary>
		/// Der Button StartSkip im aktuellen Modus, dient lediglich zum Speichern der Instanz
		/// </summary>
		private UISlotGameBarButton2 btnStartSkip;

		/// <summary>
		/// Der Button Paytable-Mode im aktuellen Modus, dient lediglich zum Speichern der Instanz
		/// </summary>
		private UISlotGameBarButton2 btnPaytable;

		/// <summary>
		/// Der Button Gamble-Mode im aktuellen Modus, dient lediglich zum Speichern der Instanz
		/// </summary>
		private UISlotGameBarButton2 btnGamble;

		/// <summary>
		/// Der Button Collect im aktuellen Modus, dient lediglich zum Speichern der Instanz
		/// </summary>
		private UISlotGameBarButton2 btnCollect;

		/// <summary>
		/// Der Button BetInc im aktuellen Modus, dient lediglich zum Speichern der Instanz
		/// </summary>
		private UISlotGameBarButton2 btnBetInc;

		/// <summary>
		/// Der Button BetDec im aktuellen Modus, dient lediglich zum Speichern der Instanz
		/// </summary>
		private UISlotGameBarButton2 btnBetDec;

		/// <summary>
		/// Der Button Autostart im aktuellen Modus, dient lediglich zum Speichern der Instanz
		/// </summary>
		private UISlotGameBarButton2 btnAutostart;

		/// <summary>
		/// Der Button Stop im aktuellen Modus, dient lediglich zum Speichern der Instanz
		/// </summary>
		private UISlotGameBarButton2 btnStop;

		/// <summary>
		/// Sammlung aller Buttons die die Gamebar benutzt
		/// </summary>
		private UISlotGameBarButton2[] buttons = new UISlotGameBarButton2[9];

		/// <summary>
		/// Bestimmt ob der Fortschrittsbalken gezeichnet wird
		/// </summary>
		public bool Progressbar = true;

		/// <summary>
		/// Der minimale Progress-Wert
		/// </summary>
		public int ProgressMin = 0;

		/// <summary>
		/// Der maximale Progress-Wert, wird für die Breite des Fortschrittsbalkens benötigt
		/// </summary>
		public int ProgressMax = 100;

		/// <summary>
		/// Bestimmt ob gerade eine Animation läuft, lesende Schnittstelle zu gleichnamiger Eigenschaft in den Unterobjekten
		/// </summary>
		public override bool InAnimation
		{
			get
			{
				// True while either the win or the credits display is counting.
				return textPunktegewinn.InAnimation || textPunktespeicher.InAnimation;
			}
		}

		/// <summary>
		/// Bestimmt ob die Gamebar Eingaben verarbeitet
		/// </summary>
		public bool Enabled
		{
			get;
			set;
		}

		/// <summary>
		/// Die Eigenschaft Punktespeicher
		/// </summary>
		public override int Punktespeicher
		{
			get
			{
				return punkteSpeicher;
			}
			set
			{
				if (punkteSpeicher != value)
				{
					punkteSpeicher = value;

				}

				// Texte müssen immer aktualisiert werden, auch wenn der Wert des Punktespeichers nicht geändert wurde
				// wg. wenn eine Animation läuft, dann steht der Text im SlotGame auf 0
				textPunktespeicher.Text = this.punkteSpeicher.ToString();
			}
		}

		/// <summary>
		/// Die Eigenschaft Punktegewinn
		/// </summary>
		public override int Punktegewinn
		{
			get
			{
				return punkteGewinn;
			}
			set
			{
				if (punkteGewinn != value)
				{
					punkteGewinn = value;
					if (punkteGewinn == 0)
					{
						textPunktegewinn.Text = "0";
					}
					else
					{
						textPunktegewinn.Text = value.ToString();
					}

				}
			}
		}

		/// <summary>
		/// Die Eigenschaft Einsatz
		/// </summary>
		public override int Einsatz
		{
			get
			{
				return einsatz;
			}
			set
			{
				if (einsatz != value)
				{
					einsatz = value;
					textEinsatz.Text = einsatz.ToString();
				}
			}
		}

		/// <summary>
		/// Ist das Free-Games-Feature gerade aktiv
		/// </summary>
		public bool FreeGames
		{
			get
			{
				return freegames;
			}
			set
			{
				if (freegames != value)
				{
					freegames = value;
					// While free games run, the bet buttons and the bet text are hidden and the
					// free-games count takes their place.
					this.btnBetDec.Visible = !freegames;
					this.btnBetInc.Visible = !freegames;
					this.textEinsatz.Visible = !freegames;
					this.textFreeGames.Visible = freegames;
				}
			}

		}

		/// <summary>
		/// Der mittlere Anzeigetext
		/// </summary>
		public string StatusText
		{
			get
			{
				return textStatus.Text;
			}
			set
			{
				textStatus.Text = value;
			}
		}

		/// <summary>
		/// Der obere Anzeigetext
		/// </summary>
		public string StatusTextTop
		{
			get
			{
				return this.textStatusTop.Text;
			}
			set
			{
				this.textStatusTop.Text = value;
			}
		}

		/// <summary>
		/// Der Wert des Fortschrittsbalkens.
		/// </summary>
		public int Progress
		{
			get
			{
				return progress;
			}
			set
			{
				if (progress != value)
				{
					// A value of 0 or less is set without animation.
					if (value > 0)
					{
						if (value < progress)		// Fortschritt wird runtergezählt
						{
							// Counting down runs over 1 s with direction 1. For example, going
							// from 80 to 30 gives a step of 50.
							progress_step = progress - value;
							aniProgress.Start(TimeSpan.FromMilliseconds(1000), 1);
						}
						else						// normaler Fortschritt
						{
							// Rising runs over 0.5 s with direction -1, stepping by the rise.
							progress_step = value - progress;
							aniProgress.Start(TimeSpan.FromMilliseconds(500), -1);
						}
					}
					progress = value;
				}
			}
		}
		#endregion


		public event EventHandler<SlotGameBarEventArgs2> OnButtonClick;


		/// <summary>
		/// Der Konstruktor
		/// </summary>
		/// <param name="manager">Der WidgetManager</param>
		/// <param name="parent">Das übergeordnete Control</param>
		public SlotGameBar2(IWidgetManager manager, IWidget parent)
			: base(manager, parent)
		{
			CreateControls();
			this.ContentName = "default";	// muss hinter CreateControls stehen!
			Enabled = true;
		}



		/// <summary>
		/// Setzt die Sichtbarkeit eines Buttons auf der Gamebar
		/// </summary>
		/// <param name="button">Der Button, dessen Sichtbarkeit gesetzt werden soll</param>
		/// <param name="value">Sichtbar oder nicht</param>
		public void SwitchButton(SlotGameBarButton2 button, bool value)
		{
			// Only visibility changes; the button keeps its enabled state.
			buttons[(int)button].Visible = value;
		}

		/// <summary>
		/// Zeigt die angegebenen Buttons an, alle anderen werden ausgeblendet und gesperrt
		/// </summary>
		/// <param name="buttons">Die Buttons, die sichtbar sein sollen</param>
		public void SwitchButton(params SlotGameBarButton2[] buttons)
		{
			// Relies on buttons[i].Button == i, which holds because CreateControls stores each
			// button at its enum index.
			for (int i = this.buttons.GetLowerBound(0); i <= this.buttons.GetUpperBound(0); i++)
			{
				SlotGameBarButton2 button = this.buttons[i].Button;
				// im Free-Games-Modus bleiben die Einsatz- und Gamble-Buttons unverändert
				if (!FreeGames || (button != SlotGameBarButton2.BetDec && button != SlotGameBarButton2.BetInc && button != SlotGameBarButton2.Gamble))
				{
					// Listed buttons are shown but not enabled here. Unlisted ones are hidden,
					// disabled and unhighlighted.
					if (!buttons.Contains(button))
					{
						this.buttons[(int)button].Highlighted = false;
						this.buttons[(int)button].Visible = false;
						this.buttons[(int)button].Enabled = false;
					}
					else
					{
						this.buttons[(int)button].Visible = true;
					}
				}
			}
		}

		/// <summary>
		/// Sperrt einen Button auf der Gamebar
		/// </summary>
		/// <param name="button">Der Button, der gesperrt bzw. freigegeben werden soll</param>
		/// <param name="value">Wenn true freigegeben, bei false gesperrt</param>
		public void EnableButton(SlotGameBarButton2 button, bool value)
		{
			buttons[(int)button].Enabled = value;
		}

		/// <summary>
		/// Gibt den freigabestatus eine Buttons der Gamebar zurück
		/// </summary>
		/// <param name="button">Der Button, dessen LockState abgefragt werden soll</param>
		/// <returns>true wenn der Button freigegeben, false wenn der Button gesperrt ist</returns>
		public bool ButtonIsEnabled(SlotGameBarButton2 button)
		{
			return buttons[(int)button].Enabled;
		}

		/// <summary>
		/// Lässt einen Button der Gamebar blinken
		/// </summary>
		/// <param name="button">Der Button, der blinken soll</param>
		/// <param name="value">true -> Blinken, false -> Blinken stoppen</param>
		public void BlinkButton(SlotGameBarButton2 button, bool value)
		{
			buttons[(int)button].Blink = value;
		}

		/// <summary>
		/// Drückt einen Button auf der Gamebar
		/// </summary>
		/// <param name="button">Der Button, der gedrückt bzw. losgelassen werden soll</param>
		/// <param name="value">Wenn true gedrückt, ansonsten nicht gedrückt</param>
		public void DownButton(SlotGameBarButton2 button, bool value)
		{
			// Ignored for buttons without AllowDown.
			if (buttons[(int)button].AllowDown)
			{
				buttons[(int)button].Down = value;
			}
		}

		/// <summary>
		/// Gibt den Drückstatus eines Buttons auf der Gamebar zurück
		/// </summary>
		/// <param name="button">Der Button, dessen Drückstatus abgefragt werden soll</param>
		/// <returns>true wenn der Button gedrückt ist, false wenn nicht</returns>
		public bool ButtonIsDown(SlotGameBarButton2 button)
		{
			return buttons[(int)button].Down;
		}

		/// <summary>
		/// Addiert einen Wert auf den Gewinn drauf und kann diese mit Time animieren
		/// </summary>
		/// <param name="addValue">der zu addierende Wert</param>
		/// <param name="time">die Zeit, die die Animation laufen soll (wenn TimeSpan.Zero, dann gleich setzen)</param>
		public override void AddPunktegewinn(int addValue, TimeSpan time)
		{
			// Sets the field, not the property, so the display is left to the count-up instead of
			// jumping to the new value.
			punkteGewinn += addValue;
			textPunktegewinn.AnimateValue(addValue, time);
		}

		/// <summary>
		/// Addiert einen Wert auf den Gewinn drauf
		/// </summary>
		/// <param name="addValue">der zu addierende Wert</param>
		public void AddPunktegewinn(int addValue)
		{
			punkteGewinn += addValue;
			// No count-up here: the display shows the new value at once.
			textPunktegewinn.Text = punkteGewinn.ToString();
		}

		/// <summary>
		/// Addiert einen Wert auf den Punktespeicher drauf und kann diese mit Time animieren
		/// </summary>
		/// <param name="addValue">der zu addierende Wert</param>
		/// <param name="time">die Zeit, die die Animation laufen soll (wenn TimeSpan.Zero, dann gleich setzen)</param>
		public override void AddPunktespeicher(int addValue, TimeSpan time)
		{
			punkteSpeicher += addValue;
			textPunktespeicher.AnimateValue(addValue, time);
		}

		/// <summary>
		/// Bucht den aktuellen Gewinn auf den Punktespeicher
		/// </summary>
		/// <param name="time"></param>
		public void GewinnBuchen(TimeSpan time)
		{
			// Both calls read the same win, because the first one only moves the credits. The
			// credits count up and the win counts down over the same time.
			AddPunktespeicher(this.Punktegewinn, time);
			AddPunktegewinn(-this.Punktegewinn, time);
			punkteSpeicher += Punktegewinn;
			punkteGewinn = 0;
		}

		/// <summary>
		/// Bricht die Animation ab und übernimmt vorher den animierten Endwert als realen wert
		/// </summary>
		public override void AbortAnimation()
		{
			textPunktespeicher.AbortAnimation();
			textPunktegewinn.AbortAnimation();
		}

		/// <summary>
		/// Updatet die Anzeigekomponenten im Free-Games-Feature
		/// </summary>
		/// <param name="played">bereits gespielte FreeGames</param>
		/// <param name="total">insgesamt zu spielende FreeGames</param>
		/// <param name="multiplier">der Faktor mit dem die Gewinne multipliziert werden</param>
		public void UpdateFreeGames(int played, int total, int multiplier)
		{

			if (!this.FreeGames)
			{
				this.FreeGames = true;
			}
			// Shows the games left. For example, 3 played of 10 shows 7.
			this.textFreeGames.Text = (total - played).ToString();

		}

		/// <summary>
		/// Updatet die Anzeigekomponenten im Free-Games-Feature
		/// </summary>
		/// <param name="played">bereits gespielte FreeGames</param>
		public void UpdateFreeGames(int played)
		{

			if (!this.FreeGames)
			{
				this.FreeGames = true;
			}
			// This overload shows the number passed, as it is.
			this.textFreeGames.Text = played.ToString();

		}

		/// <summary>
		/// Updatet die Anzeigekomponenten des Gewinns einer Linie
		/// </summary>
		/// <param name="line"></param>
		/// <param name="pays"></param>
		/// <param name="scatter"></param>
		public void UpdateLinePays(int line, int pays, bool scatter)
		{
			// A line or a win of 0 clears the text.
			if (line == 0 || pays == 0)
			{
				this.textLineWin.Text = "";
			}
			else
			{
				if (scatter)
				{
					// The scatterpays format takes the win as {0}. The linepays format takes the
					// line as {0} and the win as {1}.
					this.textLineWin.Text = string.Format(MultiLanguageSupport.GetLocalizedString("scatterpays"), pays.ToString());
				}
				else
				{
					this.textLineWin.Text = string.Format(MultiLanguageSupport.GetLocalizedString("linepays"), line.ToString(), pays.ToString());
				}
			}
		}

		/// <summary>
		/// Updatet die Anzeigekomponenten des Gesamtgewinns
		/// </summary>
		/// <param name="pays"></param>
		public void UpdateGamePays(int pays)
		{
			if (pays == 0)
			{
				this.textGameWin.Text = "";
			}
			else
			{
				// During free games the feature wording is used.
				if (this.freegames)
				{
					this.textGameWin.Text = string.Format(MultiLanguageSupport.GetLocalizedString("gamepays_feature"), pays.ToString());
				}
				else
				{
					this.textGameWin.Text = string.Format(MultiLanguageSupport.GetLocalizedString("gamepays"), pays.ToString());
				}
			}
		}

		/// <summary>
		/// Auswertung und verarbeitung der Touch- und Mouseeingaben für alle Unterelemente
		/// </summary>
		/// <param name="touchState">Ein Objekt mit Informationen über den derzeitigen Touch-Status (Messagequeue)</param>
		/// <param name="gestures">Eine Collection mit aktuellen Gesten</param>
		public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
		{
			if (Enabled)
			{
				// Shortcuts work only while the bar is enabled, and only one key is acted on per
				// frame.
				KeyboardState ks = Keyboard.GetState();
				if (KeyPressed(Keys.Space, ks))
				{
					// Start and Collect share one spot at (715, 11), so Space clicks both.
					this.btnStart.SimulateClick();
					this.btnCollect.SimulateClick();
				}
				else if (KeyPressed(Keys.Up, ks))
				{
					this.btnBetInc.SimulateClick();
				}
				else if (KeyPressed(Keys.Down, ks))
				{
					this.btnBetDec.SimulateClick();
				}
				else if (KeyPressed(Keys.I, ks))
				{
					this.btnPaytable.SimulateClick();
				}
				else if (KeyPressed(Keys.G, ks))
				{
					this.btnGamble.SimulateClick();
				}
				else if (KeyPressed(Keys.A, ks))
				{
					// Stop lies over Autostart, so A clicks both.
					this.btnStop.SimulateClick();
					this.btnAutostart.SimulateClick();
				}
				// Refreshed only while enabled. A key pressed while disabled, and still held,
				// counts as newly pressed on the first enabled frame.
				previousState = ks;
				base.HandleInput(touchState, gestures);
			}

		}

		protected bool KeyPressed(Keys key, KeyboardState state)
		{
			// True only on the frame the key goes down, not while it is held.
			if (state.IsKeyDown(key))
			{
				if (this.previousState.IsKeyDown(key))
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			else
			{
				return false;
			}
		}

		#region standard methods (update, draw, handleinput etc.)
		/// <summary>
		/// Updatet das Control
		/// </summary>
		/// <param name="gameTime"></param>
		protected override void DoUpdate(GameTime gameTime)
		{
			aniProgress.Update(gameTime);
			base.DoUpdate(gameTime);
		}

		/// <summary>
		/// Standardmethode, um die in diesem Control benutzten Retourcen zu laden
		/// </summary>
		/// <param name="content">ContentManager, der die zu ladenden Resourcen enthält</param>
		protected override void DoLoadContent(ContentManager content)
		{
			blank = content.Load<Texture2D>("Core/Textures/blank");
			sheet = content.Load<SpriteSheetRuntime.SpriteSheet>(MultiLanguageSupport.FormatLocalizedTexture("Gamebar", "gamebar2"));
			// The bar takes its size from the GameBar rectangle of the localized sheet.
			Height = sheet.SourceRectangle((int)SlotGameBarSheetType.GameBar).Height;
			Width = sheet.SourceRectangle((int)SlotGameBarSheetType.GameBar).Width;
		}

		/// <summary>
		/// Standardmethode, um die in diesem Control benutzten Retourcen freizugeben
		/// </summary>
		public override void UnLoadContent()
		{
			sheet = null;
			blank = null;
			base.UnLoadContent();
		}

		/// <summary>
		/// Methode, die nach dem Laden aufgerufen wird
		/// </summary>
		protected override void AfterLoadContent()
		{
			// Placed at x 274, with its bottom edge 30 px above the screen bottom. For example,
			// Height 150 on the 1080 screen gives y 900.
			TopLeft = new Vector2(274, manager.ScreenRect.Bottom - (Height + 30));
		}

		/// <summary>
		/// Standmethode, die das Zeichnen dieses Controls übernimmt
		/// </summary>
		/// <param name="spriteBatch">die benutzte spriteBatch-Instanz</param>
		public override void Draw(SpriteBatch spriteBatch)
		{
			// Skips everything until content is loaded, since sheet is null before that.
			if (!(isLoaded))
			{
				return;
			}
			if (!Visible)
			{
				return;
			}

			SpriteBatchExtension.Begin(spriteBatch);
			try
			{
				// The shadow is drawn first, offset up and left of the bar, under everything else.
				spriteBatch.Draw(sheet.Texture
					, Position - new Vector2(122, 3)
					, sheet.SourceRectangle((int)SlotGameBarSheetType.GameBarShadow)
					, Color);
			}
			finally
			{
				spriteBatch.End();
			}

			// These buttons go under the bar image. The paytable and bet buttons and all texts go
			// over it.
			if (btnStart.Visible)
			{
				btnStart.Draw(spriteBatch);
			}
			if (btnStartSkip.Visible)
			{
				btnStartSkip.Draw(spriteBatch);
			}
			if (btnStop.Visible)
			{
				btnStop.Draw(spriteBatch);
			}
			if (btnCollect.Visible)
			{
				btnCollect.Draw(spriteBatch);
			}
			if (btnGamble.Visible)
			{
				btnGamble.Draw(spriteBatch);
			}
			if (btnAutostart.Visible)
			{
				btnAutostart.Draw(spriteBatch);
			}

			// darf erst nach den Buttons gezeichnet werden, damit der Hintergrund über die Buttons gezeichnet wird
			SpriteBatchExtension.Begin(spriteBatch);
			try
			{
				spriteBatch.Draw(sheet.Texture, Position
					, sheet.SourceRectangle((int)SlotGameBarSheetType.GameBar)
					, Color);

				// Free-Games-Hintergrund, je nachdem der Modus kommt ein anderer
				if (this.freegames)
				{
					// The free-games panel and the bet panel share one spot.
					spriteBatch.Draw(sheet.Texture, Position + new Vector2(15, 24)
						   , sheet.SourceRectangle((int)SlotGameBarSheetType.FreeGames)
						   , Color);
				}
				else
				{
					spriteBatch.Draw(sheet.Texture, Position + new Vector2(15, 24)
						  , sheet.SourceRectangle((int)SlotGameBarSheetType.BetWidget)
						  , Color);
				}

				spriteBatch.Draw(sheet.Texture, Position + new Vector2(556, 24)
						  , sheet.SourceRectangle((int)SlotGameBarSheetType.CreditsWidget)
						  , Color);
			}
			finally
			{
				spriteBatch.End();
			}

			if (this.Progressbar)
			{
				// Here the progress bar goes over the bar image; DoDraw draws it underneath.
				DrawProgress(spriteBatch, this.Color);
			}

			if (btnPaytable.Visible)
			{
				btnPaytable.Draw(spriteBatch);
			}

			if (btnBetDec.Visible)
			{
				btnBetDec.Draw(spriteBatch);
			}
			if (btnBetInc.Visible)
			{
				btnBetInc.Draw(spriteBatch);
			}

			if (textPunktegewinn.Visible)
			{
				textPunktegewinn.Draw(spriteBatch);
			}
			if (textEinsatz.Visible)
			{
				textEinsatz.Draw(spriteBatch);
			}
			if (textPunktespeicher.Visible)
			{
				textPunktespeicher.Draw(spriteBatch);
			}
			if (textFreeGames.Visible)
			{
				textFreeGames.Draw(spriteBatch);
			}
			if (textLineWin.Visible)
			{
				textLineWin.Draw(spriteBatch);
			}
			if (textGameWin.Visible)
			{
				textGameWin.Draw(spriteBatch);
			}
			if (textStatusTop.Visible)
			{
				textStatusTop.Draw(spriteBatch);
			}
			if (textStatus.Visible)
			{
				textStatus.Draw(spriteBatch);
			}
		}

		/// <summary>
		/// Standmethode, die das Zeichnen dieses Controls übernimmt
		/// </summary>
		/// <param name="spriteBatch">die benutzte spriteBatch-Instanz</param>
		/// <param name="color"></param>
		protected override void DoDraw(SpriteBatch spriteBatch, Color color)
		{
			// Unlike Draw, this draws no shadow, buttons or texts, and the progress bar goes under
			// the bar.
			if (this.Progressbar)
			{
				DrawProgress(spriteBatch, color);
			}
			SpriteBatchExtension.Begin(spriteBatch);
			try
			{
				spriteBatch.Draw(sheet.Texture, Position
					, sheet.SourceRectangle((int)SlotGameBarSheetType.GameBar)
					, color);

				// Free-Games-Hintergrund, je nachdem der Modus kommt ein anderer
				if (this.freegames)
				{
					spriteBatch.Draw(sheet.Texture, Position + new Vector2(15, 24)
						   , sheet.SourceRectangle((int)SlotGameBarSheetType.FreeGames)
						   , color);
				}
				else
				{
					spriteBatch.Draw(sheet.Texture, Position + new Vector2(15, 24)
						  , sheet.SourceRectangle((int)SlotGameBarSheetType.BetWidget)
						  , color);
				}

				spriteBatch.Draw(sheet.Texture, Position + new Vector2(556, 24)
						  , sheet.SourceRectangle((int)SlotGameBarSheetType.CreditsWidget)
						  , color);
			}
			finally
			{
				spriteBatch.End();
			}
		}
		#endregion

		#region drawing helpers

		/// <summary>
		/// Kubische Ease-Out-Funktion
		/// </summary>
		/// <param name="t"></param>
		/// <param name="b"></param>
		/// <param name="c"></param>
		/// <param name="d"></param>
		/// <returns></returns>
		protected static double CubicEaseOut(double t, double b, double c, double d)
		{
			// b + c·((t/d − 1)³ + 1). For example, halfway gives b + 0.875c.
			return c * ((t = t / d - 1) * t * t + 1) + b;
		}

		/// <summary>
		/// Kubische Ease-In-Funktion
		/// </summary>
		/// <param name="t"></param>
		/// <param name="b"></param>
		/// <param name="c"></param>
		/// <param name="d"></param>
		/// <returns></returns>
		protected static double CubicEaseIn(double t, double b, double c, double d)
		{
			// b + c·(t/d)³. For example, halfway gives b + 0.125c.
			return c * (t /= d) * t * t + b;
		}

		/// <summary>
		/// Zeichnet den Fortschrittsbalken
		/// </summary>
		/// <param name="spriteBatch"></param>
		/// <param name="color"></param>
		protected void DrawProgress(SpriteBatch spriteBatch, Color color)
		{
			SpriteBatchExtension.Begin(spriteBatch);
			try
			{
				Rectangle source = sheet.SourceRectangle((int)SlotGameBarSheetType.ProgressBar);
				if (aniProgress.Enabled)
				{
					// Duration × Position over Duration is just Position, so this is Position³.
					// For example, 0.5 gives 0.125.
					double easedInPos = SlotGameBar2.CubicEaseIn(aniProgress.Duration.TotalSeconds * aniProgress.Position, 0, 1, aniProgress.Duration.TotalSeconds);
					if (aniProgress.Direction > 0)
					{
						// Direction 1 shrinks the bar from its full sheet width, not from the
						// current progress. For example, width 400 at eased 0.125 gives 350.
						source.Width = sheet.SourceRectangle((int)SlotGameBarSheetType.ProgressBar).Width - (int)(sheet.SourceRectangle((int)SlotGameBarSheetType.ProgressBar).Width * easedInPos);
					}
					else
					{
						// Otherwise the width follows Progress minus the eased part of the step.
						source.Width = (int)Math.Round(((float)sheet.SourceRectangle((int)SlotGameBarSheetType.ProgressBar).Width / ProgressMax * (Progress - progress_step * easedInPos)));
					}
				}
				else
				{
					// Width is scaled by Progress/ProgressMax. For example, sheet width 400,
					// ProgressMax 100 and Progress 30 give 120 px.
					source.Width = (int)Math.Round((float)sheet.SourceRectangle((int)SlotGameBarSheetType.ProgressBar).Width / ProgressMax * Progress);
				}

				// Nothing is drawn at a width of zero or less.
				if (source.Width > 0)
				{
					spriteBatch.Draw(sheet.Texture, Position + new Vector2(240, 16)
						, source
						, color);
				}
			}
			finally
			{
				spriteBatch.End();
			}
		}
		#endregion

		#region Methoden, die für den Button-Eventhandler erstellt wurden

		/// <summary>
		/// Die Standard-Controls einer Gamebar werden erstellt
		/// </summary>
		protected void CreateControls()
		{

			// Each button is stored at the index of its enum value. SwitchButton and the other
			// lookups depend on all nine slots being filled.
			btnStart = new UISlotGameBarButton2(manager, this);
			btnStart.Button = SlotGameBarButton2.Start;
			btnStart.TopLeft = new Vector2(715, 11);
			btnStart.OnClick += new EventHandler(button_OnClick);
			buttons[(int)btnStart.Button] = btnStart;

			btnStartSkip = new UISlotGameBarButton2(manager, this);
			btnStartSkip.Button = SlotGameBarButton2.StartSkip;
			btnStartSkip.TopLeft = new Vector2(715, 11);
			btnStartSkip.OnClick += new EventHandler(button_OnClick);
			// StartSkip, Collect, Gamble and Stop start hidden; Gamble also starts disabled.
			btnStartSkip.Visible = false;
			buttons[(int)btnStartSkip.Button] = btnStartSkip;

			btnPaytable = new UISlotGameBarButton2(manager, this);
			btnPaytable.Button = SlotGameBarButton2.Paytable;
			btnPaytable.TopLeft = new Vector2(-253, 28);
			btnPaytable.AllowDown = false;
			btnPaytable.OnClick += new EventHandler(button_OnClick);
			buttons[(int)btnPaytable.Button] = btnPaytable;

			btnGamble = new UISlotGameBarButton2(manager, this);
			btnGamble.Button = SlotGameBarButton2.Gamble;
			// Gamble, Autostart and Stop share one spot at (-136, 11).
			btnGamble.TopLeft = new Vector2(-136, 11);
			btnGamble.Visible = false;
			btnGamble.Enabled = false;
			btnGamble.OnClick += new EventHandler(button_OnClick);
			buttons[(int)btnGamble.Button] = btnGamble;

			btnCollect = new UISlotGameBarButton2(manager, this);
			btnCollect.Button = SlotGameBarButton2.Collect;
			btnCollect.TopLeft = new Vector2(715, 11);
			btnCollect.Visible = false;
			btnCollect.OnClick += new EventHandler(button_OnClick);
			buttons[(int)btnCollect.Button] = btnCollect;

			btnAutostart = new UISlotGameBarButton2(manager, this);
			btnAutostart.Button = SlotGameBarButton2.Autostart;
			btnAutostart.TopLeft = new Vector2(-136, 11);
			btnAutostart.AllowDown = true;
			btnAutostart.OnClick += new EventHandler(button_OnClick);
			buttons[(int)btnAutostart.Button] = btnAutostart;

			// der Stop-Button liegt direkt über dem Autostart-Button
			btnStop = new UISlotGameBarButton2(manager, this);
			btnStop.Button = SlotGameBarButton2.Stop;
			btnStop.TopLeft = new Vector2(-136, 11);
			btnStop.Visible = false;
			btnStop.AllowDown = true;
			btnStop.OnClick += new EventHandler(button_OnClick);
			buttons[(int)btnStop.Button] = btnStop;

			btnBetInc = new UISlotGameBarButton2(manager, this);
			btnBetInc.Button = SlotGameBarButton2.BetInc;
			btnBetInc.TopLeft = new Vector2(15, 24);
			btnBetInc.OnClick += new EventHandler(button_OnClick);
			buttons[(int)btnBetInc.Button] = btnBetInc;

			btnBetDec = new UISlotGameBarButton2(manager, this);
			btnBetDec.Button = SlotGameBarButton2.BetDec;
			btnBetDec.TopLeft = new Vector2(130, 24);
			btnBetDec.OnClick += new EventHandler(button_OnClick);
			buttons[(int)btnBetDec.Button] = btnBetDec;

			textPunktespeicher = new SlotGameBarScoreText(manager, this, this);
			textPunktespeicher.Spacing = -2;
			textPunktespeicher.TextScale = 1f;
			textPunktespeicher.SheetIndex = (int)SlotGameBarSheetType.FontCredits;
			textPunktespeicher.TopLeft = new Vector2(665, 49);

			textEinsatz = new SlotGameBarScoreText(manager, this, this);
			textEinsatz.TopLeft = new Vector2(114, 49);
			textEinsatz.Spacing = -1;
			textEinsatz.TextScale = 1f;
			textEinsatz.SheetIndex = (int)SlotGameBarSheetType.FontCredits;

			textPunktegewinn = new SlotGameBarScoreText(manager, this, this);
			textPunktegewinn.TopLeft = new Vector2(384, 50);
			// Starts at "0" to match punkteGewinn, since the Punktegewinn setter writes the text
			// only on a change.
			textPunktegewinn.Text = "0";
			textPunktegewinn.SingleOffset = -1;
			textPunktegewinn.SheetIndex = (int)SlotGameBarSheetType.FontScore;

			textFreeGames = new SlotGameBarScoreText(manager, this, this);
			textFreeGames.TopLeft = new Vector2(73, 40);
			textFreeGames.Spacing = 0;
			textFreeGames.Visible = false;
			textFreeGames.Text = "10";
			textFreeGames.SingleOffset = 4;
			textFreeGames.SheetIndex = (int)SlotGameBarSheetType.FontScore;
			textFreeGames.SingleMargins = new int[] { -1, -5, -1, -1, -3, 0, 0, -1, -2, 0 };

			textStatus = new SpriteFontText(manager, this, "Gamebar/fontGamebar");
			textStatus.Spacing = 1f;
			textStatus.Alignment = TextAlignment.taCenter;
			textStatus.TopLeft = new Vector2(384, 27);
			textStatus.TextColor = Color.White;
			textStatus.ShadowOffset = new Vector2(1, 1);
			textStatus.DropShadow = true;
			textStatus.Scale = 1;
			textStatus.Text = MultiLanguageSupport.GetLocalizedString("status_gameover");

			textLineWin = new SpriteFontText(manager, this, "Gamebar/fontStatus");
			textLineWin.Alignment = TextAlignment.taLeft;
			textLineWin.TopLeft = new Vector2(-100, -50);
			textLineWin.TextColor = Color.White;
			textLineWin.ShadowOffset = new Vector2(0, 1);
			textLineWin.DropShadow = true;
			textLineWin.Scale = 1;
			textLineWin.Text = "";
			textLineWin.Spacing = -3f;

			textGameWin = new SpriteFontText(manager, this, "Gamebar/fontStatus");
			textGameWin.Alignment = TextAlignment.taRight;
			textGameWin.TopLeft = new Vector2(860, -50);
			textGameWin.TextColor = Color.White;
			textGameWin.ShadowOffset = new Vector2(0, 1);
			textGameWin.DropShadow = true;
			textGameWin.Scale = 1;
			textGameWin.Text = "";
			textGameWin.Spacing = -3f;

			textStatusTop = new SpriteFontText(manager, this, "Gamebar/fontStatus");
			textStatusTop.Alignment = TextAlignment.taCenter;
			textStatusTop.TopLeft = new Vector2(385, -12);
			textStatusTop.TextColor = Color.White;
			textStatusTop.ShadowOffset = new Vector2(0, 1);
			textStatusTop.DropShadow = true;
			textStatusTop.Scale = 1;
			textStatusTop.Text = "";
			textStatusTop.Spacing = -4f;

		}

		/// <summary>
		/// Eventhandler für das OnClick-Event aller Buttons, verweist auf interne Methode doButtonClick
		/// </summary>
		/// <param name="sender">Der Absender</param>
		/// <param name="e">Argumente</param>
		protected void button_OnClick(object sender, EventArgs e)
		{
			doButtonClick(sender);
		}

		/// <summary>
		/// Methode, die unabhängig vom Eventhandler den OnButtonClick-Event auslöst
		/// </summary>
		/// <param name="sender"></param>
		protected void doButtonClick(object sender)
		{
			// Nothing is raised without a subscriber, or for a sender not in the buttons array.
			if (OnButtonClick != null)
			{
				for (int l = buttons.GetLowerBound(0); l <= buttons.GetUpperBound(0); l++)
				{
					if (buttons[l] == sender)
					{
						SlotGameBarEventArgs2 e = new SlotGameBarEventArgs2();
						e.Button = buttons[l].Button;
						OnButtonClick(buttons[l], e);
						return;
					}
				}
			}
		}
		#endregion
	}
}
