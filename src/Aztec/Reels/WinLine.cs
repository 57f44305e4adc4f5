/*
 * Works out how each paying line is drawn over the reels, and draws it as one widget.
 * WinLinesHelper turns a payline's cell map into a texture choice, a colour, a mirror flag, an
 * anchor point and a scale. The WinLine widget asks for these once in its constructor, loads the
 * chosen texture in LoadContent and draws it in Draw. CalcDrawPositions separately lays out the
 * sprite-sheet segments between neighbouring reels, and WinLineElementRect looks those segments
 * up. Start and Stop only switch a repeating 300 ms timer that Update keeps restarting.
 */
using System;
using System.Collections.Generic;
using Aztec.Interfaces;
using Aztec.Logic;
using Aztec.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Timer;
using RENNONEX.Core.Widgets;

namespace Aztec.Reels
{
	/// <summary>
	/// One line segment placed between two neighbouring reels: which sheet element to draw, where
	/// to draw it, the payline number it belongs to and the reel scale to draw it at.
	/// </summary>
	internal struct WinLineElementInfo
	{
		public WinLineElement Element;
		public Vector2 DrawPosition;
		public int Line;
		public float Scale;

		public WinLineElementInfo(WinLineElement element, Vector2 drawPosition, int line, float scale)
		{
			Element = element;
			DrawPosition = drawPosition;
			Line = line;
			Scale = scale;
		}
	}

	/// <summary>
	/// Draw settings for a whole-line texture. SlotX and SlotY are the centre of the line's first
	/// marked cell. AssetIdx picks the file through AssetName and already includes the +5 mirror
	/// offset when Flip is set.
	/// </summary>
	internal class WinLineDrawInfo
	{
		public int SlotX;
		public int SlotY;
		public bool Flip;
		public float Scale = 1.0f;
		public int AssetIdx;
		public Color LineColor;
	}

	internal class WinLinesHelper
	{
		/// <summary>
		/// The element's enum value is used directly as the frame index in the sprite sheet.
		/// </summary>
		public static Rectangle WinLineElementRect(SpriteSheetRuntime.SpriteSheet sheet, WinLineElement element)
		{
			return sheet.SourceRectangle((int) element);
		}

		/// <summary>
		/// Fills infos[0] to infos[3], one entry per gap between the five reels; the fifth reel has
		/// no successor, so the loop stops before writing a fifth entry. Scatter lines return at
		/// once and leave infos as passed in.
		/// </summary>
		public static void CalcDrawPositions(Slotmachine slotmachine, Logic.PayLine payline, ref WinLineElementInfo[] infos)
		{
			if (payline.Scatter)
				return;
			Vector2[] indexes = new Vector2[5];
			payline.ToIndexMap(ref indexes);
			for (int Idx = indexes.GetLowerBound(0); Idx <= indexes.GetUpperBound(0); Idx++)
			{
				Vector2 current = indexes[Idx];
				// ToIndexMap gives 0-based reel columns in X, while ReelInfo takes 1-based reel
				// numbers.
				int reel = (int) current.X + 1;
				// X is the right edge of the current reel plus a gap of 9 pixels at that reel's
				// scale; Y is the top of the cell on the line's row.
				Vector2 position = new Vector2(slotmachine.SlotLines[(int) current.X].SlotX + ReelInfo.ScaledWidth(reel) + 9f*ReelInfo.Scale(reel), slotmachine.SlotLines[(int) current.X].SlotY((int) current.Y));
				if (Idx + 1 > indexes.GetUpperBound(0))
					break;
				Vector2 next = indexes[Idx + 1];
				// The element follows the row change to the next reel. A rise of two or more rows
				// puts wleRightLong half a cell above the cell top, and a rise of one puts
				// wleRightShort at the cell top. Staying on the same row gives wleNormal at the
				// cell's vertical middle.
				if (next.Y != current.Y)
				{
					// A drop is handled here. Example: row 0 to row 2 is a drop of 2, so
					// wleLeftLong is placed 1.5 cell heights below the cell top; row 1 to row 2
					// gives wleLeftShort at the cell's bottom edge.
					if (next.Y > current.Y)
					{
						if ((int) (next.Y - current.Y) > 1)
							infos[Idx] = new WinLineElementInfo(WinLineElement.wleLeftLong, new Vector2(position.X, position.Y + ReelInfo.ScaledHeight(reel) + ReelInfo.ScaledHeight(reel)/2), payline.Line, ReelInfo.Scale(reel));
						else
							infos[Idx] = new WinLineElementInfo(WinLineElement.wleLeftShort, new Vector2(position.X, position.Y + ReelInfo.ScaledHeight(reel)), payline.Line, ReelInfo.Scale(reel));
					}
					else if ((int) (current.Y - next.Y) > 1)
						infos[Idx] = new WinLineElementInfo(WinLineElement.wleRightLong, new Vector2(position.X, position.Y - ReelInfo.ScaledHeight(reel)/2), payline.Line, ReelInfo.Scale(reel));
					else
						infos[Idx] = new WinLineElementInfo(WinLineElement.wleRightShort, new Vector2(position.X, position.Y), payline.Line, ReelInfo.Scale(reel));
				}
				else
					infos[Idx] = new WinLineElementInfo(WinLineElement.wleNormal, new Vector2(position.X, position.Y + ReelInfo.ScaledHeight(reel)/2), payline.Line, ReelInfo.Scale(reel));
			}
		}

