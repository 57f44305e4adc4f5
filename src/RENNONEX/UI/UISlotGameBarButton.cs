/*
 * A slot game bar button drawn from a localized sprite sheet entry holding three equal frames
 * stacked vertically: normal, active and disabled. Button must be set before content loads,
 * because DoLoadContent uses it to pick the sheet entry, cut the frames and choose mirroring. Taps
 * toggle Down and raise OnClick; SrcRect picks the frame from the enabled, pressed, down and
 * highlighted states, and a caption strip from another entry is drawn on top. Blinking cross-fades
 * the active frame over the normal one using the manager's shared BlinkState.
 */
#region Using Statements

using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using SpriteSheetRuntime;

using RENNONEX.Core;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Localization;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;

#endregion

namespace RENNONEX.UI
{
	public class UISlotGameBarButton : Widget2
	{
		#region Properties

		#region Bounds

		public Rectangle Bounds { get { return new Rectangle((int)Position.X, (int)Position.Y, Width, Height); } }

		#endregion

		#region Button

		public SlotGameBarButton Button;

		#endregion

		#region Enabled

		public bool Enabled
		{
			get { return enabled; }
			set
			{
				if (enabled != value)
				{
					enabled = value;
					if (!enabled)
					{
						isPressed = false;
						Blink = false;
					}
				}
			}
		}
		private bool enabled = true;

		#endregion

		#region AllowDown

		private bool allowDown;
		public bool AllowDown { get { return allowDown; } set { allowDown = value; } }
		
		#endregion

		#region Down

		private bool down;
		public bool Down { get { return down; } set { down = value; } }

		#endregion

		#region Highlighted

		private bool highlighted;
		public bool Highlighted { get { return highlighted; } set { highlighted = value; } }

		#endregion

		#region Blink

		private bool blink;

		public bool Blink
		{
			get { return blink; }
			set
			{
				// The shared manager.BlinkState is written too, also when this button already
				// blinks but the shared state was switched off elsewhere; setting false switches
				// it off for every widget reading it.
				if ((blink != value) ||
					((value) && 
					(manager.BlinkState.Enabled != value)))
				{
					blink = value;
					manager.BlinkState.Enabled = blink;
				}
			}
		}

		#endregion

		private bool isPressed;
		private bool isKeyDown;

		private SpriteSheet sheet;
		
		private SpriteEffects spriteEffects;
		
		/// <summary>
		/// Three source frames cut from one sheet entry, matching textureCount.
		/// </summary>
		private Rectangle[] srcRects = new Rectangle[3];
		private int textureCount = 3;
		private int sheetIndex = -1;

		#endregion

		#region Construction

		public UISlotGameBarButton(IWidgetManager manager, IWidget parent) : base(manager, parent)
		{
		}

		#endregion

		#region Event handling

		#region OnClick

		public event EventHandler OnClick;

		#endregion

		#endregion

		#region Methods

		#region Methods

		public void SimulateClick()
		{
			if (Visible && Enabled)
			{
				DoClick();
			}
		}

		protected void DoClick()
		{
			Down = !Down;
			
			if (OnClick != null)
				OnClick(this, EventArgs.Empty);
		}

		protected bool IntersectWith(Vector2 position)
		{
			var rect = new Rectangle((int)position.X-1, (int)position.Y-1, 2, 2);

			return Bounds.Intersects(rect);
		}

		protected void InitRects()
		{
			var srcRect = sheet.SourceRectangle(sheetIndex);
			var offset = 0;
			// Frames sit one below another, each Height tall; e.g. an entry at top 100 with Height
			// 50 gives frames at tops 100, 150 and 200. Width and Height must already be set.
			for (int i = srcRects.GetLowerBound(0); i <= srcRects.GetUpperBound(0); i++)
			{
				srcRects[i] = new Rectangle(srcRect.Left, srcRect.Top + offset, Width, Height);
				offset += Height;
            }
       	}
		
		protected Rectangle SrcRect
		{
			get
			{
				// Disabled always uses frame 2; otherwise pressed, down with AllowDown, or
				// highlighted use frame 1, and frame 0 is the idle state.
				return
					enabled ? 
						isPressed ? 
							srcRects[1] : (
								(AllowDown && Down) ? 
									srcRects[1] : (
										Highlighted ? 
											srcRects[1] : 
											srcRects[0])) :
							srcRects[2];
			}
		}
		
		protected Rectangle SrcRectCaption
		{
			get 
			{
				// Bet buttons take half of sheet entry 5, BetInc the top and BetDec the bottom;
				// the others take one of six equal rows of entry 4 chosen by the enum's integer
				// value, e.g. value 2 in an entry 120 tall gives a 20-pixel row 40 below its top,
				// so only values 0 to 5 stay inside the entry.
				if ((Button == SlotGameBarButton.BetInc) || (Button == SlotGameBarButton.BetDec))
				{
					var rect = sheet.SourceRectangle(5);
					return new Rectangle(rect.Left, rect.Top + (((Button == SlotGameBarButton.BetDec) ? 1 : 0)) * (rect.Height/2), rect.Width, rect.Height/2);
				} else {
					var rect = sheet.SourceRectangle(4);
					return new Rectangle(rect.Left, rect.Top + (int)Button * (rect.Height / 6), rect.Width, rect.Height/6);
				}
            }
		}

