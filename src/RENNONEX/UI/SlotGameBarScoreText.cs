using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core;
using RENNONEX.Core.Animation;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;

namespace RENNONEX.UI
{
	/// <summary>
	/// Ein Control, das eine Zahl mit speziellen Buchstaben anzeigt. Für Punktewerte einer Gamebar spezialisiert
	/// </summary>
	public class SlotGameBarScoreText : Widget2
	{
		/// <summary>
		/// Die Breite einer Ziffer in Pixeln
		/// </summary>
		private int itemWidth = 38;

		/// <summary>
		/// Die Höhe des Textes in Pixeln
		/// </summary>
		private int itemHeight = 58;

		/// <summary>
		/// Animation für die Änderung des Wertes
		/// </summary>
		private TimeBasedAnimation ani = new TimeBasedAnimation();

		/// <summary>
		/// Implementiert einen Event-Mechanismus, um Bescheid zu geben, wenn die Animation beendet wurde
		/// </summary>
		public event System.EventHandler OnFinished;

		/// <summary>
		/// Die zugehörige Gamebar
		/// </summary>
		private SlotGameBar2 gamebar;

		/// <summary>
		/// Bestimmt ob gerade eine Animation läuft
		/// </summary>
		public bool InAnimation
		{
			get
			{
				return ani.Enabled;
			}
		}

		/// <summary>
		/// Der anzuzeigende Wert in der Animation
		/// </summary>
		private int animationValue;

		/// <summary>
		/// Der alte Anzeigewert vor der Animation
		/// </summary>
		private int tempValue;

		/// <summary>
		/// Die ursprüngliche Skalierung, bevor wegen MaxLength verkleinert wurde
		/// </summary>
		private float tempScale;

		/// <summary>
		/// Die Skalierung des Textes
		/// </summary>
		public float TextScale = 1;

		/// <summary>
		/// Der anzuzeigende Text, muss als Zahl angegben werden
		/// </summary>
		public string Text = "";

		/// <summary>
		/// Der Abstand zwischen den Zahlen in Pixeln
		/// </summary>
		public int Spacing = 0;

		/// <summary>
		/// Wenn die Textlänge überschritten wird, dann wird der Text mit TextScale verkleinert
		/// </summary>
		public int MaxLength = 0;
		
		/// <summary>
		/// Die Zeile in der SpriteSheet (kommt von der GameBar)
		/// </summary>
		public int SheetIndex = 18;

		/// <summary>
		/// Wenn nur eine Zahl mit einer Ziffer angezeigt wird, dann zusätzlicher Offset
		/// wg. Breitenverlust der Zahl 1 
		/// </summary>
		public int SingleOffset;

		/// <summary>
		/// Werte, die die Position ändern, wenn nur eine einzelne Ziffer angezeigt wird.
		/// Der Index entspricht der angezeigten Ziffer.
		/// </summary>
		public int[] SingleMargins = new int[10];
		
		/// <summary>
		/// Der Konstruktor
		/// </summary>
		/// <param name="manager">Der WidgetManager</param>
		/// <param name="parent">Das übergeordnete Control</param>
		/// <param name="gamebar">Die Referenz auf die Gamebar</param>
		public SlotGameBarScoreText(RENNONEX.Core.Interfaces.IWidgetManager manager, RENNONEX.Core.Interfaces.IWidget parent, SlotGameBar2 gamebar)
			: base(manager, parent)
		{
			this.gamebar = gamebar;
		}

		/// <summary>
		/// Standardmethode, um die in diesem Control benutzten Retourcen zu laden
		/// </summary>
		/// <param name="content">ContentManager, der die zu ladenden Resourcen enthält</param>
		protected override void DoLoadContent(ContentManager content)
		{
			// One sheet row holds the ten digits side by side, so a digit cell is a tenth of the
			// row width, e.g. a 380 px row gives 38 px per digit.
			itemHeight = gamebar.sheet.SourceRectangle(SheetIndex).Height;
			itemWidth = gamebar.sheet.SourceRectangle(SheetIndex).Width / 10;
			base.DoLoadContent(content);
		}

