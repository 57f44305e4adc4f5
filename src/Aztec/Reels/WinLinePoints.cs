/*
 * Draws the ten numbered line markers down both screen edges, each lit or dimmed according to its
 * disabled flag. The SwitchState overloads set those flags, and Draw picks the lit or dimmed frame
 * from one sprite column.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;

namespace Aztec.Reels
{
	public class WinLinePoints : Widget
	{
		/// <summary>
		/// Slot i on the left edge shows line index PosIndexMap[i]. The right-edge order differs
		/// only in slots 1 and 8, where indexes 5 and 6 swap places.
		/// </summary>
		private readonly static int[] PosIndexMap = { 3, 5, 1, 9, 7, 0, 8, 2, 6, 4 };
		private readonly static int[] PosIndexMapRight = { 3, 6, 1, 9, 7, 0, 8, 2, 5, 4 };
		/// <summary>
		/// Y offsets of the ten slots, measured from 124; the larger steps split the slots into
		/// groups of four, three and three.
		/// </summary>
		private readonly static int[] OffsetMap = { 0, 24, 48, 72, 202, 226, 250, 403, 427, 451 };
		private Texture2D texture;
		private const int itemWidth = 26;
		private const int itemHeight = 24;
		private const int leftX = 12;
		private const int rightX = 1242;
		private bool[] disabled = new bool[10];

		public bool Enabled = true;

		public WinLinePoints(IWidgetManager manager, IWidget parent)
			: base(manager, parent)
		{

		}

		public override void LoadContent(ContentManager content)
		{
			texture = content.Load<Texture2D>("Moon/Textures/winlinepoints");

			base.LoadContent(content);
		}

		public override void UnLoadContent()
		{
			texture = null;

			base.UnLoadContent();
		}

		public void SwitchState(bool value)
		{
			for (int i = 0; i < 10; i++)
				disabled[i] = !value;
		}

		protected void SwitchState(int line, bool value)
		{
			disabled[line - 1] = !value;
		}

		/// <summary>
		/// Lights only the given 1-based line and dims the other nine; a number outside 1 to 10
		/// dims all ten.
		/// </summary>
		public void SwitchState(int line)
		{
			for (int i = 0; i < 10; i++)
				disabled[i] = i != line - 1;
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			SpriteBatchExtension.Begin(spriteBatch);
			try
			{
				int posY = 124;
				for (int i = 0; i < 10; i ++)
				{
					spriteBatch.Draw(texture, new Vector2(leftX, posY + OffsetMap[i]),
						SrcRect(PosIndexMap[i], !disabled[PosIndexMap[i]]), FadeColor);
					spriteBatch.Draw(texture, new Vector2(rightX, posY + OffsetMap[i]),
						SrcRect(PosIndexMapRight[i], !disabled[PosIndexMapRight[i]]), FadeColor);
				}
			}
			finally
			{
				spriteBatch.End();
			}

			base.Draw(spriteBatch);
		}

		/// <summary>
		/// The first ten frames in the column are the lit frames, and the next ten are the dimmed
		/// ones. Example: index 3 gives y 72 when lit and 72 + 240 = 312 when dimmed.
		/// </summary>
		protected Rectangle SrcRect(int index, bool enabled)
		{
			if (enabled)
				return new Rectangle(0, index * itemHeight, itemWidth, itemHeight);
			else
				return new Rectangle(0, index * itemHeight + itemHeight * 10, itemWidth, itemHeight);
		}
	}
}