		protected Color FadeColor(Color color)
		{
			// A running transition scales by its position; during an in-transition without one,
			// the parent's alpha is used, e.g. A = 128 gives about 0.5.
			if (Transition != null)
			{
				return color * Transition.TransitionPosition;
			} else if ((InTransition) && (Parent != null))
			{
				return color * (((float)Parent.Color.A) / 255);
			} else
			{
				return color;
			}
		}

		#endregion		
		
		#region virtual

		#region LoadContent

		protected override void DoLoadContent(ContentManager content)
		{
			sheet = content.Load<SpriteSheet>(
				MultiLanguageSupport.FormatLocalizedTexture("Gamebar", "gamebar"));

			// Bet buttons share entry 2 and Paytable uses entry 3; every other kind uses entry 1,
			// and each frame is a third of the entry's height.
			switch (Button)
			{
				case (SlotGameBarButton.BetInc) :
				case (SlotGameBarButton.BetDec) :
					sheetIndex = 2;
					break;
				case (SlotGameBarButton.Paytable) :
					sheetIndex = 3; 
					break;
				default:
					sheetIndex = 1;
					break;
			}
			Width = sheet.SourceRectangle(sheetIndex).Width;
            Height = sheet.SourceRectangle(sheetIndex).Height / textureCount;

			InitRects();

			// These kinds reuse the same art mirrored horizontally; the rest keep the default of
			// no flip.
			switch (Button)
			{
				case (SlotGameBarButton.Start) :
				case (SlotGameBarButton.Collect) :
				case (SlotGameBarButton.MoreInfo) :
				case (SlotGameBarButton.BetDec) :
					spriteEffects = SpriteEffects.FlipHorizontally;
                    break;
			}
		}

		#endregion

		#region Unload

		public override void UnLoadContent()
		{
			sheet = null;

			base.UnLoadContent();
		}

		#endregion

		#region HandleInput

		protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
		{
			if (Enabled)
			{
				bool hasTap = false;
				Vector2 pos = Vector2.Zero;
				// The first Pressed or Released touch decides isPressed, and only the first
				// gesture of the frame can click.
				foreach (var touchLocation in touchState)
				{
					if (touchLocation.State == TouchLocationState.Pressed)
					{
						if (IntersectWith(touchLocation.Position.Transform()))
						{
							isPressed = true;
							break;
						} else
						{
							isPressed = false;
							break;
						}
					} else
						if (touchLocation.State == TouchLocationState.Released)
						{
							isPressed = false;
							break;
						}
				}
				if (gestures.Count > 0)
				{
					if (gestures[0].GestureType == GestureType.Tap)
					{
						hasTap = true;
						pos = gestures[0].Position.Transform();
					}
				}
				if (hasTap)
				{
					if ((!isKeyDown) && IntersectWith(pos))
					{
						DoClick();
						isPressed = false;
						// A click also ends highlighting and blinking, which clears the shared
						// blink state too.
						isKeyDown = true;
						Highlighted = false;
						Blink = false;
					}
				} else
				{
					isKeyDown = false;
				}
			}
		}

		#endregion

		#region Draw Callback

		protected override void DoDraw(SpriteBatch spriteBatch, Color color)
		{
			SpriteBatchExtension.Begin(spriteBatch);
			try
			{
				// Blinking draws the normal frame, then frame 1 over it scaled by the shared
				// StatePosition so the two cross-fade.
				if (Blink && manager.BlinkState.Enabled && Enabled)
				{
					spriteBatch.Draw(
						sheet.Texture, 
						new Rectangle((int)Position.X, (int)Position.Y, Width, Height),
						srcRects[0], 
						color,
						0, 
						Vector2.Zero, 
						spriteEffects, 
						0f);
					spriteBatch.Draw(
						sheet.Texture, 
						new Rectangle((int)Position.X, (int)Position.Y, Width, Height),
						srcRects[1], 
						color * manager.BlinkState.StatePosition,
						0, 
						Vector2.Zero, 
						spriteEffects, 
						0f);
				} else
				{
					spriteBatch.Draw(
						sheet.Texture,
						new Rectangle((int)Position.X, (int)Position.Y, Width, Height),
						SrcRect,
						Enabled ? color : color * 0.8f,
						0,
						Vector2.Zero,
						spriteEffects,
						0f);
				}
				// Paytable has no caption strip; the caption is drawn at Position at its sheet
				// size, at half strength when disabled.
				if (Button != SlotGameBarButton.Paytable)
				{
					spriteBatch.Draw(
						sheet.Texture, 
						Position,
						SrcRectCaption, 
						Enabled ? color : color*0.5f);
				}
			} finally
			{
				spriteBatch.End();
			}
		}
		
		#endregion
		
		#endregion
		
		#endregion
	}
}