		/// <summary>
		/// Standmethode, die das Zeichnen dieses Controls übernimmt
		/// </summary>
		/// <param name="spriteBatch">die benutzte spriteBatch-Instanz</param>
		/// <param name="color"></param>
		protected override void DoDraw(SpriteBatch spriteBatch, Color color)
		{
			if (gamebar.sheet == null)
			{
				return;
			}
			if (this.Text == "")
			{
				return;
			}

			SpriteBatchExtension.Begin(spriteBatch);
			try
			{
				// When the text is longer than MaxLength, the scale shrinks in proportion. For
				// example, MaxLength 4 with "123456" at scale 1 gives 4/6 ≈ 0.67. tempScale keeps
				// the unshrunk scale. Zero means it has not been captured yet. It is restored once
				// the text fits again.
				if (this.MaxLength > 0 && this.MaxLength < this.Text.Length)
				{
					if (this.tempScale == 0)
					{
						this.tempScale = this.TextScale;
					}
					float newScale = (float)MaxLength / Text.Length;
					TextScale = this.tempScale * newScale;
				}
				else if (this.tempScale != 0)
				{
					TextScale = this.tempScale;
				}
				// Total width is the digits plus the gaps between them, then scaled. For example,
				// three digits of 38 px with Spacing 2 give 118 px, so drawing starts 59 px left
				// of Position.X.
				int length = (int)((this.Text.Length * itemWidth + (this.Text.Length > 1 ? (this.Text.Length - 1) * Spacing : 0)) * TextScale);
				int posX = (int)this.Position.X - length / 2;

				if ((this.SingleOffset != 0) && (this.Text.Length == 1))
				{
					posX += this.SingleOffset;
				}

				if (this.Text.Length == 1)
				{
					// Every character must be a digit 0–9, because Convert.ToInt32 throws on
					// anything else, such as a minus sign. The digit also indexes SingleMargins.
					int n = System.Convert.ToInt32(this.Text.Substring(0, 1));
					posX += this.SingleMargins[n];
				}

				for (int i = 0; i < this.Text.Length; i++)
				{
					int n = System.Convert.ToInt32(this.Text.Substring(i, 1));

					Rectangle src = this.gamebar.sheet.SourceRectangle(SheetIndex);
					// The digit value selects its cell within the row.
					Rectangle rect = new Rectangle(src.X + (n * itemWidth), src.Y, itemWidth, itemHeight);
					if (this.Text.Length == 1)
					{
						// A single digit uses its horizontal centre as origin and is shifted by
						// the same amount, so scaling grows around the middle instead of the left
						// edge.
						Vector2 shift = new Vector2(itemWidth / 2, 0);
						spriteBatch.Draw(gamebar.sheet.Texture, new Vector2(posX, this.Position.Y) + shift, rect, this.Color, 0, shift, TextScale, SpriteEffects.None, 0);
					}
					else
					{
						spriteBatch.Draw(gamebar.sheet.Texture, new Vector2(posX, this.Position.Y), rect, this.Color, 0, Vector2.Zero, TextScale, SpriteEffects.None, 0);
					}

					int sw = itemWidth;

					// The spacing is added only between digits, matching the width computed above.
					if (i != this.Text.Length - 1)
					{
						sw = sw + this.Spacing;
					}

					posX = posX + (int)(sw * TextScale);
				}
			}
			finally
			{
				spriteBatch.End();
			}
		}

		/// <summary>
		/// Updatet das Control
		/// </summary>
		/// <param name="gameTime"></param>
		protected override void DoUpdate(GameTime gameTime)
		{
			if (ani.Enabled)
			{
				UpdateAnimation(gameTime);
			}
		}

		/// <summary>
		/// Startet die Animation
		/// </summary>
		/// <param name="value"></param>
		/// <param name="time"></param>
		public void AnimateValue(int value, TimeSpan time)
		{
			// A call while an animation runs is ignored. The value is a delta added to the current
			// number, and unparsable Text starts from 0.
			if (!ani.Enabled)
			{
				ani.Start(time, 1);
				this.animationValue = value;
				int.TryParse(Text, out tempValue);
			}
		}

		/// <summary>
		/// Beendet die Animation sofort und schreibt den Endwert als realen Wert auf Text
		/// </summary>
		public void AbortAnimation()
		{
			if (ani.Enabled)
			{
				ani.Stop();
				// Jumps straight to the end value, and OnFinished is not raised here.
				this.Text = (tempValue + animationValue).ToString();
			}
		}

		/// <summary>
		/// Updatet den Wert der Zahl während der Animation
		/// </summary>
		/// <param name="gameTime"></param>
		protected void UpdateAnimation(GameTime gameTime)
		{
			ani.Update(gameTime);
			// Interpolates from the start value, e.g. start 100, delta 50 at Position 0.5 gives
			// 125.
			int value = (int)Math.Round(this.tempValue + this.animationValue * this.ani.Position);
			this.Text = value.ToString();

			if ((ani.Enabled == false) && (this.OnFinished != null))
			{
				this.OnFinished(this, EventArgs.Empty);
			}
		}
	}
}