		/// <summary>
		/// Always replaces info with a fresh object, so any field not set below keeps its default:
		/// AssetIdx 0, Flip false, and Scale 1 unless a marked cell is found.
		/// </summary>
		public static void GenerateDrawInfo(Slotmachine slotmachine, PayLine payline, ref WinLineDrawInfo info)
		{
			info = new WinLineDrawInfo();
			byte[,] map = payline.Map;
			bool found = false;
			// Scans column by column, top row first, and anchors on the first non-zero cell, at
			// the centre of that cell on its reel and at that reel's scale. An all-zero map leaves
			// the anchor at 0,0.
			for (int x = map.GetLowerBound(0); x <= map.GetUpperBound(0); x++)
			{
				for (int y = map.GetLowerBound(1); y <= map.GetUpperBound(1); y++)
				{
					if (map[x, y] != 0)
					{
						info.SlotX = slotmachine.SlotLines[x].SlotX + ReelInfo.ScaledWidth(x + 1)/2;
						info.SlotY = slotmachine.SlotLines[x].SlotY(y) + ReelInfo.ScaledHeight(x + 1)/2;
						info.Scale = ReelInfo.Scale(x + 1);
						found = true;
						break;
					}
				}
				if (found)
					break;
			}
			if (payline.Line >= 1 && payline.Line < 17)
			{
				info.AssetIdx = 0;
				info.Flip = false;
				info.LineColor = new Color(10, 114, byte.MaxValue);
			}
			else if (payline.Line >= 17 && payline.Line < 25)
			{
				info.LineColor = new Color(38, 124, byte.MaxValue);
				info.AssetIdx = 1;
				info.Flip = payline.Line == 21;
			}
			else if (payline.Line >= 25 && payline.Line <= 30)
			{
				info.AssetIdx = 1;
				info.LineColor = new Color(85, 239, 230);
				info.Flip = payline.Line == 25;
			}
			else if (payline.Line >= 31 && payline.Line <= 40)
			{
				if (payline.Line == 33 || payline.Line == 37)
					info.AssetIdx = 2;
				else
					info.AssetIdx = 1;
				info.Flip = payline.Line != 33;
				info.LineColor = new Color(73, 239, 165);
			}
			if (payline.Line >= 41 && payline.Line <= 43)
			{
				info.Flip = true;
				info.LineColor = new Color(105, 224, 184);
				if (payline.Line == 41)
					info.AssetIdx = 2;
				else
					info.AssetIdx = 1;
			}
			if (payline.Line >= 44 && payline.Line <= 48)
			{
				info.LineColor = new Color(105, 224, 184);
				info.AssetIdx = 2;
			}
			else
			{
				switch (payline.Line)
				{
					case 49:
					case 50:
					case 51:
					case 52:
					case 53:
					case 54:
					case 55:
					case 56:
					case 58:
						info.LineColor = new Color(105, 224, 184);
						info.AssetIdx = 2;
						info.Flip = payline.Line == 53;
						break;
					case 57:
					case 59:
					case 60:
					case 61:
					case 62:
					case 63:
					case 64:
						info.LineColor = new Color(105, 224, 184);
						info.Flip = payline.Line != 57;
						if (payline.Line == 57 || payline.Line == 61)
						{
							info.AssetIdx = 3;
							break;
						}
						info.AssetIdx = 2;
						break;
					case 65:
					case 66:
					case 67:
					case 68:
					case 69:
					case 70:
					case 71:
					case 72:
						info.LineColor = new Color(224, 228, 39);
						info.Flip = payline.Line != 69;
						if (payline.Line == 65 || payline.Line == 69)
						{
							info.AssetIdx = 3;
							break;
						}
						info.AssetIdx = 2;
						break;
					case 73:
					case 74:
					case 75:
					case 76:
					case 77:
					case 78:
					case 79:
					case 80:
						info.LineColor = new Color(224, 228, 39);
						info.AssetIdx = 3;
						info.Flip = payline.Line == 77;
						break;
					case 81:
					case 82:
					case 83:
					case 84:
					case 85:
					case 86:
					case 87:
						info.LineColor = new Color(224, 228, 39);
						if (payline.Line == 81 || payline.Line == 85)
							info.AssetIdx = 4;
						else
							info.AssetIdx = 3;
						info.Flip = payline.Line == 85;
						break;
					case 88:
					case 89:
					case 90:
					case 91:
					case 92:
					case 93:
					case 94:
					case 95:
					case 96:
						info.LineColor = new Color(243, 143, 33);
						if (payline.Line == 89 || payline.Line == 93)
							info.AssetIdx = 4;
						else
							info.AssetIdx = 3;
						info.Flip = payline.Line != 93;
						break;
					case 97:
						info.LineColor = new Color(243, 143, 33);
						info.Flip = payline.Line != 97;
						if (payline.Line == 97)
						{
							info.AssetIdx = 4;
							break;
						}
						info.AssetIdx = 3;
						break;
					case 98:
						info.LineColor = new Color(243, 143, 33);
						info.Flip = payline.Line != 97;
						if (payline.Line == 97)
						{
							info.AssetIdx = 4;
							break;
						}
						info.AssetIdx = 3;
						break;
					case 99:
						info.LineColor = new Color(243, 143, 33);
						info.Flip = payline.Line != 97;
						if (payline.Line == 97)
						{
							info.AssetIdx = 4;
							break;
						}
						info.AssetIdx = 3;
						break;
					case 100:
						info.LineColor = new Color(243, 143, 33);
						info.Flip = payline.Line != 97;
						if (payline.Line == 97)
						{
							info.AssetIdx = 4;
							break;
						}
						info.AssetIdx = 3;
						break;
				}
			}
			if (!info.Flip)
				return;
			info.AssetIdx += 5;
		}

		/// <summary>
		/// Maps the index from GenerateDrawInfo to a file name under the Winlines content folder.
		/// Indexes 0 to 9 each have a name, and any other index gives an empty name.
		/// </summary>
		public static string AssetName(int assetIndex)
		{
			switch (assetIndex)
			{
				case 0:
					return "winline1";
				case 1:
					return "winline2";
				case 2:
					return "winline3";
				case 3:
					return "winline4";
				case 4:
					return "winline5";
				case 5:
					return "winline1";
				case 6:
					return "winline2_mirror";
				case 7:
					return "winline3_mirror";
				case 8:
					return "winline4_mirror";
				case 9:
					return "winline5_mirror";
				default:
					return "";
			}
		}
	}

	/// <summary>
	/// Widget for one payline, which WinLines owns and shows or hides; its texture and placement
	/// are fixed when it is built.
	/// </summary>
	public class WinLine : Widget
	{
		private Logic.PayLine line;
		private Logic.PayLines lines;
		private List<SlotLine> slotLines;
		private WinLines winlines;
		/// <summary>
		/// Runs in 300 ms cycles while the line is started.
		/// </summary>
		private SimpleTimer timer = new SimpleTimer();
		private TimeSpan interval = TimeSpan.FromMilliseconds(300.0);
		private WinLineDrawInfo drawInfo = new WinLineDrawInfo();
		/// <summary>
		/// Sized four, one slot per gap between five reels, matching what CalcDrawPositions writes.
		/// </summary>
		private WinLineElementInfo[] infos = new WinLineElementInfo[4];
		private bool started;
		private Texture2D texture;

		public Logic.PayLine PayLine => line;

		public WinLine(IWidgetManager manager, IWidget parent, WinLines winlines, Logic.PayLine line,
			Logic.PayLines lines, List<SlotLine> slotLines)
			: base(manager, parent)
		{
			this.slotLines = slotLines;
			this.line = line;
			this.lines = lines;
			this.winlines = winlines;
			// Reads winlines.slotMachine, so WinLines must set that field before it creates any
			// lines.
			WinLinesHelper.GenerateDrawInfo(this.winlines.slotMachine, line, ref drawInfo);
		}

		public override void LoadContent(ContentManager content)
		{
			// Uses the asset chosen in the constructor; changing drawInfo later has no effect
			// until content is loaded again.
			texture =
				content.Load<Texture2D>("Games/Aztec/Winlines/" + WinLinesHelper.AssetName(drawInfo.AssetIdx));
		}

		public override void UnLoadContent()
		{
			texture = null;
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			// Scatter wins have no line over the reels, so nothing is drawn for them.
			if (PayLine.Scatter)
				return;

			SpriteBatchExtension.Begin(spriteBatch);
			try
			{
				var pos = new Vector2(drawInfo.SlotX, drawInfo.SlotY);
				// A mirrored texture runs upward from the anchor, so it is moved up by its scaled
				// height to keep its bottom edge on the anchor.
				if (drawInfo.Flip)
					pos.Y -= texture.Height*drawInfo.Scale;

				spriteBatch.Draw(texture, pos, null, drawInfo.LineColor, 0.0f, Vector2.Zero, drawInfo.Scale, SpriteEffects.None, 0.0f);
			}
			finally
			{
				spriteBatch.End();
			}
		}

		public override void Update(GameTime gameTime)
		{
			// While the line is started, the timer is restarted each time it runs out, so it keeps
			// cycling until Stop is called.
			if (started)
			{
				timer.Update(gameTime);
				if (!timer.Enabled)
				{
					timer.Start(interval);
				}
			}

			base.Update(gameTime);
		}

		public void Start()
		{
			// Calling Start a second time does not restart the running cycle.
			if (started)
				return;
			started = true;
			timer.Start(interval);
		}

		public void Stop()
		{
			if (!started)
				return;
			started = false;
			timer.Stop();
		}
	}
}
